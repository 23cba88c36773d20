using EvviRex.MapRenderer;
using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Shows the scenery's placements on a map, centred on the active placement.
	/// </summary>
	public class MapForm : Form
	{
		public MapForm(Scenery scenery)
		{
			Text = "Map";
			ClientSize = new Size(500, 400);
			var map = new MapRendererControl { Dock = DockStyle.Fill };
			map.SetScenery(scenery);
			if (scenery?.ActiveObjectPlacement != null)
				map.Position = scenery.ActiveObjectPlacement;
			else
				map.Position = new ObjectPlacement(ModelConverterXUISettings.Default.LastLatitude, ModelConverterXUISettings.Default.LastLongitude);
			Controls.Add(map);
		}
	}
}
