/*
 * Applies interactive edits from a viewer to the current object model. State arrives through the
 * receive callbacks (model, selected nodes, reference node index, animation time), and
 * OnLocationUpdate sends each location event to a handler. Moves and rotations run as a gesture:
 * Start adds a fresh Transformation to each selected node, Update overwrites it, and End collapses
 * the transformations and raises a change that can be undone. Adding a light or effect places it
 * under the root node, announces the change, and then selects it.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Geometry;

namespace EvviRex.Object.Processor
{
    /// <summary>
    /// Performs interactive editing of the object model in response to location updates.
    /// </summary>
    public class InteractiveEditService : IReceiveLocationUpdate, IReceiveObjectChanged, IReceiveSelectedNodesChanged,
                                          ITransmitObjectChanged, ITransmitSelectedNodesChanged, IReceiveMoveTypeChanged,
                                          IReceiveAnimationState
    {
        // Variables
        private ObjectModel _objectModel;
        
        /// <summary>
        /// Starts empty so that location events arriving before any selection loop over nothing.
        /// </summary>
        private List<object> _selectedNodes = new List<object>();
        
        /// <summary>
        /// Index into _selectedNodes of the node whose parent frame defines the offsets in
        /// MoveNode; it must be in range when a move update arrives.
        /// </summary>
        private int _selectedNodeIndex;

        private double _currentTime;

        // Events
        public event ObjectChanged ObjectChanged;
        
        public event SelectedNodesChanged SelectedNodesChanged;

        // Constructor
        public InteractiveEditService()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        // Destructor
        ~InteractiveEditService() => EventDistributor.Instance.UnRegisterComponent(this);

        // Methods
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // The cast throws if the sender passes anything other than an ObjectModel; a null
            // model turns off location handling.
            _objectModel = (ObjectModel)obj;
        }

        public void OnAnimationStateChanged(bool running, double time)
        {
            _currentTime = time;
        }

        public void OnSelectedNodesChanged(List<object> nodes, bool highlight, object sender)
        {
            // The list is stored by reference, so later changes the sender makes to it are seen
            // here.
            _selectedNodes = nodes;
        }
        
        public void OnMoveTypeChanged(MoveType moveType, int selectedNodeIndex, object sender)
        {
            _selectedNodeIndex = selectedNodeIndex;
        }

        public void OnLocationUpdate(double x, double y, double z, LocationType locationType, LocationUpdateType locationUpdateType)
        {
            // Location events are ignored until a model has been received.
            if (_objectModel == null) return;

            switch (locationType)
            {
                case LocationType.UpdatePosition:
                    UpdateSelectedAttachedObjectPosition(x,y,z);
                    break;
                case LocationType.Direction:
                    UpdateSelectedAttachedObjectDirection(x,y,z);
                    break;
                case LocationType.NewLight:
                    AddNewLight(x, y, z);
                    break;
                case LocationType.NewEffect:
                    AddNewEffect(x, y, z);
                    break;
                case LocationType.MoveNode:
                    PerformMoveNode(x,y,z, locationUpdateType);
                    break;
                case LocationType.RotateNode:
                    PerformRotateNode(x, y, z, locationUpdateType);
                    break;
                default:
                    // Any location type without a case here throws instead of being ignored.
                    throw new NotSupportedException($"Location type {locationType} is not supported.");
            }
        }

        private void PerformMoveNode(double x, double y, double z, LocationUpdateType locationUpdateType)
        {
            switch (locationUpdateType)
            {
                case LocationUpdateType.StartUpdate:
                    StartNodeMove();
                    break;
                case LocationUpdateType.EndUpdate:
                    EndNodeMove();
                    break;
                case LocationUpdateType.Update:
                    MoveNode(x,y,z);
                    break;
            }
        }

        private void PerformRotateNode(double x, double y, double z, LocationUpdateType locationUpdateType)
        {
            switch (locationUpdateType)
            {
                case LocationUpdateType.StartUpdate:
                    StartNodeRotate();
                    break;
                case LocationUpdateType.EndUpdate:
                    EndNodeRotate();
                    break;
                case LocationUpdateType.Update:
                    RotateNode(x,y,z);
                    break;
            }
        }
        
        private void EndNodeMove()
        {
            // Collapsing merges the gesture's temporary Transformation into the node, and only
            // this final event uses MinorChange rather than the NoUndo level.
            _objectModel.CollapseTransformations();
            RaiseObjectChanged("Finished node move", ObjectChangeLevel.MinorChange);
        }
        
        /// <summary>
        /// Moves put their temporary Transformation at index 0, which MoveNode relies on; items
        /// that are not SceneGraphNode are skipped.
        /// </summary>
        private void StartNodeMove()
        {
            foreach (object obj in this._selectedNodes)
                (obj as SceneGraphNode)?.TransformItems.Insert(0, new Transformation());
        }

        private void MoveNode(double x, double y, double z)
        {
            Vector3D offset = new Vector3D(x, y, z);

            // The reference node is the one chosen by the last move-type event; its parent frame
            // is where the incoming offset is measured.
            SceneGraphNode selectedNode = (SceneGraphNode)this._selectedNodes[_selectedNodeIndex];
            // Inverting the reference parent's total transformation, with animations ignored,
            // gives the map back from that frame.
            Transformation totalTransToParent = _objectModel.RootNode.GetTotalTransformation(selectedNode.Parent, _currentTime, ignoreAnimations: true).Inverse();
            // The typed foreach casts every selected item, so all of them must be SceneGraphNode
            // here or the loop throws.
            foreach (SceneGraphNode selectedNode1 in this._selectedNodes)
            {
                Transformation totalTransToNode1 = _objectModel.RootNode.GetTotalTransformation(selectedNode1.Parent, _currentTime, ignoreAnimations: true);
                // Combined with each node's own parent transformation, this maps the offset
                // between the two parent frames.
                Transformation transformation = totalTransToParent.Multiply(totalTransToNode1);
                // The translation is cleared so that only rotation and scale act on the offset,
                // because an offset is a direction, not a point.
                transformation.SetTranslation(0.0, 0.0, 0.0);
                Vector3D localOffset = transformation.Apply(offset);
                // Only the Transformation inserted at index 0 by StartNodeMove is overwritten, so
                // each update replaces the previous offset instead of adding to it.
                if (selectedNode1.TransformItems[0] is Transformation nodeTransformation)
                    nodeTransformation.SetTranslation(localOffset);
            }
            // Intermediate drag updates use the NoUndo level; the undoable change comes from
            // EndNodeMove.
            RaiseObjectChanged("Node moved", ObjectChangeLevel.MinorChangeNoUndo);
        }

        private void EndNodeRotate()
        {
            _objectModel.CollapseTransformations();
            RaiseObjectChanged("Finished node rotate", ObjectChangeLevel.MinorChange);
        }
        
        private void StartNodeRotate()
        {
            // Rotations append their Transformation at the end of the list, unlike moves, and
            // RotateNode relies on that.
            foreach (object obj in _selectedNodes)
            {
                (obj as SceneGraphNode)?.TransformItems.Add(new Transformation());
            }
        }

        private void RotateNode(double x, double y, double z)
        {
            foreach (object obj in this._selectedNodes)
            {
                // Each update sets the absolute XYZ-intrinsic rotation on the last item, so the
                // angles replace earlier updates instead of adding up.
                List<ITransformItem> transformItems = ((SceneGraphNode)obj).TransformItems;
                (transformItems[^1] as Transformation)?.SetRotation(x, y, z, AxisRotationOrder.XYZ_Intrinsic);
            }
            RaiseObjectChanged("Node rotated", ObjectChangeLevel.MinorChangeNoUndo);
        }
        
        private void UpdateSelectedAttachedObjectPosition(double x, double y, double z)
        {
            // The change event is raised only if at least one selected item is an AttachedObject.
            bool isLightOrEffectUpdated = false;
            foreach (var obj in _selectedNodes)
            {
                if (obj is AttachedObject ao)
                {
                    ao.Position = new Vector3D(x, y, z);
                    isLightOrEffectUpdated = true;
                }
            }

            if (isLightOrEffectUpdated) RaiseObjectChanged("Attached object position updated", ObjectChangeLevel.MinorChange);
        }

        private void UpdateSelectedAttachedObjectDirection(double x, double y, double z)
        {
            bool isLightOrEffectUpdated = false;
            foreach (var obj in _selectedNodes)
            {
                if (obj is AttachedObject ao)
                {
                    var pos = ao.Position;
                    var target = new Vector3D(x, y, z);
                    // With position (0,0,0) and target (0,0,5), an effect's Z axis is built from
                    // (0,0,1) and a light's X axis from (0,0,-1).
                    Transformation trans = new();
                    if (obj is AttachedLight)    // Light attracts minus X
                        trans.SetRotation((pos - target).Normalize(), Axis.X);
                    else                         // Sound and effects attract plus Z
                        trans.SetRotation((target - pos).Normalize(), Axis.Z);
                    // The rotation is stored as XYZ-intrinsic angles on the attached object.
                    ao.Rotation = trans.GetRotation(AxisRotationOrder.XYZ_Intrinsic);
                    isLightOrEffectUpdated = true;
                }
            }

            if (isLightOrEffectUpdated) RaiseObjectChanged("Attached object direction updated", ObjectChangeLevel.MinorChange);
        }

        private void AddNewLight(double x, double y, double z)
        {
            // The initializer runs after the constructor, so the light ends up with type Spot.
            AttachedLight nal = new AttachedLight(LightType.Point)
            {
                Position = new Vector3D(x, y, z),
                Type = LightType.Spot,
                Name = _objectModel.GetUniqueAttachPointName("attpt_light")
            };
            // New attached objects always go under the root node, with a name made unique by the
            // model.
            _objectModel.RootNode.AddChild(nal);
            RaiseObjectChanged("Added new light", ObjectChangeLevel.GeometryChanged);
            // Raising the selection event after the geometry change makes the new light the only
            // selected, highlighted node.
            RaiseSelectedNodesChanged(nal);
        }

        private void AddNewEffect(double x, double y, double z)
        {
            AttachedEffect nae = new AttachedEffect
            {
                Position = new Vector3D(x, y, z),
                Name = _objectModel.GetUniqueAttachPointName("attpt_effect")
            };
            _objectModel.RootNode.AddChild(nae);
            RaiseObjectChanged("Added new effect", ObjectChangeLevel.GeometryChanged);
            RaiseSelectedNodesChanged(nae);
        }

        private void RaiseObjectChanged(string message, ObjectChangeLevel level) => ObjectChanged?.Invoke(level, this._objectModel, this, message);

        /// <summary>
        /// Sends a one-element list with highlight set to true.
        /// </summary>
        private void RaiseSelectedNodesChanged(SceneGraphNode node) => SelectedNodesChanged?.Invoke([ node ], true, this);
    }
}
