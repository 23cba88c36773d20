/*
 * Attached object identified by a GUID with a scale factor; Clone lets the base CopyTo fill
 * inherited fields and then copies both values.
 */
namespace EvviRex.Object.DataModel {
    public class BglXAttachedObjectLibrary : BglXAttachedObject {
        public System.Guid GUID { get; set; }

        public double Scale { get; set; }

        public override BglXAttachedObject Clone() {
            BglXAttachedObjectLibrary obj = new BglXAttachedObjectLibrary();
            this.CopyTo(obj);
            obj.GUID = GUID;
            obj.Scale = Scale;
            return obj;
        }
    }
}
