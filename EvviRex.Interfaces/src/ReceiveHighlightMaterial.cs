/*
 * Declares a callback that receives two Material lists, mats and secMats, in one call.
 */
using System.Collections.Generic;
using EvviRex.ObjectModel3D;

namespace EvviRex.Interfaces
{
    public interface ReceiveHighlightMaterial
    {
        void OnHighlightMaterialChanged(List<Material> mats, List<Material> secMats);
    }
}
