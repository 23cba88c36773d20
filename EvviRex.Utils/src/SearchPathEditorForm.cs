/*
 * Edits a semicolon-separated list of paths held in SearchPath, which the caller must set before
 * the form loads. On Load the string is split into _searchPathList and empty pieces are skipped.
 * Each add, rename, remove or reorder changes that list, and all but the rename then rebuild the
 * ListView through UpdateList, so list and view indices stay aligned. OK joins the list back into
 * SearchPath and closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace EvviRex.Utils;
public partial class SearchPathEditorForm : Form
{
    /// <summary>
    /// Working copy of the paths; null until Load creates it, so every handler relies on Load
    /// having run.
    /// </summary>
    private List<string>? _searchPathList;
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string? SearchPath { get; set; }
    public SearchPathEditorForm()
    {
        InitializeComponent();
        // Runs before Load, while the view is empty, so every selection-dependent button starts
        // disabled.
        UpdateEnabled();
    }
    private void cmdAdd_Click(object? sender, EventArgs e)
    {
        FolderBrowserDialog fDiag = new FolderBrowserDialog();
        if (fDiag.ShowDialog() == DialogResult.OK)
        {
            _searchPathList!.Add(fDiag.SelectedPath);
            UpdateList();
        }
    }
    private void cmdCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }
    private void cmdOK_Click(object? sender, EventArgs e)
    {
        // Each path gets a trailing ';', e.g. [a, b] becomes "a;b;"; Load drops the empty piece
        // after the last ';', so the string round-trips.
        SearchPath = "";
        foreach (string path in _searchPathList!)
        {
            SearchPath += path + ";";
        }
        DialogResult = DialogResult.OK;
        Close();
    }
    private void cmdRemove_Click(object? sender, EventArgs e)
    {
        _searchPathList!.RemoveAt(lstSearchPath.SelectedIndices[0]);
        UpdateList();
        // The rebuilt view has no selected item, so the button is disabled to match it.
        tlstiRemovePath.Enabled = false;
    }
    private void lstSearchPath_AfterLabelEdit(object? sender, LabelEditEventArgs e)
    {
        if (e.Label != null)
        {
            // Label is null when the edit is cancelled; otherwise the new text replaces the entry
            // at the same index.
            _searchPathList![lstSearchPath.SelectedIndices[0]] = e.Label;
        }
    }
    private void lstSearchPath_DoubleClick(object? sender, EventArgs e)
    {
        if (lstSearchPath.SelectedItems.Count > 0)
        {
            lstSearchPath.SelectedItems[0].BeginEdit();
        }
    }
    private void UpdateEnabled()
    {
        if (lstSearchPath.SelectedItems.Count > 0)
        {
            tlstiRemovePath.Enabled = true;
            tlstiEditPath.Enabled = true;
            // Up is enabled only below the first row and down only above the last; with 3 items,
            // index 0 enables only down and index 2 only up.
            tlstiMoveUp.Enabled = lstSearchPath.SelectedIndices[0] > 0;
            tlstiMoveDown.Enabled = lstSearchPath.SelectedIndices[0] < lstSearchPath.Items.Count - 1;
        } else
        {
            tlstiRemovePath.Enabled = false;
            tlstiEditPath.Enabled = false;
            tlstiMoveUp.Enabled = false;
            tlstiMoveDown.Enabled = false;
        }
    }
    private void lstSearchPath_SelectedIndexChanged(object? sender, EventArgs e)
    {
        UpdateEnabled();
    }
    private void SearchPathEditorForm_Load(object? sender, EventArgs e)
    {
        _searchPathList = new List<string>();
        foreach (string s in (SearchPath ?? "").Split(';'))
        {
            if (s.Length > 0)
            {
                _searchPathList.Add(s);
            }
        }
        UpdateList();
    }
    private void UpdateList()
    {
        // Clear also removes columns, so the single Path column is re-added at the current width.
        lstSearchPath.Clear();
        lstSearchPath.Columns.Add("Path", lstSearchPath.Width);
        foreach (string s in _searchPathList!)
        {
            lstSearchPath.Items.Add(s);
        }
    }
    private void cmdUp_Click(object? sender, EventArgs e)
    {
        string s = _searchPathList![lstSearchPath.SelectedIndices[0]];
        int idx = lstSearchPath.SelectedIndices[0];
        // Removing and reinserting one slot earlier swaps the entry with its predecessor, e.g.
        // index 2 in [a, b, c] gives [a, c, b]; the moved item is then reselected.
        _searchPathList.RemoveAt(idx);
        _searchPathList.Insert(idx - 1, s);
        UpdateList();
        lstSearchPath.Items[idx - 1].Selected = true;
    }
    private void cmdDown_Click(object? sender, EventArgs e)
    {
        string s = _searchPathList![lstSearchPath.SelectedIndices[0]];
        int idx = lstSearchPath.SelectedIndices[0];
        _searchPathList.RemoveAt(idx);
        // Same swap as moving up, but with the following entry; index 0 in [a, b, c] gives [b, a,
        // c].
        _searchPathList.Insert(idx + 1, s);
        UpdateList();
        lstSearchPath.Items[idx + 1].Selected = true;
    }
    private void cmdNew_Click(object? sender, EventArgs e)
    {
        // Adds a placeholder entry that the user can then rename by editing its label.
        _searchPathList!.Add($"texture");
        UpdateList();
    }
    private void TlstiEditPathClick(object? sender, EventArgs e)
    {
        lstSearchPath.SelectedItems[0].BeginEdit();
    }
}
