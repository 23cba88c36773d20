/*
 * Lets the user browse and edit the object model's scene graph in a form. The left list shows the
 * node hierarchy, or a flat list of search matches, and the right tree shows properties of the
 * selected rows. UpdateTree rebuilds the list from _objectModel whenever the model, active LOD,
 * representation, search text or a checkbox changes, keeping the selection across the rebuild.
 * Selecting rows fills the property tree through SetNodeInformation, whose combo boxes, together
 * with the context menus, change the selected nodes in place and then raise ObjectChanged.
 * Selection is exchanged with other components through SelectedNodesChanged in both directions,
 * and _suppressSelectedNodesChanged plus a sender check stop echo loops. The form registers with
 * EventDistributor when constructed and unregisters when closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.ModelConverterX.UI.Properties;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using BrightIdeasSoftware;

namespace EvviRex.ModelConverterX.UI;

public partial class HierarchyEditor : FormMemory, IReceiveObjectChanged, ITransmitSelectedNodesChanged,
    ITransmitObjectChanged, IReceiveDisplayLod, IReceiveAnimationState, IReceiveSelectedNodesChanged, IReceiveRepresentation
{
    /// <summary>
    /// Model currently shown; when null the list stays empty. Only SetObject replaces it, and every
    /// edit handler changes this instance in place before reporting it through ObjectChanged.
    /// </summary>
    private ObjectModel _objectModel;
    public event SelectedNodesChanged SelectedNodesChanged;
    public event ObjectChanged ObjectChanged;

    /// <summary>
    /// Last transformation or animation picked with a Copy menu item, held by reference. Each paste
    /// adds a Clone() of it, so repeated pastes give separate items, and a non-null value is what
    /// enables the paste menu item.
    /// </summary>
    private ITransformItem _copyTransformation;

    /// <summary>
    /// Animation time, set at construction and updated by OnAnimationStateChanged. Drag-and-drop
    /// reparenting evaluates total transformations at this time.
    /// </summary>
    private double _currentTime;

    public void OnAnimationStateChanged(bool running, double time)
    {
        // Only the time is kept; the running flag is not used.
        _currentTime = time;
    }

    public void OnDisplayLodChanged(int lod)
    {
        // The tree depends on the active LOD only while the LOD filter is checked, so with the box
        // unchecked a LOD change needs no rebuild.
        if (chkActiveLOD.Checked)
        {
            UpdateTree();
        }
    }

    /// <summary>
    /// Always rebuilds, because both the children getters and the search filter read the active
    /// representation whatever the checkbox states.
    /// </summary>
    public void OnRepresentationChanged(int representation)
    {
        UpdateTree();
    }

    public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
    {
        // Only change levels ordered below MinorChange reload the model. MinorChange, and any
        // level ordered after it, leaves the displayed list as it is. The changed object is cast
        // to ObjectModel here.
        if (level < ObjectChangeLevel.MinorChange)
        {
            SetObject((ObjectModel) obj);
        }
    }


    /// <summary>
    /// True while a selection that came from another component is being applied, so the selection
    /// events it causes do not broadcast the same nodes straight back.
    /// </summary>
    private bool _suppressSelectedNodesChanged = false;

    public void OnSelectedNodesChanged(List<object> nodes, bool highlight, object sender)
    {
        // A selection this form raised itself is never applied back onto it.
        if (sender == this) return;

        // to not respond to my own change
        _suppressSelectedNodesChanged = true;

        // An empty list clears the selection. Otherwise the given nodes are selected, and the
        // first selected row is scrolled into view; SelectedIndex stays -1 when none of the nodes
        // is in the list, for example because a search filter hides them.
        if (nodes.Count == 0)
        {
            lstSceneGraph.SelectedObject = null;
        }
        else
        {
            lstSceneGraph.SelectedObjects = nodes;
            if (!(lstSceneGraph.SelectedIndex == -1))
            {
                lstSceneGraph.EnsureVisible(lstSceneGraph.SelectedIndex);
            }
        }

        // Cleared after applying, so later selections made by the user broadcast again.
        _suppressSelectedNodesChanged = false;
    }

    /// <summary>
    /// Builds the form for a model at the given animation time.
    /// </summary>
    public HierarchyEditor(ObjectModel obj, double time)
    {
        InitializeComponent();
        _currentTime = time;
        // In virtual mode a range selection, such as a shift-click, is reported through
        // VirtualItemsSelectionRangeChanged rather than through a per-item event, so the same
        // handler is attached to keep the property pane in step.
        lstSceneGraph.VirtualItemsSelectionRangeChanged += LstSceneGraphSelectedIndexChanged;

        // The column has to exist before SetObject fills the list. Registration with
        // EventDistributor comes last, so no outside events arrive before the form is fully set
        // up.
        SetupColumns();
        SetObject(obj);
        EventDistributor.Instance.RegisterComponent(this);
    }

    private void SetObject(ObjectModel obj)
    {
        // The property pane describes nodes of the previous model, so it is emptied first.
        tvwNode.Nodes.Clear();
        _objectModel = obj;
        // Guards against rebuilding a list control that has already been disposed.
        if (!lstSceneGraph.IsDisposed)
        {
            UpdateTree();
        }
    }


    private void SetupColumns()
    {
        // Single column whose text comes from the node's ToString. The converter keeps only the
        // text after the last dot, so "A.B.Part" becomes "Part"; a string without a dot stays
        // whole, because LastIndexOf returns -1 and the substring then starts at 0.
        OLVColumn col = new OLVColumn("Scenegraph", "ToString");
        col.AspectToStringConverter = nameString => ((string) nameString)?.Substring(nameString.ToString().LastIndexOf('.') + 1);
        col.FillsFreeSpace = true;
        lstSceneGraph.AllColumns.Add(col);
        lstSceneGraph.RebuildColumns();
        // Draws expand and collapse triangles in the tree column.
        lstSceneGraph.TreeColumnRenderer.IsShowGlyphs = true;
        lstSceneGraph.TreeColumnRenderer.UseTriangles = true;
        lstSceneGraph.SortGroupItemsByPrimaryColumn = false;
    }

    private void UpdateTree()
    {
        // Focus and selection are captured before the list is cleared and applied again after
        // SetObjects, so the user's place survives a rebuild as long as the same node objects are
        // still listed.
        var focusedObject = lstSceneGraph.FocusedObject;
        var selectedObjects = lstSceneGraph.SelectedObjects;


        lstSceneGraph.Items.Clear();

        UpdateEnabled();
        // With no model the getters are removed as well, so the control no longer calls lambdas
        // that read _objectModel.
        if (_objectModel == null)
        {
            lstSceneGraph.ClearObjects();
            lstSceneGraph.ChildrenGetter = null;
            lstSceneGraph.CanExpandGetter = null;
            lstSceneGraph.Refresh();
            return;
        }


        var nodeList = new List<SceneGraphNode>();
        // Empty search text shows the hierarchy starting at the root node; any search text
        // switches to a flat list of matches.
        if (txtSearch.Text.Length <= 0)
        {
            if (chkActiveLOD.Checked)
            {
                // With the LOD filter on, a row can be expanded when it has children in the active
                // LOD or in the active representation. The children actually listed come from
                // ChildrenWithLodAndRepresentation, which takes both values.
                lstSceneGraph.CanExpandGetter = model => ((SceneGraphNode)model).HasChildrenWithLod(_objectModel.ActiveLod)
                                                         || ((SceneGraphNode)model).HasChildrenWithRepresentation(_objectModel.ActiveRepresentation, true);
                lstSceneGraph.ChildrenGetter = model => ((SceneGraphNode)model).ChildrenWithLodAndRepresentation(_objectModel.ActiveLod, _objectModel.ActiveRepresentation, true);
            }
            else
            {
                // Without the LOD filter only the active representation limits which children
                // appear.
                lstSceneGraph.CanExpandGetter = model => ((SceneGraphNode)model).HasChildrenWithRepresentation(_objectModel.ActiveRepresentation, true);
                lstSceneGraph.ChildrenGetter = model => ((SceneGraphNode)model).ChildrenWithRepresentation(_objectModel.ActiveRepresentation, true);
            }

            nodeList.Add(_objectModel.RootNode);
        }
        else
        {
            // Search results are flat: no row can expand and no children getter is set.
            lstSceneGraph.CanExpandGetter = _ => false;
            lstSceneGraph.ChildrenGetter = null;
            nodeList = SelectNodesSearchFilter();
        }

        lstSceneGraph.SetObjects(nodeList);
        // Every branch is expanded after each rebuild.
        lstSceneGraph.ExpandAll();

        lstSceneGraph.ContextMenuStrip = mnuNode;
        lstSceneGraph.SelectedObjects = selectedObjects;
        lstSceneGraph.EnsureModelVisible(focusedObject);
    }

    private List<SceneGraphNode> SelectNodesSearchFilter()
    {
        // Walks the model's flat NodeList, so matches from any depth appear side by side. A node
        // is kept only when it passes the LOD, representation and text tests together.
        var nodeList = new List<SceneGraphNode>();
        foreach (var node in _objectModel.NodeList)
        {
            if (MatchesActiveLod(node) && MatchesActiveRepresentation(node) && MatchesSearchFilter(node))
            {
                nodeList.Add(node);
            }
        }

        return nodeList;
    }

    private bool MatchesActiveLod(SceneGraphNode node)
    {
        // Every node passes while the LOD filter is off. Otherwise a node passes on its own LOD or
        // when HasChildrenWithLod reports children in the active LOD.
        if (!chkActiveLOD.Checked) return true;
        if (node.Lod == _objectModel.ActiveLod) return true;
        if (node.HasChildrenWithLod(_objectModel.ActiveLod)) return true;
        return false;
    }

    private bool MatchesActiveRepresentation(SceneGraphNode node)
    {
        // Content nodes must carry exactly the active representation; other nodes pass when
        // HasChildrenWithRepresentation reports one. Unlike the LOD test, this one has no checkbox
        // and always applies.
        if (node is SceneGraphNodeContent content)
        {
            return content.Representation == _objectModel.ActiveRepresentation;
        }

        return node.HasChildrenWithRepresentation(_objectModel.ActiveRepresentation, false);
    }

    private bool MatchesSearchFilter(SceneGraphNode node)
    {
        // The search text is lowercased and the comparisons also ignore case, so "gear" matches a
        // node named "Left_GEAR". Null fields count as no match through the null-conditional calls
        // and "?? false".
        var searchText = txtSearch.Text.ToLower();
        if (node.Name?.ToLower().Contains(searchText, StringComparison.CurrentCultureIgnoreCase) ?? false) return true;
        if (node.VisibilityCondition?.ToLower().Contains(searchText, StringComparison.CurrentCultureIgnoreCase) ?? false) return true;
        if (node.MouseRectangle?.ToLower().Contains(searchText, StringComparison.CurrentCultureIgnoreCase) ?? false) return true;
        // The type-specific cases share one return, so the first case whose type and guard both
        // hold returns true. A node whose guard fails falls through to the animation name check
        // below.
        switch (node)
        {
            case ModelPart modelPart when modelPart.Material?.DisplayName.Contains(searchText, StringComparison.CurrentCultureIgnoreCase) ?? false:
            case AttachedObject attachedObject when node.Name != null && attachedObject.Name.Contains(searchText, StringComparison.CurrentCultureIgnoreCase):
            case AttachedEffect attachedEffect when attachedEffect.EffectName != null && attachedEffect.EffectName.Contains(searchText, StringComparison.CurrentCultureIgnoreCase):
            case AttachedLight attachedLight when attachedLight.XPlaneName != null && attachedLight.XPlaneName.Contains(searchText, StringComparison.CurrentCultureIgnoreCase):
            case CfgPoint cfgPoint when cfgPoint.Name.Contains(searchText, StringComparison.CurrentCultureIgnoreCase):
                return true;
        }

        // Last test: any Animation among the node's transform items whose name contains the text.
        return node.TransformItems.OfType<Animation>().Any(anim => anim.Name.Contains(searchText, StringComparison.CurrentCultureIgnoreCase));
    }

    private void RaiseObjectChanged(ObjectChangeLevel level, string message)
    {
        // Every edit reports the whole model as the changed object, with this form as the sender.
        ObjectChanged?.Invoke(level, _objectModel, this, message);
    }

    private void RaiseSelectedNodesChanged()
    {
        // Builds the outgoing list from the selected rows cast to SceneGraphNode, and sends the
        // highlight checkbox state with it.
        var sel = new List<object>();
        foreach (var node in lstSceneGraph.SelectedObjects)
        {
            sel.Add((node as SceneGraphNode));
        }

        RaiseSelectedNodesChanged(sel, chkHighlight.Checked);
    }

    private void RaiseSelectedNodesChanged(List<object> nodes, bool highlight)
    {
        if (_suppressSelectedNodesChanged) return;  // Don't raise event if not selected by user
        SelectedNodesChanged?.Invoke(nodes, highlight, this);
    }

    private void UpdateEnabled()
    {
        // Remove and Isolate need at least one selected row.
        if (lstSceneGraph.SelectedObjects.Count == 0)
        {
            cmdRemove.Enabled = false;
            cmdIsolate.Enabled = false;
        }
        else
        {
            cmdRemove.Enabled = true;
            cmdIsolate.Enabled = true;
        }
    }

    private void SetNodeInformation(IList obj)
    {
        // A single selection shows the full set of sections for its type. Each Set*Information
        // call appends top-level nodes to tvwNode, so the call order here is the order on screen.
        if (obj.Count == 1)
        {
            if (obj[0] is CrashTree)
            {
                SetCrashTreeInformation(obj[0] as CrashTree);
            }
            else
            {
                var node = obj[0] as SceneGraphNode;
                // The name is shown only when HasName is true, and SetNameInformation also skips
                // empty names.
                if (node.HasName)
                {
                    SetNameInformation(node.Name);
                }

                if (node is SceneGraphNodeContent content)
                {
                    SetRepresentationInformation(content.Representation);
                }

                SetLodInformation(node.Lod);
                SetVisibilityConditionInformation(node.VisibilityCondition);
                SetMouseRectangleInformation(node.MouseRectangle);
                // Attached models get no transformation section.
                if (node is not AttachedModel)
                {
                    SetTransformationInformation(node.TransformItems);
                }

                // The bounding box is always computed, though SetBoundingBoxInformation leaves out
                // a box of zero size at the origin.
                SetBoundingBoxInformation(node.GetBoundingBox());

                // These type checks are separate ifs, so a node that matches several types gets a
                // section for each.
                if (node is ModelPart part)
                {
                    SetModelPartInformation(part);
                }

                if (node is AttachedObject object1)
                {
                    SetAttachedObjectInformation(object1);
                }

                if (node is Bone bone)
                {
                    SetBoneInformation(bone);
                }

                if (node is CfgPoint point)
                {
                    SetCfgPointInformation(point);
                }
            }
        }
        else
        {
            // With several rows selected only shared editable properties appear, filled from the
            // first selected node. The representation combo starts at External when any content
            // node is selected, and the NoCrash combo starts at False when any model part is
            // selected; changing one of these combos writes the value to every applicable selected
            // node.
            var selectedNode = obj[0] as SceneGraphNode;
            SetVisibilityConditionInformation(selectedNode.VisibilityCondition);
            SetMouseRectangleInformation(selectedNode.MouseRectangle);
            if (obj.OfType<SceneGraphNodeContent>().Any())
            {
                SetRepresentationInformation(NodeRepresentation.External);
            }

            if (obj.OfType<ModelPart>().Any())
            {
                SetNoCrashInformation(null);
            }
        }
    }

    private void SetCfgPointInformation(CfgPoint cfgPoint)
    {
        // The name section comes first, then one subtype section picked by the first type that
        // matches in the else-if chain.
        var name = new TreeNode {Text = "Name"};
        name.Nodes.Add(cfgPoint.Name);
        tvwNode.Nodes.Add(name);
        if (cfgPoint is CfgExit exit)
        {
            SetCfgExitInformation(exit);
        }
        else if (cfgPoint is CfgLight light)
        {
            SetCfgLightInformation(light);
        }
        else if (cfgPoint is CfgContactPoint p0)
        {
            SetCfgContactPointInformation(p0);
        }
        else if (cfgPoint is CfgSmokeSystem p1)
        {
            SetCfgSmokeSystemInformation(p1);
        }
        else if (cfgPoint is CfgFuelTank p2)
        {
            SetCfgFuelTankInformation(p2);
        }
        else if (cfgPoint is CfgStationLoad p3)
        {
            SetCfgStationLoadInformation(p3);
        }
    }

    private void SetCfgStationLoadInformation(CfgStationLoad cfgStationLoad)
    {
        var weight = new TreeNode {Text = "Weight"};
        // Invariant culture keeps the decimal point independent of the user's locale.
        weight.Nodes.Add(cfgStationLoad.Weight.ToString(CultureInfo.InvariantCulture));
        tvwNode.Nodes.Add(weight);
        var name = new TreeNode {Text = "Station name"};
        name.Nodes.Add(cfgStationLoad.StationName);
        tvwNode.Nodes.Add(name);
    }

    private void SetCfgFuelTankInformation(CfgFuelTank cfgFuelTank)
    {
        var capacity = new TreeNode {Text = "Capacity"};
        // Invariant culture keeps the decimal point independent of the user's locale.
        capacity.Nodes.Add(cfgFuelTank.Capacity.ToString(CultureInfo.InvariantCulture));
        tvwNode.Nodes.Add(capacity);
    }

    private void SetCfgSmokeSystemInformation(CfgSmokeSystem cfgSmokeSystem)
    {
        var effectName = new TreeNode {Text = "Effect"};
        effectName.Nodes.Add(cfgSmokeSystem.EffectName);
        tvwNode.Nodes.Add(effectName);
    }

    private void SetCfgContactPointInformation(CfgContactPoint cfgContactPoint)
    {
        var type = new TreeNode {Text = "Type"};
        type.Nodes.Add(cfgContactPoint.Type.ToString());
        tvwNode.Nodes.Add(type);
    }

    private void SetCfgLightInformation(CfgLight cfgLight)
    {
        var type = new TreeNode {Text = "Type"};
        type.Nodes.Add(cfgLight.Type.ToString());
        tvwNode.Nodes.Add(type);
        var effectName = new TreeNode {Text = "Effect"};
        effectName.Nodes.Add(cfgLight.EffectName);
        tvwNode.Nodes.Add(effectName);
    }

    private void SetCfgExitInformation(CfgExit cfgExit)
    {
        var type = new TreeNode {Text = "Type"};
        type.Nodes.Add(cfgExit.Type.ToString());
        tvwNode.Nodes.Add(type);
    }

    private void SetBoundingBoxInformation(BoundingBox bbox)
    {
        // A box whose two corners both sit at the origin counts as having no size and gets no
        // section; a zero-size box anywhere else is still shown.
        if (bbox.Min == bbox.Max && bbox.Min == new Vector3D())
        {
            return; // No size
        }
        var bboxNode = new TreeNode {Text = "Bounding box"};
        using (var stream = new StringWriter())
        {
            // Each corner is shown with three decimals, so 1.23456 reads 1.235.
            stream.WriteLine("min [{0:0.000},{1:0.000},{2:0.000}]", bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            bboxNode.Nodes.Add(stream.ToString());
        }
        using (var stream = new StringWriter())
        {
            stream.WriteLine("max [{0:0.000},{1:0.000},{2:0.000}]", bbox.Max.X, bbox.Max.Y, bbox.Max.Z);
            bboxNode.Nodes.Add(stream.ToString());
        }
        using (var stream = new StringWriter())
        {
            // The center comes from the box itself, not from the two lines above.
            stream.WriteLine("center [{0:0.000},{1:0.000},{2:0.000}]", bbox.Center.X, bbox.Center.Y, bbox.Center.Z);
            bboxNode.Nodes.Add(stream.ToString());
        }
        tvwNode.Nodes.Add(bboxNode);
    }

    private void SetCrashTreeInformation(CrashTree crashTree)
    {
        // A crash tree shows only its position and size, each as one three-decimal vector row.
        using (var stream = new StringWriter())
        {
            var posNode = new TreeNode {Text = "Position"};
            stream.WriteLine("[{0:0.000},{1:0.000},{2:0.000}]", crashTree.Position.X, crashTree.Position.Y, crashTree.Position.Z);
            posNode.Nodes.Add(stream.ToString());
            tvwNode.Nodes.Add(posNode);
        }
        using (var stream = new StringWriter())
        {
            var sizeNode = new TreeNode {Text = "Size"};
            stream.WriteLine("[{0:0.000},{1:0.000},{2:0.000}]", crashTree.Size.X, crashTree.Size.Y, crashTree.Size.Z);
            sizeNode.Nodes.Add(stream.ToString());
            tvwNode.Nodes.Add(sizeNode);
        }
    }

    private void SetBoneInformation(Bone bone)
    {
        var index = new TreeNode {Text = "Index"};
        index.Nodes.Add(bone.Index.ToString());
        tvwNode.Nodes.Add(index);
        // IK constraints are listed only when the bone has them, one summary line per axis and
        // motion.
        if (bone.InverseKinematicConstraints != null)
        {
            var ikConstraints = new TreeNode {Text = "IK constraints"};
            SetIkConstraintInformation(ikConstraints, bone.InverseKinematicConstraints.XRot, "X rotation");
            SetIkConstraintInformation(ikConstraints, bone.InverseKinematicConstraints.YRot, "Y rotation");
            SetIkConstraintInformation(ikConstraints, bone.InverseKinematicConstraints.ZRot, "Z rotation");
            SetIkConstraintInformation(ikConstraints, bone.InverseKinematicConstraints.XTrans, "X translation");
            SetIkConstraintInformation(ikConstraints, bone.InverseKinematicConstraints.YTrans, "Y translation");
            SetIkConstraintInformation(ikConstraints, bone.InverseKinematicConstraints.ZTrans, "Z translation");
            tvwNode.Nodes.Add(ikConstraints);
        }
        // IK chains come from the model rather than from the bone, and the section is added only
        // when at least one chain exists.
        var ikChains = _objectModel.GetIkChains(bone);
        if (ikChains.Count > 0)
        {
            var ikChainNode = new TreeNode {Text = "IK chains"};
            tvwNode.Nodes.Add(ikChainNode);
            foreach (var ikChain in ikChains)
            {
                ikChainNode.Nodes.Add(ikChain);
            }
        }
    }

    private static void SetIkConstraintInformation(TreeNode node, IKJointConstraint constraint, string title)
    {
        // One line per constraint, for example "X rotation [ Active=True Limited=False
        // UpperLimit=… LowerLimit=… ]", with the values in their default ToString form.
        node.Nodes.Add(title + " [ Active=" + constraint.Active +
                       " Limited=" + constraint.Limited +
                       " UpperLimit=" + constraint.UpperLimit +
                       " LowerLimit=" + constraint.LowerLimit + " ]");
    }

    private void SetAttachedObjectInformation(AttachedObject attachedObject)
    {
        var attachName = new TreeNode {Text = "Attachpoint name"};
        attachName.Nodes.Add(attachedObject.Name);
        tvwNode.Nodes.Add(attachName);
        // The else-if chain adds one subtype section, tested in this order.
        if (attachedObject is AttachedEffect effect)
        {
            SetAttachedEffectInformation(effect);
        }
        else if (attachedObject is AttachedLibraryObject libraryObject)
        {
            SetAttachedLibraryObjectInformation(libraryObject);
        }
        else if (attachedObject is AttachedLight light)
        {
            SetAttachedLightInformation(light);
        }
        else if (attachedObject is AttachedModel model)
        {
            SetAttachedModelInformation(model);
        }
    }

    private void SetAttachedEffectInformation(AttachedEffect attachedEffect)
    {
        var effectName = new TreeNode {Text = "Effect name"};
        effectName.Nodes.Add(attachedEffect.EffectName);
        tvwNode.Nodes.Add(effectName);
        var effectParam = new TreeNode {Text = "Effect parameters"};
        effectParam.Nodes.Add(attachedEffect.EffectParameters);
        tvwNode.Nodes.Add(effectParam);
    }

    private void SetAttachedLightInformation(AttachedLight attachedLight)
    {
        var lightType = new TreeNode {Text = "Light type"};
        lightType.Nodes.Add(attachedLight.Type.ToString());
        tvwNode.Nodes.Add(lightType);
        var lightColor = new TreeNode {Text = "Light color"};
        lightColor.Nodes.Add(attachedLight.Color.ToString());
        tvwNode.Nodes.Add(lightColor);
        var xplaneName = new TreeNode {Text = "X-Plane name"};
        xplaneName.Nodes.Add(attachedLight.XPlaneName);
        tvwNode.Nodes.Add(xplaneName);
    }

    private void SetAttachedLibraryObjectInformation(AttachedLibraryObject attachedLibraryObject)
    {
        var guid = new TreeNode {Text = "Attached object GUID"};
        guid.Nodes.Add(attachedLibraryObject.Guid.ToString());
        tvwNode.Nodes.Add(guid);
    }

    private void SetAttachedModelInformation(AttachedModel attachedModel)
    {
        var model = new TreeNode {Text = "Model"};
        model.Nodes.Add(attachedModel.Model);
        tvwNode.Nodes.Add(model);
    }

    private void SetNoCrashInformation(ModelPart modelPart)
    {
        // Builds the True/False combo for NoCrash. A null part, passed for a multi-selection,
        // starts at False.
        var propertyNode = new TreeNode {Text = "NoCrash"};
        DropDownTreeNode partCombo;
        if (modelPart == null)
        {
            partCombo = new DropDownTreeNode("False");
        }
        else
        {
            partCombo = new DropDownTreeNode(modelPart.NoCrash ? "True" : "False");
        }
        // Items are added as True then False, so index 0 means True and index 1 means False, which
        // the index choices below rely on.
        partCombo.ComboBox.Items.Add("True");
        partCombo.ComboBox.Items.Add("False");
        ((TreeNode) partCombo).Name = "cmbNoCrash";
        if (modelPart == null)
        {
            partCombo.ComboBox.SelectedIndex = 1;
        }
        else
        {
            partCombo.ComboBox.SelectedIndex = modelPart.NoCrash ? 0 : 1;
        }
        // The handler is attached after the starting index is set, so filling in the combo neither
        // writes NoCrash nor raises ObjectChanged.
        partCombo.ComboBox.SelectedIndexChanged += cmbNode_NoCrash_SelectedIndexChanged;
        partCombo.ComboBox.DropDownWidth = 150;
        propertyNode.Nodes.Add(partCombo);
        tvwNode.Nodes.Add(propertyNode);
    }

    private void SetModelPartInformation(ModelPart modelPart)
    {
        // Sections for a model part appear in this order: material, NoCrash, statistics, skin
        // bones, vertices.
        SetMaterialInformation(modelPart);
        SetNoCrashInformation(modelPart);
        SetPartStatistics(modelPart);
        SetPartBoneInformation(modelPart);
        SetVerticesInformation(modelPart);
    }

    private void SetPartStatistics(ModelPart modelPart)
    {
        var triangleCount = new TreeNode {Text = "# Triangles"};
        triangleCount.Nodes.Add(modelPart.NumberOfTriangles.ToString());
        tvwNode.Nodes.Add(triangleCount);
        var uvChannel = new TreeNode {Text = "Has 2nd UV channel"};
        uvChannel.Nodes.Add(modelPart.HasTextureCoordinate2.ToString());
        tvwNode.Nodes.Add(uvChannel);
        var vertColors = new TreeNode {Text = "Has vertex colors"};
        vertColors.Nodes.Add(modelPart.HasColor.ToString());
        tvwNode.Nodes.Add(vertColors);
        var hasWeights = new TreeNode {Text = "Has weights"};
        hasWeights.Nodes.Add(modelPart.HasBoneWeight.ToString());
        tvwNode.Nodes.Add(hasWeights);
    }

    private void SetPartBoneInformation(ModelPart modelPart)
    {
        // One child per bone index from GetBones, each holding its bone pose matrix. The section
        // is left out when the part has no bones.
        var boneIndices = modelPart.GetBones();
        if (boneIndices.Count > 0)
        {
            var boneNode = new TreeNode {Text = "Skin bones"};
            foreach (var boneIndex in boneIndices)
            {
                var node = new TreeNode(boneIndex.ToString());
                boneNode.Nodes.Add(node);
                node.Nodes.Add(SetTransformationMatrixInformation(modelPart.GetBonePoseTransformation(boneIndex), "Bone pose"));
            }

            tvwNode.Nodes.Add(boneNode);
        }
    }

    private void SetVerticesInformation(ModelPart modelPart)
    {
        // Built only while Show vertex details is checked, since it adds one row per vertex. The
        // arrays are flat with fixed strides: 3 values per vertex for positions and normals, 2 for
        // each UV set, and 4 for bone indices, weights and colors. For vertex i = 2 this reads
        // positions 6 to 8, UVs 4 and 5, and weights 8 to 11.
        if (chkShowVertexDetails.Checked)
        {
            var verts = new TreeNode { Text = "Vertices" };
            for (var i = 0; i < modelPart.NumberOfVertices; i++)
            {
                verts.Nodes.Add(
                    $"v: [{modelPart.PositionArray[3 * i]:0.00};{modelPart.PositionArray[3 * i + 1]:0.00};{modelPart.PositionArray[3 * i + 2]:0.00}] " +
                    $"n: [{modelPart.NormalArray[3 * i]:0.00};{modelPart.NormalArray[3 * i + 1]:0.00};{modelPart.NormalArray[3 * i + 2]:0.00}] " +
                    $"tc: [{modelPart.TextureCoordinateArray[2 * i]:0.00};{modelPart.TextureCoordinateArray[2 * i + 1]:0.00}] " +
                    $"tc2: {(modelPart.HasTextureCoordinate2 ? $"[{modelPart.TextureCoordinate2Array[2 * i]:0.00};{modelPart.TextureCoordinate2Array[2 * i + 1]:0.00}" : "none")} " +
                    $"bw: {(modelPart.HasBoneWeight ? $"[{modelPart.BoneIndexArray[4 * i]} {modelPart.WeightArray[4 * i]:0.00} {modelPart.BoneIndexArray[4 * i + 1]} {modelPart.WeightArray[4 * i + 1]:0.00} {modelPart.BoneIndexArray[4 * i + 2]} {modelPart.WeightArray[4 * i + 2]:0.00} {modelPart.BoneIndexArray[4 * i + 3]} {modelPart.WeightArray[4 * i + 3]:0.00}]" : "none")} " +
                    $"vc: {(modelPart.HasColor ? $"[{modelPart.ColorArray[4 * i]:0.00} {modelPart.ColorArray[4 * i + 1]:0.00} {modelPart.ColorArray[4 * i + 2]:0.00} {modelPart.ColorArray[4 * i + 3]:0.00}]" : "none")}"
                );
            }

            tvwNode.Nodes.Add(verts);
        }
    }

    private void SetMaterialInformation(ModelPart modelPart)
    {
        var material = new TreeNode {Text = "Material"};
        tvwNode.Nodes.Add(material);
        // Combo items are the material display names in MaterialList order with no None entry. The
        // selected index therefore equals the material's position in MaterialList, which lets the
        // handler index MaterialList with it directly.
        var listItems = _objectModel.MaterialList.ConvertAll(itemMaterial => itemMaterial.DisplayName);
        var partCombo = new DropDownTreeNode(modelPart.Material.DisplayName);
        FillNodeCombo(partCombo, listItems, false);
        // A material that is not in MaterialList gives -1, meaning no item is selected.
        partCombo.ComboBox.SelectedIndex = _objectModel.MaterialList.IndexOf(modelPart.Material);
        ((TreeNode) partCombo).Name = "cmbMaterial";
        // Attached after the index is set, so the initial selection does not count as a material
        // change.
        partCombo.ComboBox.SelectedIndexChanged += cmbNode_MaterialComboBox_SelectedIndexChanged;
        partCombo.ComboBox.DropDownWidth = 250;
        material.Nodes.Add(partCombo);
    }

    private void SetTransformationInformation(List<ITransformItem> transform)
    {
        // The count includes every transform item, while only Transformation and Animation items
        // get detail sections, and those sections are added at the top level.
        var transformNode = new TreeNode {Text = "# Transformation"};
        transformNode.Nodes.Add(transform.Count.ToString());
        tvwNode.Nodes.Add(transformNode);
        foreach (var t in transform)
        {
            if (t is Transformation trans)
            {
                tvwNode.Nodes.Add(SetTransformationMatrixInformation(trans, "Transformation"));
            }
            else if (t is Animation animation)
            {
                SetAnimationInformation(animation);
            }
        }
    }

    private TreeNode SetTransformationMatrixInformation(Transformation trans, string title)
    {
        // Builds the node without attaching it; the caller decides where it goes. The Tag and the
        // context menu let the transformation menu handlers find this Transformation through
        // tvwNode.SelectedNode.
        var transNode = new TreeNode(title){ContextMenuStrip = mnuTransformation, Tag = trans};
        // Mirroring is checked first, so a matrix that both mirrors and scales non-uniformly shows
        // only the mirror warning.
        if (!trans.IsRightHanded)
        {
            transNode.Text += @" ⚠";
            transNode.ToolTipText = "Transformation matrix contains mirror operation";
        }
        else if (trans.ContainsNonUniformScaling())
        {
            transNode.Text += @" ⚠";
            transNode.ToolTipText = "Transformation matrix contains non-uniform scaling";
        }
        // One line per matrix row, each value right-aligned in 12 characters with five decimals,
        // so 1 reads "     1.00000".
        for (var i = 0; i < 4; i++)
        {
            using (var stream = new StringWriter())
            {
                stream.WriteLine("[{0,12:0.00000},{1,12:0.00000},{2,12:0.00000},{3,12:0.00000}]", trans.Matrix.Data[i, 0], trans.Matrix.Data[i, 1],
                    trans.Matrix.Data[i, 2], trans.Matrix.Data[i, 3]);
                transNode.Nodes.Add(stream.ToString());
            }
        }

        return transNode;
    }

    private void SetAnimationInformation(Animation animation)
    {
        // The animation node carries the Animation in its Tag for the animation context menu
        // handlers.
        var anim = new TreeNode("Animation"){ContextMenuStrip = mnuAnimation, Tag = animation};
        tvwNode.Nodes.Add(anim);
        // The combo's Tag also holds the Animation, so the rename handler works on it directly,
        // whatever scene-graph rows are selected.
        var animType = new DropDownTreeNode(animation.Name);
        var listItems = ModelDef.Instance.GetAnimationNames();
        FillNodeCombo(animType, listItems);
        // Index 0 is None, so a name at position k of GetAnimationNames selects k + 1. A name
        // missing from the list gives IndexOf -1 and selects None.
        animType.ComboBox.SelectedIndex = listItems.IndexOf(animation.Name) + 1;
        ((TreeNode) animType).Name = "cmbAnimType";
        animType.ComboBox.SelectedIndexChanged += cmbNode_AnimationComboBox_SelectedIndexChanged;
        animType.ComboBox.DropDownWidth = 250;
        ((Control) animType.ComboBox).Tag = animation;
        anim.Nodes.Add(animType);
        var type = new TreeNode($"Type: {animation.Type}");
        anim.Nodes.Add(type);
        var length = new TreeNode($"Length: {animation.Length}");
        anim.Nodes.Add(length);
        // Each key becomes one line: V for translation, Q for a rotation quaternion in X Y Z W
        // order, and S for scale, with the time at one decimal. A translation by (1,2,3) at time
        // 10 reads "V 10.0 1.000 2.000 3.000".
        foreach (var key in animation.Keys)
        {
            using (var stream = new StringWriter())
            {
                switch (key)
                {
                    case AnimationKeyTranslation translate:
                        stream.WriteLine("V {0:0.0} {1:0.000} {2:0.000} {3:0.000}", key.Time, translate.X, translate.Y, translate.Z);
                        break;
                    case AnimationKeyRotation rotate:
                        stream.WriteLine("Q {0:0.0} {1:0.000} {2:0.000} {3:0.000} {4:0.000}", key.Time, rotate.QX, rotate.QY, rotate.QZ, rotate.QW);
                        break;
                    case AnimationKeyScale scale:
                        stream.WriteLine("S {0:0.0} {1:0.000} {2:0.000} {3:0.000}", key.Time, scale.X, scale.Y, scale.Z);
                        break;
                    default:
                        throw new NotSupportedException("Animation key type is not supported");
                    // Can't happen
                }

                anim.Nodes.Add(stream.ToString());
            }
        }
    }

    private void SetNameInformation(string name)
    {
        if (name?.Length > 0)
        {
            var nameNode = new TreeNode {Text = "Name"};
            nameNode.Nodes.Add(name);
            tvwNode.Nodes.Add(nameNode);
        }
    }

    private void SetRepresentationInformation(NodeRepresentation representation)
    {
        var rep = new TreeNode("Representation");
        tvwNode.Nodes.Add(rep);
        var listItems = new List<string>();
        // Items are None followed by every NodeRepresentation name in the order Enum.GetValues
        // returns them.
        foreach (NodeRepresentation r in Enum.GetValues(typeof (NodeRepresentation)))
        {
            listItems.Add(r.ToString());
        }

        var partCombo = new DropDownTreeNode(representation.ToString());
        FillNodeCombo(partCombo, listItems);
        // Selecting by text places the combo on the current value without working out an index.
        partCombo.ComboBox.SelectedItem = representation.ToString();
        ((TreeNode) partCombo).Name = "cmbRepresentation";
        partCombo.ComboBox.SelectedIndexChanged += cmbNode_RepresentationComboBox_SelectedIndexChanged;
        partCombo.ComboBox.DropDownWidth = 250;
        rep.Nodes.Add(partCombo);
    }

    private void SetLodInformation(int lod)
    {
        var lodNode = new TreeNode {Text = "LOD"};
        lodNode.Nodes.Add(lod.ToString());
        tvwNode.Nodes.Add(lodNode);
    }

    private void cmbNode_AnimationComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Renames the animation held in the combo's Tag to the chosen item's text.
        var comboBox = (ComboBox) sender;
        ((Animation)((Control) comboBox).Tag).Name = comboBox.SelectedItem.ToString();

        RaiseObjectChanged(ObjectChangeLevel.MinorChange, "Changed animation");
    }

    private void cmbNode_RepresentationComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The chosen item's text is parsed back into the enum and given to every selected content
        // node; other selected node types are left unchanged.
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            if (obj is SceneGraphNodeContent node)
            {
                var comboBox = (ComboBox) sender;
                node.Representation = Enum.Parse<NodeRepresentation>(comboBox.SelectedItem.ToString());
            }
        }

        RaiseObjectChanged(ObjectChangeLevel.MinorChange, "Changed representation");
    }

    private void cmbNode_VisibilityComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Writes the choice to every selected node; the None item sets the condition to null.
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as SceneGraphNode;
            var combo = sender as ComboBox;
            node.VisibilityCondition = combo?.SelectedItem.ToString() == "None" ? null : combo?.SelectedItem.ToString();
        }

        RaiseObjectChanged(ObjectChangeLevel.MinorChange, "Changed visibility condition");
    }

    private void cmbNode_MaterialComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the single SelectedObject is changed here, even when several rows are selected.
        var node = lstSceneGraph.SelectedObject as ModelPart;
        var combo = sender as ComboBox;
        // Modifier keys are read at the moment the selection changes. Ctrl clones the chosen
        // material with AlterMaterial in FSX mode; with Shift also held, UpdateMaterial applies
        // the clone across the part's LOD, while Ctrl alone gives the clone to this part only.
        if (Control.ModifierKeys.HasFlag(Keys.Control))
        {
            var srcMaterial = _objectModel.MaterialList[combo.SelectedIndex];
            var newMaterial = _objectModel.AlterMaterial(srcMaterial, MaterialChangeMode.FSX);
            if (Control.ModifierKeys.HasFlag(Keys.Shift))
            {
                _objectModel.UpdateMaterial(srcMaterial, newMaterial, node.Lod);
                RaiseObjectChanged(ObjectChangeLevel.MaterialChangedTextureRefresh, "Material cloned for entire LOD");
            }
            else
            {
                node.Material = newMaterial;
                RaiseObjectChanged(ObjectChangeLevel.MaterialChangedTextureRefresh, "Material cloned");
            }
        }
        else
        {
            // Without Ctrl the part takes the chosen material itself, found by the combo index in
            // MaterialList.
            node.Material = _objectModel.MaterialList[combo.SelectedIndex];
            RaiseObjectChanged(ObjectChangeLevel.MaterialChangedTextureRefresh, "Material changed");
        }
    }

    private void SetVisibilityConditionInformation(string visCondition)
    {
        var vis = new TreeNode {Text = "Visibility Condition"};
        tvwNode.Nodes.Add(vis);
        DropDownTreeNode visNode;
        var listItems = ModelDef.Instance.GetVisibilityNames();
        // A null condition selects None at index 0. Otherwise the index is the condition's
        // position in the list plus one, so the third name, at position 2, selects index 3.
        if (visCondition == null)
        {
            visNode = new DropDownTreeNode("None");
            FillNodeCombo(visNode, listItems);
            visNode.ComboBox.SelectedIndex = 0;
        }
        else
        {
            visNode = new DropDownTreeNode(visCondition);
            FillNodeCombo(visNode, listItems);
            visNode.ComboBox.SelectedIndex = listItems.IndexOf(visCondition) + 1;
        }

        ((TreeNode) visNode).Name = "cmbVisCond";
        visNode.ComboBox.SelectedIndexChanged += cmbNode_VisibilityComboBox_SelectedIndexChanged;
        visNode.ComboBox.DropDownWidth = 250;
        vis.Nodes.Add(visNode);
    }

    /// <summary>
    /// None is added first when requested, which is why callers add one to list positions; the
    /// material combo passes false, so its indices match MaterialList.
    /// </summary>
    private static void FillNodeCombo(DropDownTreeNode node, List<string> listItems, bool includeNone = true)
    {
        if (includeNone)
        {
            node.ComboBox.Items.Add("None");
        }

        foreach (var combo in listItems)
        {
            node.ComboBox.Items.Add(combo);
        }
    }

    private void cmbNode_MouseRectComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as SceneGraphNode;
            var combo = sender as ComboBox;
            // The None item clears the mouse rectangle to null for every selected node.
            node.MouseRectangle = combo?.SelectedItem.ToString() == "None" ? null : combo?.SelectedItem.ToString();
        }

        RaiseObjectChanged(ObjectChangeLevel.MinorChange, "Changed mouse rectangle");
    }

    private void cmbNode_NoCrash_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Every selected model part gets the choice, including in a multi-selection; other node
        // types are skipped by OfType.
        foreach (var obj in lstSceneGraph.SelectedObjects.OfType<ModelPart>())
        {
            var combo = sender as ComboBox;
            obj.NoCrash = combo?.SelectedItem.ToString() == "True";
        }

        RaiseObjectChanged(ObjectChangeLevel.MinorChange, "Model part NoCrash changed");
    }

    private void SetMouseRectangleInformation(string mouseRectangle)
    {
        var rect = new TreeNode {Text = "Mouse Rectangle"};
        tvwNode.Nodes.Add(rect);
        DropDownTreeNode mouseRect;
        var listItems = ModelDef.Instance.GetMouseRectNames();
        // Same index rule as the visibility combo: None at 0, otherwise the list position plus
        // one.
        if (mouseRectangle == null)
        {
            mouseRect = new DropDownTreeNode("None");
            FillNodeCombo(mouseRect, listItems);
            mouseRect.ComboBox.SelectedIndex = 0;
        }
        else
        {
            mouseRect = new DropDownTreeNode(mouseRectangle);
            FillNodeCombo(mouseRect, listItems);
            mouseRect.ComboBox.SelectedIndex = listItems.IndexOf(mouseRectangle) + 1;
        }

        ((TreeNode) mouseRect).Name = "cmbMouseRect";
        mouseRect.ComboBox.SelectedIndexChanged += cmbNode_MouseRectComboBox_SelectedIndexChanged;
        mouseRect.ComboBox.DropDownWidth = 250;
        rect.Nodes.Add(mouseRect);
    }

    private void HierarchyViewer_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Broadcasts an empty selection with highlighting off, so other components stop showing
        // this form's selection, before the form stops receiving events.
        RaiseSelectedNodesChanged(new List<object>(), false);
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    private void chkHighlight_CheckedChanged(object sender, EventArgs e)
    {
        // Sends the current selection again so receivers get the new highlight flag.
        RaiseSelectedNodesChanged();
    }

    private void cmdRemove_Click(object sender, EventArgs e)
    {
        // Detaches each selected node from its parent; a node with no parent, such as the root,
        // stays where it is. The change is reported once, after all removals.
        foreach (var selObj in lstSceneGraph.SelectedObjects)
        {
            var node = (SceneGraphNode) selObj;
            node.Parent?.RemoveChild(node);
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Removed scenegraph node");
    }

    private void chkActiveLOD_CheckedChanged(object sender, EventArgs e)
    {
        // Rebuilds the tree because both the children getters and the search filter read the
        // checkbox.
        UpdateTree();
    }

    private void TxtSearchTextChanged(object sender, EventArgs e)
    {
        // Each keystroke rebuilds the list; going back to empty text returns to the hierarchy
        // view.
        UpdateTree();
    }

    private void CmdIsolateClick(object sender, EventArgs e)
    {
        // Builds a new root holding the selected nodes directly and makes it the model's root, so
        // everything that was not selected is dropped from the hierarchy.
        var newRoot = new SceneGraphNode();
        foreach (var selObj in lstSceneGraph.SelectedObjects)
        {
            var node = selObj as SceneGraphNode;
            if (newRoot.IsChildOf(node)) continue;
            // Each node's transform items are replaced by a single total transformation computed
            // from the old root. The total is taken before the items are cleared, so clearing
            // cannot affect it.
            var trans = _objectModel.RootNode.GetTotalTransformation(node);
            node.TransformItems.Clear();
            node.TransformItems.Add(trans);
            newRoot.AddChild(node);
        }

        _objectModel.RootNode = newRoot;

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Isolated scenegraph node");
    }

    private void CmdClearSearchClick(object sender, EventArgs e)
    {
        // Setting the text raises TextChanged, which rebuilds the tree.
        txtSearch.Text = "";
    }

    private void TvwSceneGraphDragDrop(object sender, DragEventArgs e)
    {
        var isValidMove = false;
        var targetPoint = lstSceneGraph.PointToClient(new Point(e.X, e.Y));
        var targetItem = (OLVListItem) lstSceneGraph.GetItemAt(targetPoint.X, targetPoint.Y);
        // Drops land on the row under the pointer; a drop outside any row does nothing.
        if (targetItem == null) // if not hover a node, do nothing and return
        {
            return;
        }

        var targetNode = targetItem.RowObject as SceneGraphNode;
        // Each selected node is moved on its own, and ObjectChanged is raised once if at least one
        // move succeeded.
        foreach (var src in lstSceneGraph.SelectedObjects)
        {
            var draggedNode = src as SceneGraphNode;
            var res = DragDropNode(targetNode, draggedNode);
            if (res) isValidMove = true;
        }

        if (isValidMove)
        {
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Scenegraph node dragged and dropped");
        }
    }

    private bool DragDropNode(SceneGraphNode targetNode, SceneGraphNode draggedNode)
    {
        // A move is refused when the target is a CfgPoint or when the dragged node reports
        // IsChildOf the target.
        if (targetNode is CfgPoint || draggedNode.IsChildOf(targetNode)) // Check for valid move
        {
            return false;
        }

        // Both totals are evaluated at _currentTime, so animated parents contribute their pose at
        // the displayed frame. trans3 combines the old parent's total with the inverse of the
        // target's total. These reads come before detaching, because they use draggedNode.Parent.
        var trans1 = _objectModel.RootNode.GetTotalTransformation(draggedNode.Parent, _currentTime);
        var trans2 = _objectModel.RootNode.GetTotalTransformation(targetNode, _currentTime);
        var trans3 = trans1.Multiply(trans2.Inverse());
        // An identity result adds no transform item. Otherwise it is inserted at position 0, ahead
        // of the node's existing items.
        if (!trans3.Matrix.IsIdentityMatrix())
        {
            draggedNode.TransformItems.Insert(0, trans3);
        }

        draggedNode.Parent.RemoveChild(draggedNode);
        targetNode.AddChild(draggedNode);
        return true;
    }

    private void TvwSceneGraphDragEnter(object sender, DragEventArgs e)
    {
        // Every drag over the list is accepted as a move; validity is checked only on drop.
        e.Effect = DragDropEffects.Move;
    }

    private void TvwSceneGraphItemDrag(object sender, ItemDragEventArgs e)
    {
        // Starts the drag with the dragged item as data; the drop handler ignores that data and
        // moves the current selection.
        DoDragDrop(e.Item, DragDropEffects.Move);
    }

    private void LstSceneGraphSelectedIndexChanged(object sender, EventArgs e)
    {
        // The property pane is rebuilt from scratch on every selection change.
        tvwNode.Nodes.Clear();
        if (lstSceneGraph.SelectedObjects.Count > 0)
        {
            SetNodeInformation(lstSceneGraph.SelectedObjects);
            tvwNode.ExpandAll();
        }

        if (tvwNode.Nodes.Count > 0)
        {
            // Selects the first property row so the pane always has a SelectedNode once it has any
            // rows.
            tvwNode.SelectedNode = tvwNode.Nodes[0];
        }
        
        // The broadcast is skipped while a selection from another component is being applied.
        RaiseSelectedNodesChanged();
        UpdateEnabled();
    }

    /// <summary>
    /// Right-clicking makes the clicked node the selected one. The animation and transformation
    /// menu handlers read that node and its Tag through tvwNode.SelectedNode.
    /// </summary>
    private void TvwNodeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
        // Right click
        if (e.Button == MouseButtons.Right)
            tvwNode.SelectedNode = e.Node;
    }

    private void ReverseAnimationToolStripMenuItemClick(object sender, EventArgs e)
    {
        // Works on the Animation stored in the right-clicked property node's Tag.
        var selectedNode = tvwNode.SelectedNode;
        var animation = selectedNode.Tag as Animation;
        animation.Reverse();
        RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, "Animation reversed");
    }

    private void EditAnimationToolStripMenuItemClick(object sender, EventArgs e)
    {
        // Opens a modal key editor for the animation from the right-clicked node; this handler
        // raises no change itself.
        var selectedNode = tvwNode.SelectedNode;
        var animation = selectedNode.Tag as Animation;
        var animationKeyEditor = new AnimationKeyEditor(animation, _objectModel);
        animationKeyEditor.ShowDialog();
    }

    private void EditTransformationToolStripMenuItemClick(object sender, EventArgs e)
    {
        // Opens a modal editor for the transformation from the right-clicked node; this handler
        // raises no change itself.
        var selectedNode = tvwNode.SelectedNode;
        var transformation = selectedNode.Tag as Transformation;
        var editor = new TransformationEditor(transformation, _objectModel);
        editor.ShowDialog();
    }

    private void DeleteAnimationToolStripMenuItemClick(object sender, EventArgs e)
    {
        // Removes the item from the first selected row's transform list, found through the Tag of
        // the right-clicked property node.
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;
        var selectedNode = tvwNode.SelectedNode;
        var animation = selectedNode.Tag as Animation;
        selectedModel.TransformItems.Remove(animation);
        RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, "Animation removed");
    }

    private void DeleteTransformationToolStripMenuItemClick(object sender, EventArgs e)
    {
        // Same as the animation case, and also reported at the AnimationChanged level.
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;
        var selectedNode = tvwNode.SelectedNode;
        var animation = selectedNode.Tag as Transformation;
        selectedModel.TransformItems.Remove(animation);
        RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, "Transformation removed");
    }

    private void lstSceneGraph_DragOver(object sender, DragEventArgs e)
    {
        // scroll the ObjectListView when mouse position reachs the top or bottom
        var p = lstSceneGraph.PointToClient(new Point(e.X, e.Y));
        // Scrolls while dragging near an edge: within one font height of the top, the row above
        // the hovered one is made visible, and within one font height of the bottom, the row
        // below. With a font height of 13 and the pointer at y = 5 over row 7, row 6 is scrolled
        // into view.
        var item = lstSceneGraph.GetItemAt(p.X, p.Y);
        if (item != null)
        {
            var index = item.Index;
            var nItems = lstSceneGraph.Items.Count;
            var fontHeight = lstSceneGraph.Font.Height;
            if (index > 0 && p.Y < fontHeight)
            {
                lstSceneGraph.Items[index - 1].EnsureVisible();
            }
            else if (index < nItems - 1 && p.Y > (lstSceneGraph.Height - fontHeight))
            {
                lstSceneGraph.Items[index + 1].EnsureVisible();
            }
        }
    }

    /// <summary>
    /// Each helper looks only at ModelPart rows, so other node types never enable part-only menu
    /// items.
    /// </summary>
    private static bool SelectedContainsModelPart(IList selected) => selected.OfType<ModelPart>().Any();

    private static bool SelectedContainsVertexColors(IList selected) =>
        selected.OfType<ModelPart>().Any(item => item is {HasColor: true});

    private static bool SelectedContainsTexCoord2(IList selected) =>
        selected.OfType<ModelPart>().Any(item => item is {HasTextureCoordinate2: true});

    /// <summary>
    /// True when at least one selected part has no second UV set; a mixed selection enables both
    /// Add UV2 and Remove UV2.
    /// </summary>
    private static bool SelectedContainsNoTexCoord2(IList selected) =>
        selected.OfType<ModelPart>().Any(item => item is {HasTextureCoordinate2: false});

    private static bool SelectedContainsBoneWeights(IList selected) =>
        selected.OfType<ModelPart>().Any(item => item is { HasBoneWeight: true });

    private void mnuNode_Opening(object sender, CancelEventArgs e)
    {
        // The menu does not open at all when no row is selected.
        e.Cancel = lstSceneGraph.SelectedObjects.Count == 0;

        var nodeSelected = lstSceneGraph.SelectedObjects.Count == 1;
        var modelPartSelected = SelectedContainsModelPart(lstSceneGraph.SelectedObjects);
        var colorsSelected = SelectedContainsVertexColors(lstSceneGraph.SelectedObjects);
        var hasAnyPartTexCoordinate2 = SelectedContainsTexCoord2(lstSceneGraph.SelectedObjects);
        var hasAnyPartNoTexCoordinate2 = SelectedContainsNoTexCoord2(lstSceneGraph.SelectedObjects);
        var hasAnyBoneWeights = SelectedContainsBoneWeights(lstSceneGraph.SelectedObjects);

        // Indices follow the order the items were added to mnuNode in InitializeComponent: 0 add
        // child, 1 add transformation, 2 add animation, 3 add invisible box, 4 flat shade, 5
        // smooth shade, 6 remove vertex colors, 7 material color to vertex colors, 8 normalize
        // texture coordinates, 9 add UV2, 10 remove UV2, 11 flip UV1, 12 flip UV2, 13 remove bone
        // weights, 14 edit vertices, 15 paste. Reordering the menu shifts which item each line
        // controls.
        mnuNode.Items[0].Enabled = nodeSelected;
        mnuNode.Items[1].Enabled = nodeSelected;
        mnuNode.Items[2].Enabled = nodeSelected;
        mnuNode.Items[3].Enabled = nodeSelected;
        mnuNode.Items[4].Enabled = modelPartSelected;
        mnuNode.Items[5].Enabled = modelPartSelected;
        mnuNode.Items[6].Enabled = colorsSelected;
        mnuNode.Items[7].Enabled = modelPartSelected;
        mnuNode.Items[8].Enabled = modelPartSelected;
        mnuNode.Items[9].Enabled = hasAnyPartNoTexCoordinate2;
        mnuNode.Items[10].Enabled = hasAnyPartTexCoordinate2;
        mnuNode.Items[11].Enabled = modelPartSelected;
        mnuNode.Items[12].Enabled = hasAnyPartTexCoordinate2;
        mnuNode.Items[13].Enabled = hasAnyBoneWeights;
        // Vertex editing needs exactly one selected row, and it must be a ModelPart.
        mnuNode.Items[14].Enabled = nodeSelected && lstSceneGraph.SelectedObject is ModelPart;
        // Paste needs a single selected row and a previously copied item.
        mnuNode.Items[15].Enabled = nodeSelected && _copyTransformation != null;
    }

    private void addChildNodeToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var node = lstSceneGraph.SelectedObject as SceneGraphNode;
        // Adds an empty SceneGraphNode as the last child of the selected row.
        node.AddChild(new SceneGraphNode());
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Added scenegraph node");
    }

    private void flatShadeToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Non-part rows are skipped by the null-conditional call.
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            node?.FlatShade();
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Flat shaded");
    }

    private void smoothShadeToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            node?.SmoothShade();
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Smooth shaded");
    }

    private void removeVertexColorsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            // Only parts that currently have vertex colors are changed.
            if ((node != null) && node.HasColor)
            {
                node.RemoveVertexColors();
            }
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Removed vertex colors");
    }

    private void addTransformationToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Appends a new Transformation to the end of the first selected row's transform list.
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;
        var transformation = new Transformation();
        selectedModel.TransformItems.Add(transformation);
        RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, "Transformation added");
    }

    private void addAnimationToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;
        var animation = new Animation();
        // Appends a new Animation to the end of the first selected row's transform list.
        selectedModel.TransformItems.Add(animation);
        RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, "Animation added");
    }

    private void addInvisibleBoxToolStripMenuItem1_Click(object sender, EventArgs e)
    {
        // Asks for a scale that starts at 1; cancelling the dialog leaves the model untouched.
        decimal scale = 1;
        var r = InputDialog.ShowInputDialogNumeric("Scale", ref scale);
        if (r != DialogResult.OK) return;
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;

        var material = new Material {MaterialType = MaterialType.Invisible};
        // The box uses an Invisible material. A row with Lod -1 gives the part the model's highest
        // LOD instead.
        var part = new ModelPart(material, selectedModel.Lod == -1 ? _objectModel.GetHighestLod() : selectedModel.Lod);
        // The box is built from the selected row's bounding box after Buffer with the entered
        // scale, and added as a child of that row.
        part.AddTriangles(ObjectCreator.Box(selectedModel.GetBoundingBox().Buffer(Convert.ToDouble(scale))));
        selectedModel.AddChild(part);
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Invisible box added");
    }

    private void copyTransformationToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var node = tvwNode.SelectedNode;
        var animation = node.Tag as Transformation;
        // Keeps a reference to the Transformation from the right-clicked property node.
        _copyTransformation = animation;
    }

    private void copyAnimationToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var node = tvwNode.SelectedNode;
        var animation = node.Tag as Animation;
        // Keeps a reference to the Animation from the right-clicked property node.
        _copyTransformation = animation;
    }

    private void pasteAnimationTransformationToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;
        // Appends a clone, so the copied item stays unchanged and can be pasted again.
        selectedModel.TransformItems.Add(_copyTransformation.Clone());
        RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, "Paste transformation/animation");
    }

    private void duplicateToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var selectedModel = lstSceneGraph.SelectedObjects[0] as SceneGraphNode;
        // The root has no parent to hold a copy, so it cannot be duplicated.
        if (selectedModel.Parent == null) return;
        // The clone is added under the same parent as the original.
        selectedModel.Parent.AddChild(selectedModel.Clone());
        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Duplicate node");
    }

    private void normalizeTextureCoordinatesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            (obj as ModelPart)?.NormalizeTextureCoordinates(false);
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Texture coordinates normalized");
    }

    private void materialColorToVertexColorsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            node?.MaterialColorToVertexColor();
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Material color to vertex colors");
    }

    private void addSecondUVChannelToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            // Only parts without a second UV set get one added.
            if ((node != null) && !node.HasTextureCoordinate2)
            {
                node.AddTextureCoordinate2();
            }
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Add second UV channel");
    }

    private void editVerticesToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Opens the vertex editor without waiting, unlike the modal animation and transformation
        // editors.
        var node = lstSceneGraph.SelectedObject as ModelPart;
        var ve = new VertexEditor(_objectModel, node);
        ve.Show();
    }

    private void flipUV1VerticallyToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            node?.FlipUv1();
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Vertically flip UV1");
    }

    private void flipUV2VerticallyToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            // Parts without a second UV set are skipped.
            if ((node != null) && node.HasTextureCoordinate2)
            {
                node.FlipUv2();
            }
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Vertically flip UV2");
    }

    private void removeBoneWeightsToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            // Only parts with bone weights are changed.
            if ((node != null) && node.HasBoneWeight)
            {
                node.RemoveBoneWeights();
            }
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Remove bone weights");
    }

    private void removeUV2ToolStripMenuItem_Click(object sender, EventArgs e)
    {
        foreach (var obj in lstSceneGraph.SelectedObjects)
        {
            var node = obj as ModelPart;
            // Only parts that have a second UV set are changed.
            if ((node != null) && node.HasTextureCoordinate2)
            {
                node.RemoveTextureCoordinates2();
            }
        }

        RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, "Removed UV2");
    }

    private void chkShowVertexDetails_CheckedChanged(object sender, EventArgs e)
    {
        // Rebuilds the tree, which restores the selection that the vertex section is built from.
        UpdateTree();
    }
}
