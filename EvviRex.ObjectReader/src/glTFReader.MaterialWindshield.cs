/*
 * Copies the optional windshield extension values from a glTF material's dynamic JSON onto the
 * matching Material properties.
 */
using System.Xml.Serialization;
using System.Windows.Forms;

using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;

using Ionic.Zip;


namespace EvviRex.ObjectReader
{
	public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{

		/// <summary>
		/// Callers must pass a material whose extensions member exists, because only the windshield
		/// block itself is null-checked here.
		/// </summary>
		private void ProcessMaterialWindshield(dynamic material, Material mat)
		{
			if (material.extensions.ASOBO_material_windshield != null)
			{
				if (material.extensions.ASOBO_material_windshield.rainDropScale != null) {
					// Each field is optional and copied only when present, so any absent value
					// leaves the Material's existing setting untouched; the explicit cast converts
					// the JSON number to double.
					mat.RainDropScale = (double) material.extensions.ASOBO_material_windshield.rainDropScale;
				}
				if (material.extensions.ASOBO_material_windshield.wiper1State != null) {
					mat.Wiper1State = (double) material.extensions.ASOBO_material_windshield.wiper1State;
				}
				if (material.extensions.ASOBO_material_windshield.wiper2State != null) {
					mat.Wiper2State = (double) material.extensions.ASOBO_material_windshield.wiper2State;
				}
				if (material.extensions.ASOBO_material_windshield.wiper3State != null) {
					mat.Wiper3State = (double) material.extensions.ASOBO_material_windshield.wiper3State;
				}
				if (material.extensions.ASOBO_material_windshield.wiper4State != null) {
					mat.Wiper4State = (double) material.extensions.ASOBO_material_windshield.wiper4State;
				}
				if (material.extensions.ASOBO_material_windshield.wiperMaskTexture != null) {
					// The mask texture is stored as an index, which GetTexture resolves into the
					// texture object.
					mat.WiperMaskTexture = GetTexture((int)material.extensions.ASOBO_material_windshield.wiperMaskTexture.index);
				}
			}
		}

	}
}
