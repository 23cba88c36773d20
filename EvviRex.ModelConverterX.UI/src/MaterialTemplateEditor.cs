/*
 * Dialog over a template list and a material list handed in by the caller. Choosing a material
 * fills the property checklist. Create copies the ticked property values of that material into a
 * new user template, writes it to disk, and appends it to the list. Remove deletes the selected
 * user template's file and drops it from the list. Both refresh the list box afterwards.
 */
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// Makes user material templates from a material of the model (the ticked properties with their
	/// values), saved as .mcxmat in the templates folder beside the program, and removes them again.
	/// The built-in templates can't be removed.
	/// </summary>
	public class MaterialTemplateEditor : Form
	{
		/// <summary>
		/// Held by reference, not copied, so templates added or removed here change the caller's
		/// list too.
		/// </summary>
		private readonly List<MaterialTemplate> _templates;
		private readonly List<Material> _materials;
		private readonly ListBox _lstTemplates = new() { Location = new Point(10, 10), Size = new Size(200, 300) };
		private readonly ComboBox _cmbMaterial = new() { Location = new Point(220, 10), Width = 250, DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly CheckedListBox _lstProperties = new() { Location = new Point(220, 40), Size = new Size(250, 210), CheckOnClick = true };
		private readonly TextBox _txtName = new() { Location = new Point(270, 258), Width = 200 };

		public MaterialTemplateEditor(List<MaterialTemplate> templates, List<Material> materials)
		{
			_templates = templates;
			_materials = materials;
			Text = "Material templates";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ClientSize = new Size(480, 320);
			var cmdCreate = new Button { Text = "Create", Location = new Point(310, 287) };
			var cmdRemove = new Button { Text = "Remove", Location = new Point(395, 287) };
			cmdCreate.Click += (s, e) => CreateTemplate();
			cmdRemove.Click += (s, e) => RemoveTemplate();
			_cmbMaterial.SelectedIndexChanged += (s, e) => FillProperties();
			Controls.AddRange(new Control[] { _lstTemplates, _cmbMaterial, _lstProperties, new Label { Text = "Name:", Location = new Point(220, 261), AutoSize = true }, _txtName, cmdCreate, cmdRemove });
			// The combo items follow the order of _materials, so CreateTemplate uses SelectedIndex
			// directly as an index into _materials. Setting SelectedIndex to 0 raises
			// SelectedIndexChanged, which fills the property list.
			_cmbMaterial.Items.AddRange(materials.Select(m => (object)m.DisplayName).ToArray());
			if (_cmbMaterial.Items.Count > 0)
				_cmbMaterial.SelectedIndex = 0;
			FillTemplates();
		}

		public static string TemplateFolder => Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "templates");

		private void FillTemplates()
		{
			_lstTemplates.Items.Clear();
			_lstTemplates.Items.AddRange(_templates.Cast<object>().ToArray());
		}

		private static bool CanStore(System.Reflection.PropertyInfo p) =>
			p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 &&
			(p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string) || p.Name.EndsWith("ColorDrawing"));

		/// <summary>
		/// The names come from the Material type, not from the chosen instance, so the list is the
		/// same for every material. Only the values read in CreateTemplate differ.
		/// </summary>
		private void FillProperties()
		{
			_lstProperties.Items.Clear();
			foreach (var p in typeof(Material).GetProperties().Where(CanStore).OrderBy(p => p.Name))
				_lstProperties.Items.Add(p.Name);
		}

		private void CreateTemplate()
		{
			string name = _txtName.Text.Trim();
			if (name.Length == 0 || _cmbMaterial.SelectedIndex < 0 || _lstProperties.CheckedItems.Count == 0)
			{
				MessageBox.Show("Please select a material, tick its properties and enter a name", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			var material = _materials[_cmbMaterial.SelectedIndex];
			var template = new MaterialTemplateUser { Name = name };
			foreach (string property in _lstProperties.CheckedItems)
				template.AddProperty(property, typeof(Material).GetProperty(property).GetValue(material) ?? string.Empty);
			Directory.CreateDirectory(TemplateFolder);
			// The file name is the template name with illegal characters removed, so names that
			// differ only in such characters map to the same file. RemoveTemplate rebuilds the
			// path the same way, and the two must stay in step.
			template.Save(Path.Combine(TemplateFolder, RemoveIllegalChars.FromString(name, false) + ".mcxmat"));
			_templates.Add(template);
			FillTemplates();
		}

		private void RemoveTemplate()
		{
			// The type test is what keeps any template that is not a MaterialTemplateUser from
			// being removed.
			if (_lstTemplates.SelectedItem is not MaterialTemplateUser template)
			{
				MessageBox.Show("Please select a user template", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			File.Delete(Path.Combine(TemplateFolder, RemoveIllegalChars.FromString(template.Name, false) + ".mcxmat"));
			_templates.Remove(template);
			FillTemplates();
		}
	}
}
