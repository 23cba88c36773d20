using System;
using System.Drawing.Design;

namespace EvviRex.ObjectModel3D
{
    [Serializable()]
    public class MaterialTemplateBumpTexture : MaterialTemplate
    {
        public override string ToString()
        {
            return "Add Bump Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            // A map is added only when there is a diffuse texture and that slot is still empty, so
            // applying the template again changes nothing.
            if (mat.DiffuseTexture != string.Empty && mat.BumpTexture == string.Empty)
            {
                mat.BumpTexture = mat.SuffixTexture(ObjectModel3DSettings.Default.BumpTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateSpecularTexture : MaterialTemplate
    {
        public override string ToString()
        {
            return "Add Specular Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.SpecularTexture == string.Empty)
            {
                mat.SpecularTexture = mat.SuffixTexture(ObjectModel3DSettings.Default.SpecularTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateMetallicTexture : MaterialTemplate
    {
        public override string ToString()
        {
            return "Add Metallic/Smoothness/AO Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.MetalSmoothAOTexture == string.Empty)
            {
                mat.MetalSmoothAOTexture = mat.SuffixTexture(ObjectModel3DSettings.Default.MetallicTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateDetailTexture : MaterialTemplate
    {
        public override string ToString()
        {
            return "Add Detail Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.DetailTexture == string.Empty)
            {
                mat.DetailTexture = mat.SuffixTexture(ObjectModel3DSettings.Default.DetailTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateNightTexture : MaterialTemplate
    {
        public override string ToString()
        {
            return "Add Night Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.EmissiveTexture == string.Empty)
            {
                mat.EmissiveTexture = mat.SuffixTexture(ObjectModel3DSettings.Default.NightTextureSuffix);
                mat.EmissiveMode = Material.EEmissiveMode.AdditiveNightOnly;
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateFresnelTexture : MaterialTemplate
    {
        public override string ToString()
        {
            return "Add Fresnel Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.FresnelTexture == string.Empty)
            {
                mat.FresnelTexture = mat.SuffixTexture(ObjectModel3DSettings.Default.FresnelTextureSuffix);
            }
        }
    }
}
