/*
 * Looks at the object's attached objects and changes only the AttachedEffect ones. When
 * ReplaceAllEffects is set, every effect is renamed to ToEffect. Otherwise only effects whose name
 * equals FromEffect are renamed, using an ordinal, case-sensitive match. When
 * ReplaceEffectParameters is set, the renamed effects also get NewEffectParameters.
 */
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
	public class ReplaceEffect:BatchOperator
	{
		public ReplaceEffect(): base("Replace effect", true)
		{
		}
		
		[Description("The effect name to replace.")]
		public string FromEffect { get; set; }

		[Description("The effect name to replace with.")]
		public string ToEffect { get; set; }

		[Description("Replace all effects, if true all effects are replace by ToEffect, if false only those for which the name matches FromEffect.")]
		public bool ReplaceAllEffects { get; set; }

		[Description("Replace the effect parameters for the replaced effects as well. The value is taken from NewEffectParameters.")]
		public bool ReplaceEffectParameters { get; set; }

		[Description("The new value of the effect parameters when they are replaced.")]
		public string NewEffectParameters { get; set; }

		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			foreach (var attachedObject in objectModel.AttachedObjectList)
			{
				if (attachedObject is AttachedEffect effect)
				{
					if (ReplaceAllEffects || effect.EffectName == FromEffect)
					{
						effect.EffectName = ToEffect;
						if (ReplaceEffectParameters)
							effect.EffectParameters = NewEffectParameters;
					}
				}
			}
		}
	}
}
