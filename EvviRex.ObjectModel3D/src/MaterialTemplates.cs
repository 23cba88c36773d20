/*
 * Six serializable templates each add one texture map derived from a material's diffuse texture.
 * Every Apply fills its slot only when the diffuse texture is set and that slot is still empty, so
 * it never overwrites a map. The new name comes from the material's SuffixTexture, given a suffix
 * read from ObjectProcessorSettingsWrapper when Apply runs. The night template also changes the
 * emissive mode. Every ToString returns the same label that its constructor passes to the base
 * class.
 */
using System;
using System.Drawing.Design;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;

namespace EvviRex.ObjectModel3D
{
    [Serializable()]
    public class MaterialTemplateBumpTexture : MaterialTemplate
    {
        /// <summary>
        /// This label and the text from ToString are separate literals, so a rename has to change
        /// both.
        /// </summary>
        public MaterialTemplateBumpTexture() : base("Add Bump Texture") { }

        public override string ToString()
        {
            return "Add Bump Texture";
        }

        /// <summary>
        /// The obj argument is not read here or in any other template; only the material is
        /// changed.
        /// </summary>
        public override void Apply(ObjectModel obj, Material mat)
        {
            // A map is added only when there is a diffuse texture and that slot is still empty, so
            // applying the template again changes nothing.
            if (mat.DiffuseTexture != string.Empty && mat.BumpTexture == string.Empty)
            {
                // The suffix is read from the settings at call time, so a later change to the
                // setting does not rename maps that were already added.
                mat.BumpTexture = mat.SuffixTexture(ObjectProcessorSettingsWrapper.BumpTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateSpecularTexture : MaterialTemplate
    {
        public MaterialTemplateSpecularTexture() : base("Add Specular Texture") { }

        public override string ToString()
        {
            return "Add Specular Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            // Both tests compare with string.Empty, so a null slot counts as filled and is left
            // alone, while a null diffuse texture still passes the first test.
            if (mat.DiffuseTexture != string.Empty && mat.SpecularTexture == string.Empty)
            {
                mat.SpecularTexture = mat.SuffixTexture(ObjectProcessorSettingsWrapper.SpecularTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateMetallicTexture : MaterialTemplate
    {
        public MaterialTemplateMetallicTexture() : base("Add Metallic/Smoothness/AO Texture") { }

        public override string ToString()
        {
            return "Add Metallic/Smoothness/AO Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            // The check and the write both use the one MetallicSmoothAoTexture slot.
            if (mat.DiffuseTexture != string.Empty && mat.MetallicSmoothAoTexture == string.Empty)
            {
                mat.MetallicSmoothAoTexture = mat.SuffixTexture(ObjectProcessorSettingsWrapper.MetallicTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateDetailTexture : MaterialTemplate
    {
        public MaterialTemplateDetailTexture() : base("Add Detail Texture") { }

        public override string ToString()
        {
            return "Add Detail Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.DetailTexture == string.Empty)
            {
                mat.DetailTexture = mat.SuffixTexture(ObjectProcessorSettingsWrapper.DetailTextureSuffix);
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateNightTexture : MaterialTemplate
    {
        public MaterialTemplateNightTexture() : base("Add Night Texture") { }

        public override string ToString()
        {
            return "Add Night Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.EmissiveTexture == string.Empty)
            {
                mat.EmissiveTexture = mat.SuffixTexture(ObjectProcessorSettingsWrapper.NightTextureSuffix);
                // The mode changes only together with a newly added night map; a material that
                // already has an emissive texture keeps its current mode.
                mat.EmissiveMode = EmissiveMode.AdditiveNightOnly;
            }
        }
    }

    [Serializable()]
    public class MaterialTemplateFresnelTexture : MaterialTemplate
    {
        public MaterialTemplateFresnelTexture() : base("Add Fresnel Texture") { }

        public override string ToString()
        {
            return "Add Fresnel Texture";
        }

        public override void Apply(ObjectModel obj, Material mat)
        {
            if (mat.DiffuseTexture != string.Empty && mat.FresnelTexture == string.Empty)
            {
                // With the fresnel suffix from the settings, the new name is formed the same way
                // as the other maps' names.
                mat.FresnelTexture = mat.SuffixTexture(ObjectProcessorSettingsWrapper.FresnelTextureSuffix);
            }
        }
    }
}
