/*
 * Lists the animations of scene-graph nodes that belong to the model's active representation, and
 * lets the user switch each one on or off in the shared renderer state, scrub or play the frame,
 * and edit the switched-on animations (rename, reverse, or bake through AnimationFixer). Changes
 * go out as ObjectChanged, AnimationStateChanged, RendererStateChanged and SelectedNodesChanged
 * events, and the matching On* methods take them in once the form registers with EventDistributor
 * on Shown. It unregisters while closing. UpdateForm rebuilds the list and the frame ranges
 * whenever the model or the representation changes.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using System;
using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Linq;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI;

public partial class AnimationEditorForm
	: FormMemory, 
		IReceiveObjectChanged,  ITransmitObjectChanged,
		IReceiveAnimationState, ITransmitAnimationState,
		ITransmitRendererStateChanged,
		IReceiveRepresentation,
		ITransmitSelectedNodesChanged
{

	/// <summary>
	/// Replaced by OnObjectChanged and by the fix command. When it is null, UpdateForm leaves the
	/// list empty.
	/// </summary>
	private ObjectModel _objectModel;
	/// <summary>
	/// Holds the on/off flag for each animation. The list checkboxes mirror it, and the rename and
	/// reverse commands read it.
	/// </summary>
	private readonly IRendererState _rendererState;

	private bool _animationRunning;

	/// <summary>
	/// While true, LstAnimsItemChecked still stores each checkbox in the renderer state but raises
	/// no events. A bulk command can then send a single ObjectChanged and a single highlight event
	/// after its loop.
	/// </summary>
	private bool _batchSelect;

	public event ObjectChanged ObjectChanged;
	public event AnimationState AnimationStateChanged;
	public event RendererStateChanged RendererStateChanged;
	public event SelectedNodesChanged SelectedNodesChanged;

	/// <summary>
	/// UpdateForm needs both fields and the designer controls. SetAnimationFrame runs last so the
	/// frame is checked against the slider range that UpdateForm has just set.
	/// </summary>
	public AnimationEditorForm(ObjectModel objectModel, double animationTime, IRendererState rendererState)
		: base(420, 0)
	{
		_rendererState = rendererState;
		_objectModel = objectModel;
		InitializeComponent();
		FillAnimationCombo();
		UpdateForm();
		SetAnimationFrame(false, animationTime);
	}

	/// <summary>
	/// The first name is selected by default so cmdAssign has a target.
	/// </summary>
	private void FillAnimationCombo()
	{
		cmbAnimations.Items.Clear();
		foreach (string animation in ModelDef.Instance.GetAnimationNames())
			cmbAnimations.Items.Add(animation);
		if (cmbAnimations.Items.Count > 0)
			cmbAnimations.SelectedIndex = 0;
	}

	private void UpdateForm()
	{
		_animationRunning = false;
	    txtAnimFrame.Value = 0;
	    lstAnims.Items.Clear();
	    lstAnims.Clear();
	    // Clear also removes the columns, so the single column is added again here, scaled for
	    // DPI.
	    lstAnims.Columns.Add("Animation", lstAnims.Width - DpiScaling.GetScaledSize(this, 25));
	    if (_objectModel != null) {
            // Detached so that adding pre-checked items does not write back into the renderer
            // state or raise events while the list is being rebuilt.
            lstAnims.ItemChecked -= LstAnimsItemChecked;

	        // Maximum is set before Value because NumericUpDown rejects a Value above its Maximum.
	        // Each ValueChanged handler moves the slider range. For example, a length of 250 gives
	        // a slider range of 0..250.
	        decimal maxFrame = Convert.ToDecimal(_objectModel.GetAnimationLength());
	        txtMinFrame.Value = 0;
	        txtMinFrame.Maximum = maxFrame;
	        txtMaxFrame.Maximum = maxFrame;
	        txtMaxFrame.Value = maxFrame;
	        txtAnimFrame.Maximum = maxFrame;

	        foreach (SceneGraphNode node in _objectModel.NodeList) {
	            // A node that is not SceneGraphNodeContent can qualify only through children that
	            // have the active representation.
	            if (node.HasAnimation()
	                && ((node as SceneGraphNodeContent)?.Representation == _objectModel.ActiveRepresentation
	                    || node.HasChildrenWithRepresentation(_objectModel.ActiveRepresentation)
	                   )
                   )
	            {
	                foreach (var anim in node.GetAnimations()) {
	                    var item = new ListViewItem(anim.Name) {
		                        Tag = anim,
		                        Checked = _rendererState.GetAnimationState(anim)
		                    };
	                    // Pink marks names that ModelDef does not know, which the Assign command
	                    // can rename.
	                    if (!ModelDef.Instance.ContainsAnimation(anim.Name)) {
	                        item.BackColor = Color.LightPink;
	                    }
	                    lstAnims.Items.Add(item);
	                }
	            }
	        }
            lstAnims.ItemChecked += LstAnimsItemChecked;

        }

    }

    /// <summary>
    /// Same pattern as cmdSelectAll_Click: per-item events are muted during the loop, then one
    /// change and one highlight are announced.
    /// </summary>
    private void ResetAllAnimationsActive() {
		_batchSelect = true;
		for (int i = 0; i < lstAnims.Items.Count;i++) {
			lstAnims.Items[i].Checked = true;
		}
		_batchSelect = false;
		RaiseObjectChanged(ObjectChangeLevel.ActiveAnimationChange, _objectModel, "Active animations changed");
		RaiseHighlightSelectedAnimations();
	}

	/// <summary>
	/// Closing turns every listed animation back on, so the preview does not keep a partial
	/// selection once the editor is gone; with no object there is nothing to turn on.
	/// </summary>
	private void AnimationEditorForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		if (_objectModel != null)
			ResetAllAnimationsActive();
		EventDistributor.Instance.UnRegisterComponent(this);
	}

	private void sldAnimFrame_ValueChanged(object sender, EventArgs e)
	{
		// This only moves the frame box. Nothing is announced here unless the value lies outside
		// the slider range.
		SetAnimationFrame(_animationRunning, sldAnimFrame.Value);
	}

	private void txtMinFrame_ValueChanged(object sender, EventArgs e)
	{
		// After the range changes, the Scroll handler announces the slider value, which the
		// TrackBar keeps inside the new range.
		sldAnimFrame.Minimum = Convert.ToInt32(txtMinFrame.Value);
		sldAnimFrame_Scroll(sender, e);
	}

	private void txtMaxFrame_ValueChanged(object sender, EventArgs e)
	{
		sldAnimFrame.Maximum = Convert.ToInt32(txtMaxFrame.Value);
		sldAnimFrame_Scroll(sender, e);
	}

	private void cmdStart_Click(object sender, EventArgs e)
	{
		_animationRunning = !_animationRunning;
		SetAnimationFrame(_animationRunning, sldAnimFrame.Value);
		RaiseAnimationStateChanged(_animationRunning, sldAnimFrame.Value);
	}

	private void sldAnimFrame_Scroll(object sender, EventArgs e)
	{
		RaiseAnimationStateChanged(_animationRunning, sldAnimFrame.Value);
	}

	private void cmdSelectAll_Click(object sender, EventArgs e)
	{
		_batchSelect = true;
		for (int i = 0; i < lstAnims.Items.Count;i++)
			lstAnims.Items[i].Checked = true;
		_batchSelect = false;
		RaiseObjectChanged(ObjectChangeLevel.ActiveAnimationChange, _objectModel, "Active animations changed");
		RaiseHighlightSelectedAnimations();
	}

	private void cmdSelectNone_Click(object sender, EventArgs e)
	{
		_batchSelect = true;
		for (int i = 0; i < lstAnims.Items.Count;i++)
			lstAnims.Items[i].Checked = false;
		_batchSelect = false;
		RaiseObjectChanged(ObjectChangeLevel.ActiveAnimationChange, _objectModel, "Active animations changed");
		RaiseHighlightSelectedAnimations();
	}

	private void cmdSelectInvert_Click(object sender, EventArgs e)
	{
		_batchSelect = true;
		for (int i = 0; i < lstAnims.Items.Count; i++)
			lstAnims.Items[i].Checked = !lstAnims.Items[i].Checked;
		_batchSelect = false;
		RaiseObjectChanged(ObjectChangeLevel.ActiveAnimationChange, _objectModel, "Active animations changed");
		RaiseHighlightSelectedAnimations();
	}

	private void cmdFixSelectedAnimations_Click(object sender, EventArgs e)
	{
		// The frame comes from txtAnimFrame. The fixer works on a clone, which then replaces the
		// model. The change is announced as GeometryChanged so receivers take the new object.
		double animationFrame = Convert.ToDouble(txtAnimFrame.Value);
		ObjectModel model = _objectModel.Clone();
		AnimationFixer fixer = new AnimationFixer(_rendererState) { AnimationFrame = animationFrame };
		fixer.Perform(model, null);
		_objectModel = model;
		UpdateForm();
		RaiseObjectChanged(ObjectChangeLevel.GeometryChanged, _objectModel, "Fixed selected animations");
	}

	private void cmdSelectNameContaining_Click(object sender, EventArgs e)
	{
		_batchSelect = true;
		for (int i = 0; i < lstAnims.Items.Count; i++)
		{
			string itemName = lstAnims.Items[i].Text;
			// The match ignores case. An empty search text matches every name, and items that do
			// not match are unchecked.
			lstAnims.Items[i].Checked = itemName.Contains(txtSearchText.Text,StringComparison.OrdinalIgnoreCase);
		}
		_batchSelect = false;
		RaiseObjectChanged(ObjectChangeLevel.ActiveAnimationChange, _objectModel, "Active animations changed");
		RaiseHighlightSelectedAnimations();
	}

	private void cmdAssign_Click(object sender, EventArgs e)
	{
		for (int i = 0; i < lstAnims.Items.Count; i++)
		{
			// Renames the animation objects in place. These are the model's own animations, stored
			// in each item's Tag.
			Animation animation = lstAnims.Items[i].Tag as Animation;
			// Only animations currently switched on in the renderer state are renamed; nothing is
			// renamed without a selection in cmbAnimations, which FillAnimationCombo sets only when
			// ModelDef has names.
			if (cmbAnimations.SelectedItem != null && _rendererState.GetAnimationState(animation))
			{
				animation.Name = cmbAnimations.SelectedItem.ToString();
			}
		}
	    RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, _objectModel, "Changed animation type");
	}

	private void LstAnimsItemChecked(object sender, ItemCheckedEventArgs e)
	{
		// The renderer state is always updated. Events are left to the batch command when one is
		// running.
		Animation animation = e.Item.Tag as Animation;
		_rendererState.SetAnimationState(animation, e.Item.Checked);
		if (!_batchSelect) {
			RaiseRendererStateChanged();
			RaiseHighlightSelectedAnimations();
		}
	}

	private void AnimationEditorForm_Shown(object sender, EventArgs e)
	{
		EventDistributor.Instance.RegisterComponent(this);
	}

	private void chkHighlightSelected_CheckedChanged(object sender, EventArgs e)
	{
		RaiseHighlightSelectedAnimations();
	}

	private void RaiseHighlightSelectedAnimations()
	{
		// Collects every node that has a switched-on animation, whatever its representation. The
		// checkbox flag lets receivers either show or clear the highlight.
		List<object> animationNodes = new();
		animationNodes.AddRange(_objectModel.NodeList.Where(node => node.GetAnimations()
			.Any(animation => _rendererState.GetAnimationState(animation))));

		SelectedNodesChanged?.Invoke(animationNodes, chkHighlightSelected.Checked, this);
	}

	private void RaiseAnimationStateChanged(bool running, double time)
	{
		AnimationStateChanged?.Invoke(running, time);
	}

	private void RaiseRendererStateChanged()
	{
		RendererStateChanged?.Invoke();
	}

	private void SetAnimationFrame(bool running, double time)
	{
		// A time outside the slider range resets to the minimum and is announced again so other
		// views follow. For example, with a range of 0..100, a time of 130 becomes 0.
		if (time > sldAnimFrame.Maximum || time < sldAnimFrame.Minimum) {
			time = sldAnimFrame.Minimum;
			RaiseAnimationStateChanged(running, time);
		}
		_animationRunning = running;
	    txtAnimFrame.Value = Convert.ToDecimal(time);
		// Convert.ToInt32 rounds half to even, so 12.5 puts the slider at 12.
		sldAnimFrame.Value = Convert.ToInt32(time);
		cmdPlayStop.Text = running ? "Stop" : "Play";
	}

	private void cmdReverseAnimations_Click(object sender, EventArgs e)
	{
		for (int i = 0; i < lstAnims.Items.Count; i++)
		{
			Animation animation = lstAnims.Items[i].Tag as Animation;
			// Only animations switched on in the renderer state are reversed.
			if (_rendererState.GetAnimationState(animation))
			{
				animation.Reverse();
			}
		}
		RaiseObjectChanged(ObjectChangeLevel.AnimationChanged, _objectModel, "Reversed animations");
	}

    public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender,
                                string changeDescription)
    {
        // Relies on the enum order: only levels below MinorChange replace the model and rebuild
        // the list.
        if (level < ObjectChangeLevel.MinorChange) {
            _objectModel = (ObjectModel)obj;
            UpdateForm();
        }
    }

    private void RaiseObjectChanged(ObjectChangeLevel level, ObjectModel obj, string changeDescription)
    {
	    ObjectChanged?.Invoke(level, obj, this, changeDescription);
    }

    public void OnAnimationStateChanged(bool running, double time)
    {
    	SetAnimationFrame(running, time);
    }

    /// <summary>
    /// The number passed in is not used. The rebuild reads the model's ActiveRepresentation
    /// instead.
    /// </summary>
    public void OnRepresentationChanged(int representation)
    {
    	UpdateForm();
    }
}
