using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils.GoemetryHelpers;
using EvviRex.Utils.SceneryHelpers;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using EvviRex.ObjectModel3D.Common;
using EvviRex.ObjectModel3D.Animations;
using EvviRex.Geometry;
using System.Security.Claims;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        //Extract information on UV options
        //"materials": [
        //    {    
        //       "extensions": {
        //          "ASOBO_material_UV_options": {
        //             "AOUseUV2": true,                          bool
        //             "clampUVX": false,                         bool
        //             "clampUVY": false,                         bool
        //             "clampUVZ": false                          bool
        //          }
        //        }
        //    }, 

        private void ProcessMaterialUvOptions(dynamic material, Material mat)
        {
            //Area of the glTF extension about UV options
            if (material.extensions.ASOBO_material_UV_options != null)
            {
                //AOUseUV2
                if (material.extensions.ASOBO_material_UV_options.AOUseUV2 != null)
                    mat.AOUseUV2 = material.extensions.ASOBO_material_UV_options.AOUseUV2;

                //ClampUVX
                if (material.extensions.ASOBO_material_UV_options.clampUVX != null)
                    mat.ClampUVX = material.extensions.ASOBO_material_UV_options.clampUVX;

                //ClampUVY
                if (material.extensions.ASOBO_material_UV_options.clampUVY != null)
                    mat.ClampUVY = material.extensions.ASOBO_material_UV_options.clampUVY;

                //ClampUVZ
                if (material.extensions.ASOBO_material_UV_options.clampUVZ != null)
                    mat.ClampUVZ = material.extensions.ASOBO_material_UV_options.clampUVZ;
            }
        }
    }
}
