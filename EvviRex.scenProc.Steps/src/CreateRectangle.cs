/*
 * Adds one rectangular polygon, built from a bounding box argument, to a single grid cell. The
 * polygon gets one attribute whose name, type and value come from the arguments. ScanAttributes
 * records that same attribute and value in the shared attribute summary without creating any
 * geometry.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using System.Collections.Generic;

namespace EvviRex.scenProc.Steps
{
	public class CreateRectangle : GenericImporter
	{
		public CreateRectangle() : base("CreateRectangle",
			"Create a rectangle polygon for the given bounding box.",
			[3],
			SplitGridRequirement.None,
			ProcStepStatus.Normal)
		{
			AddArgumentDefinition(Arguments.StepArgumentType.BoundingBox,
				"area",
				"Either specify the bounding box (lonmin;lonmax;latmin;latmax) or the name to search the location for online.");
			AddArgumentDefinition(Arguments.StepArgumentType.AttributeCategory,
				"type;category",
				"Name for the attribute to add.");
			AddArgumentDefinition(Arguments.StepArgumentType.String,
				"value",
				"Value for the attribute to add.");
		}

		public override void ScanAttributes(string[] arguments, bool quick)
		{
			var AttributeDictionary = AttributeSummaryDictionary.Instance.Dictionary;

			var attributeName = Attributes.GetCategoryName(arguments[1]);
			var attributeType = Attributes.GetCategoryAttributeType(arguments[1]);
			var attributeValue = arguments[2];

			// The summary entry is created the first time the name is seen; later calls only add
			// the value to it.
			if (!AttributeDictionary.ContainsKey(attributeName))
			{
				AttributeDictionary.Add(attributeName, new AttributeSummary(attributeName, attributeType));
			}

			AttributeDictionary[attributeName].AddValue(attributeValue);
		}

		public override void Process(List<GridCell> cells, string[] arguments)
		{
			var cell = GridCell.FindLocation(cells, "all", false, false);
			// ParseBoundingBox fills the inherited boundingBox field that the polygon is built
			// from just below, so it must run before the feature is created.
			ParseBoundingBox(arguments[0]);

			var attributeName = Attributes.GetCategoryName(arguments[1]);
			var attributeType = Attributes.GetCategoryAttributeType(arguments[1]);
			var attributeValue = arguments[2];

			var feature = new PolygonFeature(NtsHelper.AsNtsPolygon(boundingBox));
			feature.AddAttribute(attributeName, attributeValue, attributeType, false);

			cell.Features.Add(feature);

			RaiseEventLogMessage($"Created rectangle", EventLogLevel.Information);
		}
	}
}
