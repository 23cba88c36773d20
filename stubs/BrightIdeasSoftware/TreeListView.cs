// Stand-in for ObjectListView's TreeListView: the rows are the expanded model tree, drawn in a details ListView with
// the tree column indented; a click on a row's glyph (or Left/Right) collapses or expands it.
using System.Collections;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class TreeListView : ListView, System.ComponentModel.ISupportInitialize
    {
        /// <summary>The designer brackets its settings with these; nothing waits for them here.</summary>
        public void BeginInit() { }
        public void EndInit() { }

        public delegate bool CanExpandGetterDelegate(object model);
        public delegate IEnumerable ChildrenGetterDelegate(object model);

        public class TreeRenderer
        {
            public bool IsShowGlyphs { get; set; } = true;
            public bool UseTriangles { get; set; }
        }

        private readonly List<object> _roots = new List<object>();
        private readonly HashSet<object> _expanded = new HashSet<object>();

        public TreeListView()
        {
            View = View.Details;
            FullRowSelect = true;
        }

        public CanExpandGetterDelegate CanExpandGetter { get; set; }
        public ChildrenGetterDelegate ChildrenGetter { get; set; }
        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public TreeRenderer TreeColumnRenderer { get; } = new TreeRenderer();
        /// <summary>
        /// Stored but never read in this stub, while in ObjectListView they steer group sorting and
        /// the bounds of the cell editor.
        /// </summary>
        public bool SortGroupItemsByPrimaryColumn { get; set; }
        public bool CellEditUseWholeCell { get; set; }
        /// <summary>Kept for the designer: rows are always real items here.</summary>
        public new bool VirtualMode { get; set; }

        public object FocusedObject => (FocusedItem as OLVListItem)?.RowObject;

        public int SelectedIndex => SelectedIndices.Count > 0 ? SelectedIndices[0] : -1;

        /// <summary>The selected model when exactly one row is selected, else null.</summary>
        public object SelectedObject
        {
            get => SelectedItems.Count == 1 ? ((OLVListItem)SelectedItems[0]).RowObject : null;
            set => SelectedObjects = value == null ? new object[0] : new[] { value };
        }

        public IList SelectedObjects
        {
            get => SelectedItems.Cast<OLVListItem>().Select(i => i.RowObject).ToList();
            set
            {
                foreach (OLVListItem item in Items)
                {
                    bool select = value != null && value.Contains(item.RowObject);
                    if (item.Selected != select)
                        item.Selected = select;
                }
            }
        }

        public void SetObjects(IEnumerable objects)
        {
            _roots.Clear();
            if (objects != null)
                _roots.AddRange(objects.Cast<object>());
            BuildRows();
        }

        public void ClearObjects() => SetObjects(null);

        public void ExpandAll()
        {
            foreach (var root in _roots)
                ExpandFrom(root);
            BuildRows();
        }

        public void EnsureModelVisible(object model)
        {
            var item = Items.Cast<OLVListItem>().FirstOrDefault(i => Equals(i.RowObject, model));
            item?.EnsureVisible();
        }

        public void RebuildColumns()
        {
            Columns.Clear();
            // ObjectListView adds only the AllColumns entries whose IsVisible is true; this stub's
            // columns have no IsVisible, so every entry is shown.
            Columns.AddRange(AllColumns.ToArray());
            BuildRows();
        }

        private bool CanExpand(object model) => CanExpandGetter != null && ChildrenGetter != null && CanExpandGetter(model);

        private IEnumerable<object> Children(object model) => ChildrenGetter?.Invoke(model)?.Cast<object>() ?? Enumerable.Empty<object>();

        private void ExpandFrom(object model)
        {
            if (!CanExpand(model))
                return;
            _expanded.Add(model);
            foreach (var child in Children(model))
                ExpandFrom(child);
        }

        private void BuildRows()
        {
            BeginUpdate();
            Items.Clear();
            foreach (var root in _roots)
                AddRow(root, 0);
            EndUpdate();
            FillFreeSpace();
        }

        private void AddRow(object model, int depth)
        {
            bool canExpand = CanExpand(model);
            bool expanded = canExpand && _expanded.Contains(model);
            // ObjectListView draws the indent and the expand glyph itself, but this stub writes
            // them into the first column's text as four spaces per level and then triangles or
            // [+]/[-], so that cell's text differs from the aspect value.
            string glyph = !TreeColumnRenderer.IsShowGlyphs ? ""
                : !canExpand ? "    "
                : TreeColumnRenderer.UseTriangles ? (expanded ? "\u25BC " : "\u25B6 ")
                : (expanded ? "[-] " : "[+] ");
            var item = new OLVListItem(model) { Prefix = new string(' ', 4 * depth) + glyph };
            for (int i = 0; i < AllColumns.Count; i++)
            {
                string text = AllColumns[i].GetText(model);
                if (i == 0)
                    item.Text = item.Prefix + text;
                else
                    item.SubItems.Add(text);
            }
            Items.Add(item);
            if (expanded)
                foreach (var child in Children(model))
                    AddRow(child, depth + 1);
        }

        private void Toggle(OLVListItem item, bool? expand = null)
        {
            if (!CanExpand(item.RowObject))
                return;
            bool isExpanded = _expanded.Contains(item.RowObject);
            if ((expand ?? !isExpanded) == isExpanded)
                return;
            if (isExpanded)
                _expanded.Remove(item.RowObject);
            else
                _expanded.Add(item.RowObject);
            var selected = SelectedObjects;
            BuildRows();
            SelectedObjects = selected;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (GetItemAt(e.X, e.Y) is OLVListItem item && item.Prefix.Trim().Length > 0 &&
                e.X - item.Bounds.Left < TextRenderer.MeasureText(item.Prefix, Font).Width + 4)
                Toggle(item);
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Left || e.KeyCode == Keys.Right) && FocusedItem is OLVListItem item)
            {
                Toggle(item, e.KeyCode == Keys.Right);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FillFreeSpace();
        }

        private void FillFreeSpace()
        {
            var fillers = AllColumns.Where(c => c.FillsFreeSpace && Columns.Contains(c)).ToList();
            if (fillers.Count == 0)
                return;
            int used = Columns.Cast<ColumnHeader>().Where(c => !fillers.Contains(c)).Sum(c => c.Width);
            // ObjectListView splits the free width by each filler's FreeSpaceProportion; this stub
            // splits it equally, with at least 20 pixels each: a client 500 wide with other
            // columns of 300 gives 196, so two fillers get 98 each.
            int free = Math.Max(ClientSize.Width - used - 4, 20 * fillers.Count);
            foreach (var column in fillers)
                column.Width = free / fillers.Count;
        }
    }
}
