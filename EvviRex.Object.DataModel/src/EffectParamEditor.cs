/*
 * Property grid editor that edits an effect parameter string in a modal dialog.
 */
namespace EvviRex.Object.DataModel {
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;
    internal class EffectParamEditor : UITypeEditor {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // The dialog only opens when the grid supplies a context, a provider and the editor
            // service; otherwise the base call returns the value unchanged.
            if ((context != null) & (provider != null)) {
                IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null) {
                    EffectParamEditorForm form = new EffectParamEditorForm();
                    form.Params = (string)value;
                    // Only OK returns the form's Params; cancelling falls through and keeps the
                    // old string.
                    if (service.ShowDialog(form) == System.Windows.Forms.DialogResult.OK) {
                        return form.Params;
                    }
                }
            }

            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            // Modal style gives the ellipsis button that calls EditValue; without a context the
            // base style applies.
            if (context != null) {
                return UITypeEditorEditStyle.Modal;
            }

            return base.GetEditStyle(context);
        }
    }
}
