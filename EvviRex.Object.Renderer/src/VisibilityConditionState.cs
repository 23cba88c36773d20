/*
 * Shows the object model's visibility condition names as a checkable list, sorted and optionally
 * narrowed by a substring filter. Each check change is written into the shared renderer state and
 * announced through RendererStateChanged. Select all and select none suppress the per-item
 * announcements and raise a single one at the end. The form is registered with the event
 * distributor from construction until it closes, and it rebuilds the list whenever an object
 * change arrives or the filter text changes.
 */
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Renderer;

/// <summary>
/// Allows the user to turn visibility conditions on or off.
/// </summary>
public partial class VisibilityConditionState : FormMemory, IReceiveObjectChanged, ITransmitRendererStateChanged
{
    private readonly IRendererState _rendererState;
    private ObjectModel? _objectModel;
    /// <summary>
    /// While true, check changes still update the renderer state but do not raise
    /// RendererStateChanged.
    /// </summary>
    private bool pauseRendererStateEvents;

    public VisibilityConditionState(ObjectModel obj, IRendererState rendererState)
        : base ()
    {
        InitializeComponent();
        _rendererState = rendererState;
        _objectModel = obj;
        UpdateList();
        // Registration happens after the first list build, so incoming object changes always find
        // the list controls created.
        EventDistributor.Instance.RegisterComponent(this);
    }

    private void VisibilityConditionState_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Unregister form
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    public event RendererStateChanged? RendererStateChanged;

    private void RaiseRendererStateChanged()
    {
        if (RendererStateChanged != null && !pauseRendererStateEvents)
        {
            RendererStateChanged();
        }
    }

    /// <summary>
    /// Called when something has changed in the data model.
    /// </summary>
    /// <param name="level">The level of change.</param>
    /// <param name="obj">The object that changed.</param>
    /// <param name="sender">The object that published the change event.</param>
    /// <param name="changeDescription">Description of the change.</param>
    public void OnObjectChanged(ObjectChangeLevel level, object? obj, object? sender, string changeDescription)
    {
        // An argument that is not an ObjectModel becomes null, and the list is then left empty.
        _objectModel = obj as ObjectModel;
        UpdateList();
    }

    private void UpdateList()
    {
        // The list is rebuilt from scratch each time, so check marks always reflect what
        // _rendererState currently reports.
        lstVisibilityCondition.Items.Clear();
        if (_objectModel != null)
        {
            string filter = txtFilter.Text;
            bool hasFilter = !string.IsNullOrEmpty(filter);
            List<string> visConds = _objectModel.GetVisibilityConditionNames();
            visConds.Sort();
            foreach (string visCond in visConds)
            {
                // string.Contains here is ordinal and case-sensitive, so the filter "Lamp" does
                // not match "lamp_on".
                if (!hasFilter || visCond.Contains(filter))
                {
                    ListViewItem item = new(visCond)
                    {
                        Checked = _rendererState.GetVisibilityConditionState(visCond)
                    };
                    lstVisibilityCondition.Items.Add(item);
                }
            }
        }
    }

    private void lstVisibilityCondition_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        string visCond = e.Item.Text;
        _rendererState.SetVisibilityConditionState(visCond, e.Item.Checked);
        RaiseRendererStateChanged();
    }

    private void SetAllItems(bool state)
    {
        // Each assignment to Checked raises ItemChecked. The flag makes those calls store the
        // state without announcing it, so listeners get one notification instead of one per item.
        pauseRendererStateEvents = true;
        foreach (ListViewItem item in lstVisibilityCondition.Items)
        {
            item.Checked = state;
        }
        pauseRendererStateEvents = false;
        RaiseRendererStateChanged();
    }

    private void cmdSelectAll_Click(object sender, EventArgs e)
    {
        SetAllItems(true);
    }

    private void cmdSelectNone_Click(object sender, EventArgs e)
    {
        SetAllItems(false);
    }

    private void txtFilter_TextChanged(object sender, EventArgs e)
    {
        UpdateList();
    }

    private void cmdClearFilter_Click(object sender, EventArgs e)
    {
        // Setting Text raises TextChanged, which rebuilds the list without a filter through
        // UpdateList.
        txtFilter.Text = string.Empty;
    }
}
