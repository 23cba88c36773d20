// Stand-in for ObjectListView's OLVColumn and OLVListItem: a column that shows a named property or method
// ("aspect") of each row's model object, and a row that keeps its model object.
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate string AspectToStringConverterDelegate(object value);

    public class OLVColumn : ColumnHeader
    {
        public OLVColumn(string title, string aspectName)
        {
            Text = title;
            AspectName = aspectName;
        }

        public string AspectName { get; set; }
        public AspectToStringConverterDelegate AspectToStringConverter { get; set; }
        public bool FillsFreeSpace { get; set; }

        /// <summary>The aspect is a property of that name, else a method without arguments.</summary>
        internal string GetText(object model)
        {
            object value = null;
            if (model != null && !string.IsNullOrEmpty(AspectName))
            {
                Type type = model.GetType();
                PropertyInfo property = type.GetProperty(AspectName);
                if (property != null)
                    value = property.GetValue(model, null);
                else
                    value = type.GetMethod(AspectName, Type.EmptyTypes)?.Invoke(model, null);
            }
            return AspectToStringConverter != null ? AspectToStringConverter(value) : Convert.ToString(value);
        }
    }

    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; }
        internal string Prefix { get; set; } = "";
    }
}
