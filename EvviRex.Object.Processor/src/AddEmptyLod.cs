/*
 * Batch step that adds an empty LOD node under the model's root unless the model already reports
 * one, so repeated runs add nothing more.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor;

public class AddEmptyLod : BatchOperator
{
    public AddEmptyLod()
        : base("Add empty LOD", false)
    {
        // Default LOD of the added node; it can be changed before Perform runs.
        LOD = 5;
    }

    public override void Perform(ObjectModel objectModel, Scenery scenery)
    {
        if (!objectModel.ContainsEmptyLod())
        {
            var emptyLod = new ModelPart
            {
                Lod = LOD,
                EmptyLod = true
            };

            objectModel.RootNode.AddChild(emptyLod);
        }
    }

    /// <summary>
    /// Gets or sets the LOD value of the empty LOD that is added.
    /// </summary>
    [Description("LOD value of empty LOD that is created")]
    [Browsable(true)]
    public int LOD { get; set; }
}
