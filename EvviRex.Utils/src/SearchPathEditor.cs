/*
 * Lets a property grid edit a semicolon-separated search path string in a modal dialog.
 * GetEditStyle reports a modal style whenever a context exists. EditValue then passes the current
 * string to SearchPathEditorForm and returns the edited string only when the dialog closes with
 * OK.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EvviRex.Utils;
public class SearchPathEditor : UITypeEditor
{
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        if (context != null && provider != null)
        {
            IWindowsFormsEditorService? editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService != null)
            {
                var f = new SearchPathEditorForm();
                f.SearchPath = (string?)value;
                // Any result other than OK falls through to the base call, so the value is not
                // replaced by the form's contents.
                if (editorService.ShowDialog(f) == DialogResult.OK)
                {
                    return f.SearchPath;
                }
            }
        }
        return base.EditValue(context, provider, value);
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
    {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }
        return base.GetEditStyle(context);
    }
}
