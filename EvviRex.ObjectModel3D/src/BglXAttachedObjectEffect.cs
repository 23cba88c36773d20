/*
 * Holds an attached effect as a name and a parameter string; Clone copies the base fields through
 * CopyTo, then both strings.
 */
namespace EvviRex.ObjectModel3D
{
	public class BglXAttachedObjectEffect : BglXAttachedObject
	{
		public string EffectName { get; set; }

		public string EffectParam { get; set; }

		public override BglXAttachedObject Clone()
		{
			BglXAttachedObjectEffect newObj = new BglXAttachedObjectEffect();
			CopyTo( newObj );
			newObj.EffectName = EffectName;
			newObj.EffectParam = this.EffectParam;
			return newObj;
		}
	}
}
