/*
 * Holds a material's name, texture and three numeric mapping values (mapping center, mapping
 * width, texture size), all set by the constructor and changeable afterwards.
 */
using System;

namespace EvviRex.scenProc
{
    public class MaterialDef
    {
        public MaterialDef(String name, String texture, Double mappingCenter, Double mappingWidth, Double textureSize)
        {
            Name = name;
            Texture = texture;
            MappingCenter = mappingCenter;
            MappingWidth = mappingWidth;
            TextureSize = textureSize;
        }

        public String Name { get; set; }
        public String Texture { get; set; }
        public Double MappingCenter { get; set; }
        public Double MappingWidth { get; set; }
        public Double TextureSize { get; set; }
    }
}
