// Stand-in for AssimpNet: a material as the callers see it (name, colours, opacity, texture slots,
// PBR texture slots), read from and written to an aiMaterial's property list by AssimpContext.
using System.Numerics;

namespace Assimp
{
    /// <summary>aiTextureType of material.h.</summary>
    public enum TextureType
    {
        None = 0, Diffuse = 1, Specular = 2, Ambient = 3, Emissive = 4, Height = 5, Normals = 6, Shininess = 7,
        Opacity = 8, Displacement = 9, Lightmap = 10, Reflection = 11, BaseColor = 12, NormalCamera = 13,
        EmissionColor = 14, Metalness = 15, Roughness = 16, AmbientOcclusion = 17, Unknown = 18, Sheen = 19,
        Clearcoat = 20, Transmission = 21
    }

    /// <summary>aiTextureMapping of material.h.</summary>
    public enum TextureMapping { FromUV = 0, Sphere = 1, Cylinder = 2, Box = 3, Plane = 4, Unknown = 5 }

    public struct TextureSlot
    {
        public string FilePath;
        public TextureType TextureType;
        public TextureMapping Mapping;
        public int UVIndex;
    }

    public class Material
    {
        internal const int ShadingModePbrBrdf = 0xb;
        /// <summary>
        /// Holds one slot per texture type, so setting a type again replaces its slot; AssimpNet
        /// slots carry a texture index, and a material there can hold several textures of one type.
        /// </summary>
        internal readonly Dictionary<TextureType, TextureSlot> Textures = new Dictionary<TextureType, TextureSlot>();
        private Vector4? _diffuse, _ambient, _specular, _emissive;
        private float? _opacity, _bumpScaling;

        public Material() { PBR = new PBRMaterialProperties(this); }

        /// <summary>Null when the material has no name property.</summary>
        public string Name { get; set; }
        public bool HasName => !string.IsNullOrEmpty(Name);
        public bool IsTwoSided { get; set; }
        /// <summary>$mat.shadingm, when the material has it.</summary>
        internal int? ShadingMode { get; set; }

        public Vector4 ColorDiffuse { get => _diffuse ?? default; set => _diffuse = value; }
        public Vector4 ColorAmbient { get => _ambient ?? default; set => _ambient = value; }
        public Vector4 ColorSpecular { get => _specular ?? default; set => _specular = value; }
        public Vector4 ColorEmissive { get => _emissive ?? default; set => _emissive = value; }
        public bool HasColorDiffuse => _diffuse.HasValue;
        public bool HasColorAmbient => _ambient.HasValue;
        public bool HasColorSpecular => _specular.HasValue;
        public bool HasColorEmissive => _emissive.HasValue;

        public float Opacity { get => _opacity ?? 1f; set => _opacity = value; }
        public bool HasOpacity => _opacity.HasValue;
        public float BumpScaling { get => _bumpScaling ?? 0f; set => _bumpScaling = value; }
        internal bool HasBumpScaling => _bumpScaling.HasValue;

        /// <summary>
        /// These setters file the slot under their own type and overwrite its TextureType, whereas
        /// AssimpNet's setters keep the slot only when its TextureType already matches.
        /// </summary>
        public TextureSlot TextureDiffuse { get => GetTexture(TextureType.Diffuse); set => SetTexture(TextureType.Diffuse, value); }
        public TextureSlot TextureSpecular { get => GetTexture(TextureType.Specular); set => SetTexture(TextureType.Specular, value); }
        public TextureSlot TextureNormal { get => GetTexture(TextureType.Normals); set => SetTexture(TextureType.Normals, value); }
        public TextureSlot TextureEmissive { get => GetTexture(TextureType.Emissive); set => SetTexture(TextureType.Emissive, value); }
        public bool HasTextureDiffuse => Textures.ContainsKey(TextureType.Diffuse);
        public bool HasTextureSpecular => Textures.ContainsKey(TextureType.Specular);
        public bool HasTextureNormal => Textures.ContainsKey(TextureType.Normals);
        public bool HasTextureEmissive => Textures.ContainsKey(TextureType.Emissive);

        /// <summary>True for the PBR shading model or when any PBR texture slot (base colour ... ambient occlusion) is set.</summary>
        public bool IsPBRMaterial => ShadingMode == ShadingModePbrBrdf ||
                                     Textures.Keys.Any(t => t >= TextureType.BaseColor && t <= TextureType.AmbientOcclusion);

        public PBRMaterialProperties PBR { get; }

        internal TextureSlot GetTexture(TextureType type) => Textures.TryGetValue(type, out var slot) ? slot : default;

        internal void SetTexture(TextureType type, TextureSlot slot)
        {
            slot.TextureType = type;
            Textures[type] = slot;
        }
    }

    public class PBRMaterialProperties
    {
        private readonly Material _material;
        internal PBRMaterialProperties(Material material) { _material = material; }

        public TextureSlot TextureBaseColor { get => _material.GetTexture(TextureType.BaseColor); set => _material.SetTexture(TextureType.BaseColor, value); }
        public TextureSlot TextureNormalCamera { get => _material.GetTexture(TextureType.NormalCamera); set => _material.SetTexture(TextureType.NormalCamera, value); }
        public TextureSlot TextureMetalness { get => _material.GetTexture(TextureType.Metalness); set => _material.SetTexture(TextureType.Metalness, value); }
        public bool HasTextureBaseColor => _material.Textures.ContainsKey(TextureType.BaseColor);
        public bool HasTextureNormalCamera => _material.Textures.ContainsKey(TextureType.NormalCamera);
        public bool HasTextureMetalness => _material.Textures.ContainsKey(TextureType.Metalness);
    }
}
