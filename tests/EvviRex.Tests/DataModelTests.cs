/*
 * Checks the scenery and object-model data classes directly, without any UI. The tests cover how a
 * Scenery tracks its active model and active placement as items are added, removed and merged; how
 * models report parts, LODs and bounding boxes in their up-axis frame; how transforms and
 * animations sit on parts and nodes; and how lights take categories from a parent's visibility
 * condition. Model makes a Z-up object with LOD 100, so results are in the Z-up frame unless a
 * test builds another axis.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using Xunit;

namespace EvviRex.Tests;

public class DataModelTests
{
    private static ObjectModel Model(string name) => new(UpAxis.RightHandedZUp, 100) { Name = name };

    [Fact]
    public void SceneryKeepsFirstModelActiveAndFallsBackToFirstWhenActiveIsRemoved()
    {
        var scenery = new Scenery();
        // a is named "b-model" and b is named "a-model", so the sorted list puts b first, the
        // reverse of the order in which they are added.
        ObjectModel a = Model("b-model"), b = Model("a-model");
        scenery.AddItem(a);
        scenery.AddItem(b);
        scenery.AddItem(new ExclusionRectangle());
        // The first model added becomes active. Adding a second model or an exclusion rectangle
        // does not change that.
        Assert.Same(a, scenery.ActiveObjectModel);
        // The count takes every item kind: two models and one exclusion rectangle.
        Assert.Equal(3, scenery.NumberOfItems());
        Assert.Equal(new[] { b, a }, scenery.SortedObjectModelList);

        scenery.RemoveItem(a);
        // Removing the active model makes the remaining model active. With no model left,
        // ActiveObjectModel is null, while the exclusion rectangle stays.
        Assert.Same(b, scenery.ActiveObjectModel);
        scenery.RemoveItem(b);
        Assert.Null(scenery.ActiveObjectModel);
        Assert.Single(scenery.ExclusionRectangleList);

        scenery.ClearItems();
        Assert.Equal(0, scenery.NumberOfItems());
    }

    [Fact]
    public void PlacementCursorStepsThroughActiveModelPlacementsAndSurvivesRemove()
    {
        var scenery = new Scenery();
        var model = Model("m");
        var other = new ObjectPlacement(5, 5, Guid.NewGuid());
        // Three placements of model at (0,0), (1,1) and (2,2), tied to it by its Guid. other
        // refers to a Guid that no model in the scenery has.
        var p = Enumerable.Range(0, 3).Select(i => new ObjectPlacement(i, i, model.Guid)).ToList();
        // The placement is added before its model. Once the model arrives and becomes active, that
        // placement becomes the active placement.
        scenery.AddItem(p[0]);
        scenery.AddItem(model);
        Assert.Same(p[0], scenery.ActiveObjectPlacement);
        scenery.AddItem(other);
        scenery.AddItem(p[1]);
        scenery.AddItem(p[2]);
        // After the adds, the last placement of the active model is active. The model's list holds
        // exactly p in add order, without other.
        Assert.Same(p[2], scenery.ActiveObjectPlacement);
        Assert.Equal(p, scenery.ActiveObjectModelPlacementList);
        Assert.Same(p[0], scenery.ActiveObjectModelFirstPlacement);

        // Stepping wraps: next from the last placement goes to the first, and previous from the
        // first goes back to the last.
        scenery.ActivateNextPlacementActiveObjectModel();
        Assert.Same(p[0], scenery.ActiveObjectPlacement);
        scenery.ActivatePreviousPlacementActiveObjectModel();
        Assert.Same(p[2], scenery.ActiveObjectPlacement);

        // Removing the active placement, then stepping on, shows the one that followed it.
        scenery.ActivateFirstPlacementActiveObjectModel();
        scenery.RemoveItem(p[0]);
        scenery.ActivateNextPlacementActiveObjectModel();
        Assert.Same(p[1], scenery.ActiveObjectPlacement);
        scenery.RemoveItem(p[1]);
        scenery.ActivateNextPlacementActiveObjectModel();
        Assert.Same(p[2], scenery.ActiveObjectPlacement);
        scenery.RemoveItem(p[2]);
        scenery.ActivateNextPlacementActiveObjectModel();
        // With all three removed, the cursor is null and the model has no placements. other is
        // still held by its Guid, but with no model present it does not count as a placed object.
        Assert.Null(scenery.ActiveObjectPlacement);
        Assert.False(scenery.ActiveObjectModelHasPlacement);
        Assert.True(scenery.ContainsPlacement(other.GUID));
        Assert.False(scenery.ContainsPlacedObjects());
    }

    [Fact]
    public void InsertSceneryMergesItemsAndKeepsTheCursorOfAnActiveScenery()
    {
        var modelA = Model("a");
        var modelB = Model("b");
        // placeB is the only placement, so after its Guid changes it alone decides the scenery's
        // bounding box.
        var placeB = new ObjectPlacement(2, 3, modelB.Guid);
        var part = new Scenery();
        part.AddItem(modelB);
        part.AddItem(placeB);
        // The custom object entry checks that InsertScenery also brings CustomObjects across.
        part.CustomObjects.Add(Guid.NewGuid(), "custom");

        var empty = new Scenery();
        // In an empty scenery, the inserted model and its placement both become active.
        empty.InsertScenery(part);
        Assert.Same(modelB, empty.ActiveObjectModel);
        Assert.Same(placeB, empty.ActiveObjectPlacement);
        Assert.Single(empty.CustomObjects);

        var active = new Scenery();
        active.AddItem(modelA);
        // In a scenery that already has an active model, that model stays active and no placement
        // is activated; the only inserted placement belongs to modelB.
        active.InsertScenery(part);
        Assert.Same(modelA, active.ActiveObjectModel);
        Assert.Null(active.ActiveObjectPlacement);
        // The items are two models plus one placement; the custom object is not counted.
        Assert.Equal(3, active.NumberOfItems());
        Assert.True(active.ContainsObjectModel(placeB));
        Assert.Same(modelB, active.GetObjectModel(placeB));

        var newGuid = Guid.NewGuid();
        // Only placements are updated. placeB now refers to newGuid, which no model has, so the
        // scenery no longer finds a model for it.
        active.UpdatePlacementGuid(modelB.Guid, newGuid);
        Assert.False(active.ContainsObjectModel(placeB));
        Assert.Single(active.GetPlacementList(newGuid));
        var box = active.GetBoundingBox();
        // placeB was made with 2 and then 3, and the box center has X = 3 and Y = 2, the
        // constructor order swapped.
        Assert.Equal(3, box.Center.X);
        Assert.Equal(2, box.Center.Y);
    }

    [Fact]
    public void ModelBuiltInCodeReportsPartsAndBoundingBoxInItsUpAxis()
    {
        var zUp = Model("box");
        // ObjectCreator.Box(2, 4, 3) gives a box 2 wide in X, 4 deep in Y and 3 high, centered in
        // X and Y and standing on Z = 0. The bounds run from (-1, -2, 0) to (1, 2, 3), with 12
        // triangles for six faces.
        zUp.GetPart(zUp.RootNode, new Material(1, 0, 0))!.AddTriangles(ObjectCreator.Box(2, 4, 3));
        Assert.Single(zUp.ModelPartList);
        Assert.Equal(12, zUp.ModelPartList[0].NumberOfTriangles);
        Assert.Equal(new List<int> { 100 }, zUp.GetLods());
        var box = zUp.GetBoundingBox();
        Assert.Equal(new[] { -1.0, -2, 0, 1, 2, 3 }, new[] { box.Min.X, box.Min.Y, box.Min.Z, box.Max.X, box.Max.Y, box.Max.Z });

        // FS models are Y up: the root node swaps Y and Z into the Z-up frame.
        var fs = new ObjectModel(UpAxis.FS, 100);
        fs.GetPart(fs.RootNode, new Material(1, 0, 0))!.AddTriangles(ObjectCreator.Box(2, 4, 3));
        box = fs.GetBoundingBox();
        // In the FS model, the 0..3 height is reported along Y, and the 4 m depth, -2..2, along Z.
        Assert.Equal(new[] { 0.0, 3, 2 }, new[] { box.Min.Y, box.Max.Y, box.Max.Z });
    }

    [Fact]
    public void TrianglesAddedToAPartWithVertexColorsGetColorsToo()
    {
        var model = Model("colored");
        var part = model.GetPart(model.RootNode, new Material(1, 0, 0))!;
        part.AddTriangles(ObjectCreator.Box(2, 4, 3));
        // Colors are added after the first box only, so the second AddTriangles has to extend the
        // color array as well.
        part.AddVertexColors();

        part.AddTriangles(ObjectCreator.Box(1, 1, 6));
        part.OptimizeVertices();

        // There are four color values per vertex. The check comes after OptimizeVertices, so
        // merging vertices must shrink the color array in step with the vertices.
        Assert.Equal(4 * part.NumberOfVertices, part.ColorArray.Length);
    }

    [Fact]
    public void BoundingBoxEnclosesABoxTurnedByFortyFiveDegreesOnItsPartOrOnItsParentNode()
    {
        var turn = new Transformation();
        // The same 45 degree turn about +Z goes on the part in one model and, cloned, on a parent
        // node in the other. Both boxes must match.
        turn.SetRotation(new Vector3D(0, 0, 1), 45);
        var onPart = Model("turned part");
        var part = onPart.GetPart(onPart.RootNode, new Material(1, 0, 0))!;
        part.AddTriangles(ObjectCreator.Box(2, 4, 3));
        part.TransformItems.Add(turn);
        var onNode = Model("turned node");
        var node = new SceneGraphNode();
        // Cloned so the two models do not share one Transformation instance.
        node.TransformItems.Add(turn.Clone());
        onNode.RootNode.AddChild(node);
        onNode.GetPart(node, new Material(1, 0, 0))!.AddTriangles(ObjectCreator.Box(2, 4, 3));

        // The corners (1, -2) and (1, 2) of the 2 by 4 box turn to x = 3/sqrt(2) and y = 3/sqrt(2).
        foreach (var box in new[] { onPart.GetBoundingBox(), onNode.GetBoundingBox() })
        {
            Assert.Equal(3 / Math.Sqrt(2), box.Max.X, 9);
            // Min Y comes from the corner (-1, -2), which turns to y = (-1 - 2)/sqrt(2) =
            // -3/sqrt(2), about -2.1213.
            Assert.Equal(-3 / Math.Sqrt(2), box.Min.Y, 9);
        }
    }

    [Fact]
    public void NodeWithOnlyARotationAnimationKeepsItsTransformStackWhenOrdered()
    {
        var node = new SceneGraphNode();
        var spin = new Animation();
        spin.SetAnimationAroundAxes(new Vector3D(0, 0, 1), 0, 90, 10);
        node.TransformItems.Add(spin);
        // The node holding only the animation gets null back, and its stack is still that one
        // animation instance.
        Assert.Null(node.OrderTransformationsAndAnimations());
        Assert.Same(spin, Assert.Single(node.TransformItems));
    }

    [Fact]
    public void LightTakesItsCategoryFromTheParentConditionInTheShippedLightMapping()
    {
        var model = Model("lights");
        var node = new SceneGraphNode { VisibilityCondition = "light_beacon" };
        var light = new AttachedLight();
        model.RootNode.AddChild(node);
        node.AddChild(light);
        // The true argument is given in both light tests. With it, the light under the
        // light_beacon node takes the Beacon category.
        LightUtils.AssignLightCategories(model, true);
        Assert.Equal(LightCategory.Beacon, light.Category);
        // The condition is emptied once the light carries the category.
        Assert.Equal(string.Empty, node.VisibilityCondition);
    }

    [Fact]
    public void TwoLightsUnderOneConditionNodeBothTakeItsCategory()
    {
        var model = Model("beacons");
        var node = new SceneGraphNode { VisibilityCondition = "light_beacon" };
        AttachedLight top = new(), bottom = new();
        model.RootNode.AddChild(node);
        node.AddChild(top);
        node.AddChild(bottom);
        // Both children of one condition node take the category, so handling the first light must
        // not lose the condition before the second light is handled.
        LightUtils.AssignLightCategories(model, true);
        Assert.Equal(LightCategory.Beacon, top.Category);
        Assert.Equal(LightCategory.Beacon, bottom.Category);
    }

    [Fact]
    public void GenericSupportedAttributeIsReadByReflection()
    {
        // SupportedAttribute is generic over the view mode. Looking it up by the closed generic
        // type must find exactly one on EmissiveTexture.
        var attributes = typeof(Material).GetProperty(nameof(Material.EmissiveTexture))!
            .GetCustomAttributes(typeof(SupportedAttribute<MaterialViewMode>), true);
        Assert.Single(attributes);
        var material = new Material(1, 0, 0) { EmissiveTexture = "glow.dds" };
        // The emissive texture survives defaulting for FS2004.
        MaterialDefaulter.SetDefaultNotSupportedAttributes(material, MaterialViewMode.FS2004);
        Assert.Equal("glow.dds", material.EmissiveTexture);
    }
}
