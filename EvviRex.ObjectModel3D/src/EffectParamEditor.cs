/*
 * Lets a property grid edit an effect parameter string in a dialog. GetEditStyle asks for a modal
 * editor whenever a context exists, and EditValue opens EffectParamEditorForm loaded with the
 * current string.
 */
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System;
using EvviRex.Utils;
using EvviRex.FSUtils;

namespace EvviRex.ObjectModel3D
{

    /// <summary>
    /// A modal editor for the effect parameter string of an effect placement.
    /// </summary>
    class EffectParamEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && provider != null)
            {
                IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (editorService != null)
                {
                    EffectParamEditorForm layoutForm = new EffectParamEditorForm();
                    layoutForm.Params = (string)value;

                    // Only OK returns the edited string. Cancel, or a missing context, provider or
                    // editor service, falls through to the base call, which hands back the
                    // original value.
                    if (editorService.ShowDialog(layoutForm) == DialogResult.OK)
                    {
                        return layoutForm.Params;
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                return UITypeEditorEditStyle.Modal;
            }
            return base.GetEditStyle(context);
        }
    }
}
