/*
 * Copies the optional fields of one parsed glTF material object onto an existing model Material.
 * Each field is checked for null first, so a field missing from the JSON leaves the matching
 * property unchanged.
 */
using System.Collections.Concurrent;
using EvviRex.FSUtils;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.XPUtils;
using Assimp;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        private void ProcessMaterialAttributes(dynamic material, EvviRex.ObjectModel3D.Material mat)
        {
            if (material.emissiveFactor != null)
            {
                // The helper returns the color and passes the factor back through an out
                // parameter, so both are set from the one emissiveFactor value.
                mat.EmissiveColor = JsonHelper.GetColorAndFactor(material.emissiveFactor, out double factor);
                mat.EmissiveFactor = factor;
            }

            if (material.emissiveTexture != null)
            {
                // The JSON index is cast to int and handed to GetTexture to resolve.
                mat.EmissiveTexture = GetTexture((int)material.emissiveTexture.index);
            }

            if (material.normalTexture != null)
            {
                mat.BumpTexture = GetTexture((int)material.normalTexture.index);
                
                // Scale is read only under a present normalTexture.
                if (material.normalTexture.scale != null)
                {
                    mat.BumpMapScale = (double)material.normalTexture.scale;
                }
            }

            if (material.alphaMode != null)
            {
                // The alphaMode string is parsed by ParseAlphaMode.
                mat.AlphaMode = ParseAlphaMode((string)material.alphaMode);
            }

            if (material.alphaCutoff != null)
            {
                // The alpha cutoff is stored whatever the alpha mode is.
                mat.MaskedThreshold = (double)material.alphaCutoff;
            }

            if (material.doubleSided != null)
            {
                mat.DoubleSided = (bool)material.doubleSided;
            }
        }
    }
}
