/*
 * Attached object that carries an effect name and its parameter string; Clone lets the base CopyTo
 * fill inherited fields and then copies both strings.
 */
namespace EvviRex.Object.DataModel {
    public class BglXAttachedObjectEffect : BglXAttachedObject {
        public string EffectName { get; set; }
        public string EffectParam { get; set; }

        public override BglXAttachedObject Clone() {
            BglXAttachedObjectEffect obj = new BglXAttachedObjectEffect();
            this.CopyTo(obj);
            obj.EffectName = EffectName;
            obj.EffectParam = EffectParam;
            return obj;
        }
    }
}
