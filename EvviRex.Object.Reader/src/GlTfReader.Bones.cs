/*
 * Numbers the distinct joint nodes of all skins 0, 1, 2… in first-seen order, storing node-to-bone
 * indices in _boneIndexMapping.
 */
using System.IO.Compression;
using Newtonsoft.Json;
using EvviRex.Uilts.XPlane;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using EvviRex.Geometry;

namespace EvviRex.Object.Reader;

public partial class GlTfReader: ObjectReader
{ 
    private void ScanBones()
    {
        _boneIndexMapping = new Dictionary<int, int>();
        var nextIndex = 0;

        if (_glTf.skins == null) return;

        foreach (var skin in _glTf.skins)
        {
            if (skin.joints == null) continue;
            foreach (int nodeIndex in skin.joints)
            {
                // Shared joints keep their first index: joints [4,7] then [7,9] give 4→0, 7→1,
                // 9→2.
                if (_boneIndexMapping.TryAdd(nodeIndex, nextIndex))
                {
                    nextIndex++;
                }
            }
        }
    }
}
