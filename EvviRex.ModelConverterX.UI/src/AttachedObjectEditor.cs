/*
 * Lists the model's attached objects for the active representation in a multi-select list and
 * shows the selection in a property grid, where lights get a filtered set of properties. The add,
 * duplicate, remove, auto-platform and remove-all-platforms commands change the scene graph of the
 * shared ObjectModel, then rebuild the list and raise ObjectChanged so other components refresh.
 * The form registers with EventDistributor in its constructor and unregisters on FormClosing.
 * Between those two calls, object changes from other senders replace the model and rebuild the
 * list. Selection changes from other senders are mirrored into the list without being sent back
 * out, which is what the _suppressSelectedNodesChanged flag guards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.ModelConverterX.UI.Properties;
using EvviRex.Utils;
using EvviRex.Utils.Error;
using AttachedObject = EvviRex.Object.DataModel.AttachedObject;

namespace EvviRex.ModelConverterX.UI
{
    public partial class AttachedObjectEditor : FormMemory, IReceiveObjectChanged, ITransmitObjectChanged, ITransmitSelectedNodesChanged, IReceiveSelectedNodesChanged, IReceiveRepresentation
    {
        /// <summary>
        /// The model being edited; it is replaced whenever another component reports a change below
        /// MaterialChangedTextureReload, and when it is null UpdateList empties the list.
        /// </summary>
        private ObjectModel _objectModel;
        /// <summary>
        /// True only while OnSelectedNodesChanged rewrites the list selection, so the
        /// SelectedIndexChanged events that rewrite causes update the grid but are not broadcast
        /// back.
        /// </summary>
        private bool _suppressSelectedNodesChanged;
        /// <summary>
        /// Captured on every selection change, and null when the selected item is not an
        /// AttachedObject; the rename check restores it when a new name clashes.
        /// </summary>
        private string _selectedName; // the name before a grid edit: Mono's grid passes the new value as OldValue too

        public event SelectedNodesChanged SelectedNodesChanged;

        public event ObjectChanged ObjectChanged;

        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // Skipping its own changes avoids rebuilding the list twice; the level test depends on
            // the numeric order of ObjectChangeLevel.
            if (sender != this && level < ObjectChangeLevel.MaterialChangedTextureReload)
            {
                // The object model has changed
                _objectModel = (ObjectModel) obj;
                UpdateList();
            }
        }

        public void OnRepresentationChanged(int representation)
        {
            // The list filters on the model's ActiveRepresentation, so a rebuild is enough; the
            // passed number itself is not read.
            UpdateList();
        }

        public void OnSelectedNodesChanged(List<object> nodes, bool highlight, object sender)
        {
            if (sender == this)
                return;

            // Only the first AttachedObject in nodes is selected even though the list allows
            // several, and if there is none the list stays cleared.
            _suppressSelectedNodesChanged = true;
            lstObjects.ClearSelected();
            var selected = nodes.OfType<AttachedObject>().ToArray();
            if (selected.Length > 0)
            {
                lstObjects.SelectedItem = selected[0];
            }
            _suppressSelectedNodesChanged = false;
        }

        private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
        {
            ObjectChanged?.Invoke(level, obj, this, changeDescription);
        }

        private void RaiseSelectedNodesChanged(List<object> nodes, bool highlight)
        {
            // Returns without raising while the flag is set.
            if (_suppressSelectedNodesChanged)
                return;
            SelectedNodesChanged?.Invoke(nodes, highlight, this);
        }

        public AttachedObjectEditor(ObjectModel objectModel)
        {
            this.InitializeComponent();
            // The model must be assigned before UpdateList so the first fill has data.
            _objectModel = objectModel;

            this.UpdateList();
            EventDistributor.Instance.RegisterComponent(this);
        }

        private void lstObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            _selectedName = (lstObjects.SelectedItem as AttachedObject)?.Name;
            // The filtered light view is chosen from SelectedItem alone, which is the first
            // selected item, and is then applied to every selected item.
            AttachedLight selectedLight = this.lstObjects.SelectedItem as AttachedLight;
            if(selectedLight != null)
            {
                this.SetAttachedLight(selectedLight);
            }
            else
            {
                if (lstObjects.SelectedItems.Count > 0)
                {
                    this.SetAttachedObject();
                }
                else
                {
                    // An empty selection clears the grid and broadcasts an empty node list with
                    // highlight false.
                    grdProperty.SelectedObject = null;
                    RaiseSelectedNodesChanged(new List<object>(), false);
                }
            }
            
        }

        private void SetAttachedObject()
        {
            // SelectedItems is copied into an array because the grid's SelectedObjects takes
            // object[].
            var selectedObjects = new object[lstObjects.SelectedItems.Count];
            int i = 0;
            foreach (var selItem in lstObjects.SelectedItems)
            {
                selectedObjects[i] = selItem;
                i++;
            }
            grdProperty.SelectedObjects = selectedObjects;
            RaiseSelectedNodesChanged(selectedObjects.ToList(), true);
        }

        private void SetAttachedLight(AttachedLight attachedLight)
        {
            // The descriptor starts with all AttachedLight properties; a property that carries
            // SupportedAttribute<LightType> is removed when it does not support the first light's
            // type, and properties without the attribute always stay.
            DynamicTypeDescriptor tm = new DynamicTypeDescriptor(typeof(AttachedLight));
            LightType type = attachedLight.Type;

            var properties = typeof(AttachedLight).GetProperties();



            foreach (var propertyInfo in properties)
            {
                var lstAtt = propertyInfo.GetCustomAttributes(typeof(SupportedAttribute<LightType>), true);
                if(lstAtt.Length > 0)
                {
                    var sa = lstAtt[0] as SupportedAttribute<LightType>;
                    if(!sa.Supports(type))
                    {
                        tm.RemoveProperty(propertyInfo.Name);
                    }
                }

            }

            object[] tml = new object[lstObjects.SelectedItems.Count]; // Mono's property grid stores other objects into it
            object[] selectedObjects = new object[lstObjects.SelectedItems.Count];
            int i = 0;
            foreach (var selObj in lstObjects.SelectedItems)
            {
                // The grid gets the descriptor wrappers, while the broadcast below carries the
                // underlying list items.
                tml[i] = tm.FromComponent(selObj);
                selectedObjects[i] = selObj;
                i++;
            }
            grdProperty.SelectedObjects = tml;
            RaiseSelectedNodesChanged(selectedObjects.ToList(), true);
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            //  remove all selected items
            if (lstObjects.SelectedItems.Count > 0)
            {
                // Each selected node is detached from its own parent; -2 then tells UpdateList to
                // ignore the old index and select the first remaining item.
                foreach (var se in lstObjects.SelectedItems)
                {
                    SceneGraphNode sgn = (SceneGraphNode) se;
                    sgn.Parent.RemoveChild(sgn);
                }

                this.UpdateList(-2);
                RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Remove attached object");
            }
        }

        /// <summary>
        /// newIndex -1 keeps the previous index when exactly one item was selected and it is still
        /// in range, a value of 0 or more selects that index, and -2 always falls back to index 0.
        /// For example, a single selection at 3 in a list that shrinks to 2 items ends at 0, and an
        /// empty list clears the grid.
        /// </summary>
        private void UpdateList(int newIndex = -1)
        {
            int newSelIndex = -1;
            if (lstObjects.SelectedIndices.Count == 1)
            {
                newSelIndex = lstObjects.SelectedIndices[0];
            }
            lstObjects.ClearSelected();
            if (_objectModel != null)
            {
                // A fresh list is built on each call from the unfiltered AttachedObjectList,
                // keeping only items whose Representation equals ActiveRepresentation.
                lstObjects.DataSource =
                    _objectModel.AttachedObjectList.Where(ao => ao.Representation == _objectModel.ActiveRepresentation)
                        .ToList();
                lstObjects.DisplayMember = "Name";
            }
            else
            {
                lstObjects.DataSource = null;
            }
            
            //  set the new selected index
            if (newIndex >= 0)
            {
                newSelIndex = newIndex;
            }

            if (newIndex != -2 && newSelIndex != -1 && lstObjects.Items.Count > newSelIndex)
            {
                this.lstObjects.SetSelected(0, false); //  otherwise the object grid is updated twice
                this.lstObjects.SelectedIndex = newSelIndex;
            }
            else
            {
                if(lstObjects.Items.Count > 0)
                    this.lstObjects.SelectedIndex = 0;
                else
                {
                    grdProperty.SelectedObject = null;
                }
            }

            
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            cmdAdd.ShowDropDown();
        }

        /// <summary>
        /// With no parent, a new empty node is inserted above the current root and becomes the
        /// root, so the object sits beside the old root. When multiple is true, optimizing, raising
        /// and refreshing are left to the caller, which does them once for a batch.
        /// </summary>
        private void AddAttachedObject(AttachedObject ao, SceneGraphNode parent = null, bool multiple = false)
        {
            SceneGraphNode parentAttPtNode;
            if (parent == null)
            {
                //  the parent is the root node
                parentAttPtNode = new SceneGraphNode();
                parentAttPtNode.AddChild(_objectModel.RootNode);
                _objectModel.RootNode = parentAttPtNode;
            }
            else
            {
                parentAttPtNode = parent;
            }

            parentAttPtNode.AddChild(ao);
            if (!multiple)
            {
                // The index is looked up after AddChild so that the new object can be selected
                // once the list is rebuilt.
                int index = _objectModel.AttachedObjectList.IndexOf(ao);
                OptimizeAndRaiseAfterAdd(index);
            }
        }

        private void OptimizeAndRaiseAfterAdd(int index)
        {
            // The graph is optimized before the event so listeners see the final graph, and the
            // list is then rebuilt with the given index selected.
            _objectModel.OptimizeSceneGraph();
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Add attached object");
            UpdateList(index);
        }

        private void menuItemAddEffect_Click(object sender, EventArgs e)
        {
            // Each add command names its new object with GetUniqueAttachPointName and a type
            // prefix, then attaches it under a new root.
            AttachedEffect ae = new AttachedEffect()
            {
                Name = _objectModel.GetUniqueAttachPointName("attpt_effect")
            };
            
            AddAttachedObject(ae);
        }

        private void menuItemAddLight_Click(object sender, EventArgs e)
        {
            // New lights start as point lights.
            AttachedLight al = new AttachedLight(LightType.Point)
            {
                Name = _objectModel.GetUniqueAttachPointName("attpt_light")
            };
            AddAttachedObject(al);
        }

        private void menuItemAddLibraryObject_Click(object sender, EventArgs e)
        {
            AttachedLibraryObject alo = new AttachedLibraryObject()
            {
                Name = _objectModel.GetUniqueAttachPointName("attpt_lib")
            };
            AddAttachedObject(alo);
        }

        private void menuItemAddModel_Click(object sender, EventArgs e)
        {
            AttachedModel al = new AttachedModel()
            {
                Name = _objectModel.GetUniqueAttachPointName("attpt_model")
            };
            AddAttachedObject(al);
        }

        private void menuItemAddPlatform_Click(object sender, EventArgs e)
        {
            AttachedPlatform ap = new AttachedPlatform(false)
            {
                Name = _objectModel.GetUniqueAttachPointName("attpt_plat")
            };
            AddAttachedObject(ap);
        }

        private void menuItemAddEmpty_Click(object sender, EventArgs e)
        {
            AttachedObject ao = new AttachedObject()
            {
                Name = _objectModel.GetUniqueAttachPointName("attpt_empty")
            };
            AddAttachedObject(ao);
        }

        private void grdProperty_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Only edits to Name are checked for uniqueness, and the comparison is against
            // _selectedName rather than OldValue; on a clash the selected object's name is
            // restored and an error box is shown.
            if (e.ChangedItem?.Label == nameof(AttachedLight.Name))
            {
                if ((string) e.ChangedItem.Value != _selectedName)
                {
                    // Special case: check for unique name of attachpoint
                    foreach (var ao in _objectModel.AttachedObjectList)
                    {
                        if (ao != (lstObjects.SelectedItem as AttachedObject)) // the grid holds a light only wrapped
                        {
                            if (ao.Name == ((string) e.ChangedItem.Value))
                            {
                                // The new name is not a unique name
                                // Set back to old value
                                var lightObject = (AttachedObject) lstObjects.SelectedItem;
                                lightObject.Name = _selectedName;
                                MessageBox.Show(@"The attachpoint needs to have an unique name", Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }
                    }
                }
                
            }

            // Every edit, including a reverted rename, rebuilds the list (keeping a single
            // selected index) and raises GeometryChanged.
            UpdateList();
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Change attached object property"); 
        }

        private void cmdDuplicate_Click(object sender, EventArgs e)
        {
            //  duplicate all selected items
            if (lstObjects.SelectedItems.Count > 0)
            {
                foreach (var se in lstObjects.SelectedItems)
                {
                    AttachedObject ao = (AttachedObject) se;
                    AttachedObject aoClone = (AttachedObject) ao.Clone();
                    //  Extract name prefix
                    string name0 = ao.Name;
                    // The last two characters are dropped to form the prefix, so "lamp12" becomes
                    // "lamp" before it is made unique; names shorter than two characters are kept
                    // whole.
                    string name1 = name0.Length >= 2 ? name0.Substring(0, name0.Length - 2) : name0;
                    aoClone.Name = _objectModel.GetUniqueAttachPointName(name1);
                    // The clone goes under the original's parent; a null parent would take the
                    // new-root path.
                    AddAttachedObject(aoClone, ao.Parent, true);
                }

                // One optimize and raise covers the whole batch, and -1 keeps the earlier single
                // selection index.
                OptimizeAndRaiseAfterAdd(-1);
            }
        }

        private void cmdAutoPlatform_Click(object sender, EventArgs e)
        {
            var matList = GetMaterialList();
            AttachedObjectAutoPlatform aoap = new AttachedObjectAutoPlatform(matList);
            // On OK, PlatformGenerator adds platforms from the dialog's settings before the list
            // is refreshed and the change is raised.
            if (aoap.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PlatformGenerator pg = new PlatformGenerator(_objectModel);
                pg.CreatePlatforms(aoap.NormalUpwards, aoap.FilterMaterial, aoap.MaterialName);
                UpdateList();
                RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Add auto platform");
            }
        }

        private List<string> GetMaterialList()
        {
            var matList = new List<string>();
            // Where is evaluated lazily while matList grows, so each DisplayName is added only
            // once in first-seen order: materials A, B, A give [A, B].
            foreach (Material mat in _objectModel.MaterialList.Where(m => !matList.Contains(m.DisplayName)))
            {
                matList.Add(mat.DisplayName);
            }
            return matList;
        }

        private void AttachedObjectEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        private void CmdRemoveAllPlatformClick(object sender, EventArgs e)
        {
            // Platforms are collected from every representation, not only the listed ones, and are
            // copied to a list before any of them is detached.
            var aList = _objectModel.AttachedObjectList.OfType<AttachedPlatform>().ToList();
            foreach (var ap in aList)
            {
                ap.Parent.RemoveChild(ap);
            }
            UpdateList(-2);
            RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Remove all platforms");
        }
    }
}
