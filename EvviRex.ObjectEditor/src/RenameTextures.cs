/*
 * Batch operation that renames each diffuse texture of an object after the object's name and its
 * position in the list.
 */
using System;

using EvviRex.ObjectModel3D;
using EvviRex.TextureObject;

namespace EvviRex.ObjectEditor
{
    [Serializable]
    public class RenameTextures : BatchOperator
    {
        public override string ToString()
        {
            return "Rename textures";
        }

        public void Register()
        {
        }

        public bool AllowMultipleInstances()
        {
            return false;
        }

        public void Perform(ObjectModel obj, Scenery scen)
        {
            for (int i = 0; i < obj.DiffuseTextureList.Count; i++)
            {
                string texture = obj.DiffuseTextureList[i];
                // For an object named Hangar, index 3 gives Hangar_03; the new name has no
                // extension, and from index 100 on the number prints with three digits.
                string newTexture = string.Format("{0}_{1:00}", obj.Name, i);
                obj.UpdateTextures(texture, newTexture, obj.GetTextureImage(texture));
            }
        }
    }
}
