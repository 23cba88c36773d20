/*
 * Prefix mode puts Name in front of the current name. Any other mode replaces the name with Name,
 * adding the object's scenery index as three digits when several objects exist, so "Obj" at index
 * 4 becomes "Obj004".
 */
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
	public class RenameObject : BatchOperator
	{
		[Description("Rename mode")]
		public RenameObjectMode RenameObjectMode { get; set; }

		[Description("Name")]
		public string Name { get; set; }

		public RenameObject()
			: base("Rename object", false)
		{
		}

		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			switch (RenameObjectMode)
			{
				case RenameObjectMode.Prefix:
					objectModel.Name = Name + objectModel.Name;
					break;
				default:
					if (scenery.ObjectModelList.Count > 1)
						objectModel.Name = Name + scenery.ObjectModelList.IndexOf(objectModel).ToString("000");
					else
						objectModel.Name = Name;
					break;
			}
		}
	}
}
