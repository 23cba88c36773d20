using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.ObjectEditor;
using Xunit;

namespace EvviRex.Tests;

/// <summary>Old EvviRex.ObjectEditor/EvviRex.ObjectModel3D operator that no newer part holds: AddNightTexture through EvviRex.ObjectModel3D's MaterialTemplateNightTexture.</summary>
public class ObjectEditorTests
{
    [Fact]
    public void AddNightTextureGivesTexturedMaterialsWithoutEmissiveANightOnlyTexture()
    {
        var model = new ObjectModel(UpAxis.RightHandedZUp, 100);
        foreach (var m in new[] { new Material(1, 1, 1) { DiffuseTexture = "wall.png" },
                     new Material(1, 1, 1) { DiffuseTexture = "sign.png", EmissiveTexture = "glow.png" }, new Material(1, 0, 0) })
            model.GetPart(model.RootNode, m)!.AddTriangles(ObjectCreator.Box(1, 1, 1));

        // No scenery is passed; the operator only works on the model's materials.
        new AddNightTexture().Perform(model, null);

        var byDiffuse = model.MaterialList.ToDictionary(m => m.DiffuseTexture);
        // The night texture is the diffuse base name, "_", the suffix, then the diffuse extension:
        // wall.png gives wall_<suffix>.png. Case is ignored.
        Assert.Equal("wall_" + ObjectProcessorSettingsWrapper.NightTextureSuffix + ".png", byDiffuse["wall.png"].EmissiveTexture, ignoreCase: true);
        Assert.Equal(EmissiveMode.AdditiveNightOnly, byDiffuse["wall.png"].EmissiveMode);
        // An existing emissive texture is kept.
        Assert.Equal("glow.png", byDiffuse["sign.png"].EmissiveTexture);
        // The untextured material is keyed by its empty diffuse name and gets no emissive texture.
        Assert.Equal(string.Empty, byDiffuse[string.Empty].EmissiveTexture);
    }
}
