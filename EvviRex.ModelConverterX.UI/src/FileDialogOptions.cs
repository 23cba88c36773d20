/*
 * Builds an options panel inside a Windows common file dialog from the public properties of a
 * settings object, and keeps the panel and the object in step. The constructor splits a
 * pipe-separated filter string into dialog filters, then reflects over the settings properties.
 * Each property whose supported formats overlap this dialog's formats gets a control matched to
 * its type, and that control is recorded with its formats and an optional parent property name.
 * Whenever the selected file type changes, or a checkbox or combo box flagged as having children
 * changes, the visibility of every recorded control is recomputed. Checkbox and combo box edits
 * write to the settings at once, while text and list values are written back only when the dialog
 * raises FileOk.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.Reader;
using EvviRex.Object.Writer;
using EvviRex.Utils;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI;

public abstract class FileDialogOptions : IDisposable
{
	protected readonly CommonFileDialog CommonFileDialog;
	/// <summary>
	/// Read with SelectedFileTypeIndex - 1, so position i is taken to match the dialog's one-based
	/// filter i + 1.
	/// </summary>
	private readonly List<ShortFormat> _shortFormats;
	/// <summary>
	/// Holds group boxes as well as the controls inside them, so the visibility pass toggles both;
	/// it is filled during construction and read by the visibility pass.
	/// </summary>
	private readonly Dictionary<CommonFileDialogControl, ControlInformation> _controlDictionary;
	/// <summary>
	/// Read and written through reflection by the control handlers; Dispose leaves it alone.
	/// </summary>
	private readonly object _settings;

	protected FileDialogOptions(CommonFileDialog fileDialog, IReaderWriterInfo objectReaderWriterInfo, object settings)
	{
		_settings = settings;
		_controlDictionary = [];
		_shortFormats = objectReaderWriterInfo.GetShortFormats();
		CommonFileDialog = fileDialog;
		// Parts alternate display name and pattern, e.g. "A|*.a|B|*.b" gives two filters; they
		// must come in pairs because filterStrings[i + 1] is read without a bounds check.
		var filterStrings = objectReaderWriterInfo.GetFilterString().Split('|');
		for (var i = 0; i < filterStrings.Length; i += 2)
		{
			CommonFileDialog.Filters.Add(new CommonFileDialogFilter(filterStrings[i], filterStrings[i + 1]));
		}
		CommonFileDialog.FileTypeChanged += CommonFileDialogOnFileTypeChanged;
		// Every control is created hidden or inside a hidden group box, so nothing shows until the
		// first visibility pass.
		foreach (var setting in _settings.GetType().GetProperties())
		{
			AddSettingControl(setting);
		}
	}

	private void AddSettingControl(PropertyInfo propertyInfo)
	{
		// Only the first instance of each attribute is consulted below.
		var attribute = propertyInfo.GetCustomAttributes(typeof(SupportedAttribute<ShortFormat>), true);
		var dependsOn = propertyInfo.GetCustomAttributes(typeof(DependsOnAttribute), true);
		var hasChild = propertyInfo.GetCustomAttributes(typeof(HasChildAttribute), true);
		var folderSelectDialog = propertyInfo.GetCustomAttributes(typeof(FolderSelectDialogAttribute), true);
		var displayName = propertyInfo.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true);
		// Properties without a supported-format attribute, or whose formats share none with this
		// dialog, get no control at all.
		if (attribute.Length > 0)
		{
			var supportedAttributes = attribute[0] as SupportedAttribute<ShortFormat>;
			var dependency = dependsOn.Length == 0 ? string.Empty : (dependsOn[0] as DependsOnAttribute)!.Dependency;
			var hasChildBool = hasChild.Length != 0 && (hasChild[0] as HasChildAttribute)!.HasChild;
			var useFolderSelectDialog = folderSelectDialog.Length != 0;
			if (supportedAttributes!.IntersectsWith(this._shortFormats))
			{
				var controlName = displayName.Length == 0 ? propertyInfo.Name : (displayName[0] as System.ComponentModel.DisplayNameAttribute)!.DisplayName;
				if (propertyInfo.PropertyType == typeof(bool))
				{
					CreateCheckBoxControl(controlName, propertyInfo, supportedAttributes, dependency, hasChildBool);
				}
				else if (propertyInfo.PropertyType == typeof(double))
				{
					CreateTextBoxControlDouble(controlName, propertyInfo, supportedAttributes, dependency);
				}
				else if (propertyInfo.PropertyType == typeof(int))
				{
					CreateTextBoxControlInt(controlName, propertyInfo, supportedAttributes, dependency);
				}
				else if (propertyInfo.PropertyType == typeof(string))
				{
					CreateTextBoxControlString(controlName, propertyInfo, supportedAttributes, dependency, useFolderSelectDialog);
				}
				else if (propertyInfo.PropertyType == typeof(LibraryList))
				{
					CreateButtonControl(controlName, propertyInfo, supportedAttributes, dependency);
				}
				else if (propertyInfo.PropertyType.BaseType == typeof(Enum))
				{
					CreateComboBoxControl(controlName, propertyInfo, Enum.GetValues(propertyInfo.PropertyType), supportedAttributes, dependency, hasChildBool);
				}
				else
					throw new NotSupportedException($"Type {propertyInfo.PropertyType} is not supported.");
			}
		}
	}

	private void AddControlToDialog(CommonFileDialogControl control)
	{
		CommonFileDialog.Controls.Add(control);
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each control must be registered only once.
	/// </summary>
	private void AddControlToDictionary(CommonFileDialogControl control, SupportedAttribute<ShortFormat> supportedAttributes, string parent)
	{
		var controlInformation = new ControlInformation { Formats = supportedAttributes, ParentAttribute = parent };
		_controlDictionary.Add(control, controlInformation);
	}

	/// <summary>
	/// The checkbox is added directly without a group box; when hasChild is set, a change reruns
	/// the visibility pass so controls that depend on this property appear or vanish immediately.
	/// </summary>
	private void CreateCheckBoxControl(string name, PropertyInfo propertyInfo, SupportedAttribute<ShortFormat> supportedAttributes, string parent, bool hasChild)
	{
		var checkBox = new CommonFileDialogCheckBox
		{
			Text = name,
			IsChecked = Convert.ToBoolean(propertyInfo.GetValue(_settings)),
			Visible = false
		};
		checkBox.CheckedChanged += (_, _) =>
		{
			propertyInfo.SetValue(_settings, checkBox.IsChecked);
			if (hasChild)
				CommonFileDialogOnFileTypeChanged(null, null);
		};
		AddControlToDialog(checkBox);
		AddControlToDictionary(checkBox, supportedAttributes, parent);
	}

	/// <summary>
	/// Text that fails double.TryParse under the current culture on FileOk leaves the setting at
	/// its previous value.
	/// </summary>
	private void CreateTextBoxControlDouble(string name, PropertyInfo propertyInfo, SupportedAttribute<ShortFormat> supportedAttributes, string parent)
	{
		var textBox = new CommonFileDialogTextBox
		{
			Text = Convert.ToString(propertyInfo.GetValue(_settings)),
			Visible = true
		};
		CommonFileDialog.FileOk += (_, _) =>
		{
			if (double.TryParse(textBox.Text, out var textBoxDouble))
			{
				propertyInfo.SetValue(_settings, textBoxDouble);
			}
		};
		var groupBox = new CommonFileDialogGroupBox(name);
		groupBox.Items.Add(textBox);
		groupBox.Visible = false;
		AddControlToDialog(groupBox);
		AddControlToDictionary(groupBox, supportedAttributes, parent);
		AddControlToDictionary(textBox, supportedAttributes, parent);
	}

	/// <summary>
	/// Same as the double variant but parsed as int, so input such as "1.5" is rejected and the old
	/// value kept.
	/// </summary>
	private void CreateTextBoxControlInt(string name, PropertyInfo propertyInfo, SupportedAttribute<ShortFormat> supportedAttributes, string parent)
	{
		var textBox = new CommonFileDialogTextBox
		{
			Text = Convert.ToString(propertyInfo.GetValue(_settings)),
			Visible = true
		};
		CommonFileDialog.FileOk += (_, _) =>
		{
			if (int.TryParse(textBox.Text, out var textBoxDouble))
			{
				propertyInfo.SetValue(_settings, textBoxDouble);
			}
		};
		var groupBox = new CommonFileDialogGroupBox(name);
		groupBox.Items.Add(textBox);
		groupBox.Visible = false;
		AddControlToDialog(groupBox);
		AddControlToDictionary(groupBox, supportedAttributes, parent);
		AddControlToDictionary(textBox, supportedAttributes, parent);
	}

	/// <summary>
	/// The text is written back unparsed on FileOk; a folder picked in the browser only replaces
	/// the box text until then.
	/// </summary>
	private void CreateTextBoxControlString(string name, PropertyInfo propertyInfo, SupportedAttribute<ShortFormat> supportedAttributes, string parent, bool folderSelectDialog)
	{
		var textBox = new CommonFileDialogTextBox
		{
			Text = Convert.ToString(propertyInfo.GetValue(_settings)),
			Visible = true
		};
		CommonFileDialog.FileOk += (_, _) =>
		{
			propertyInfo.SetValue(_settings, textBox.Text);
		};
		var folderButton = new CommonFileDialogButton
		{
			Text = "Select folder",
			Visible = true
		};
		folderButton.Click += (_, _) =>
		{
			var folderBrowserDialog = new FolderBrowserDialog
			{
				Description = "Select folder"
			};
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				textBox.Text = folderBrowserDialog.SelectedPath;
			}
		};
		var groupBox = new CommonFileDialogGroupBox(name);
		groupBox.Items.Add(textBox);
		if (folderSelectDialog)
			groupBox.Items.Add(folderButton);
		groupBox.Visible = false;
		AddControlToDialog(groupBox);
		AddControlToDictionary(groupBox, supportedAttributes, parent);
		AddControlToDictionary(textBox, supportedAttributes, parent);
		AddControlToDictionary(folderButton, supportedAttributes, parent);
	}

	private void CreateButtonControl(string name, PropertyInfo propertyInfo, SupportedAttribute<ShortFormat> supportedAttributes, string parent)
	{
		var button = new CommonFileDialogButton
		{
			Text = "Select",
			Visible = true
		};

		// The list instance is taken once; Select works on it in place and FileOk assigns the same
		// instance back.
		var list = propertyInfo.GetValue(_settings) as LibraryList;
		button.Click += (_, _) => list!.Select();
		CommonFileDialog.FileOk += (_, _) =>
		{
			propertyInfo.SetValue(_settings, list);
		};
		var groupBox = new CommonFileDialogGroupBox(name);
		groupBox.Items.Add(button);
		groupBox.Visible = false;
		AddControlToDialog(groupBox);
		AddControlToDictionary(groupBox, supportedAttributes, parent);
		AddControlToDictionary(button, supportedAttributes, parent);
	}

	private void CreateComboBoxControl(string name, PropertyInfo propertyInfo, Array values, SupportedAttribute<ShortFormat> supportedAttributes, string parent, bool hasChild)
	{
		var comboBox = new CommonFileDialogComboBox
		{
			Text = name,
			Visible = true
		};

		foreach (var value in values)
		{
			var item = new CommonFileDialogComboBoxItem(value.ToString());
			comboBox.Items.Add(item);
		}

		// Selects by position in enum value order, e.g. for values {A, B, C} a current value of B
		// gives index 1.
		comboBox.SelectedIndex = Array.IndexOf(values, propertyInfo.GetValue(_settings));
		comboBox.SelectedIndexChanged += (_, _) =>
		{
			// Maps the index back through the same values array, so item order and value order
			// must stay aligned.
			propertyInfo.SetValue(_settings, values.GetValue(comboBox.SelectedIndex));
			if (hasChild)
				CommonFileDialogOnFileTypeChanged(null, null);
		};
		var groupBox = new CommonFileDialogGroupBox(name);
		groupBox.Items.Add(comboBox);
		groupBox.Visible = false;
		AddControlToDialog(groupBox);
		AddControlToDictionary(groupBox, supportedAttributes, parent);
		AddControlToDictionary(comboBox, supportedAttributes, parent);
	}

	private struct ControlInformation
	{
		public SupportedAttribute<ShortFormat> Formats;
		public string ParentAttribute;
	}

	/// <summary>
	/// For filter 2 the format is _shortFormats[1]; a control is visible only if its formats
	/// support that format and, when it names a parent, the parent's value counts as set.
	/// </summary>
	private void CommonFileDialogOnFileTypeChanged(object? sender, EventArgs? e)
	{
		var shortFormat = this._shortFormats[CommonFileDialog.SelectedFileTypeIndex - 1];
		foreach (var control in _controlDictionary)
		{
			var supported = control.Value.Formats.Supports(shortFormat);
			// ParentAttribute must name a property of the settings type, because the lookup result
			// is dereferenced without a null check.
			if (!string.IsNullOrEmpty(control.Value.ParentAttribute))
			{
				var settingsType = _settings.GetType();
				var parentPropertyInfo = settingsType.GetProperty(control.Value.ParentAttribute)!;
				bool hasParentValue;
				// A WriteModelXml parent counts as set for any value other than No; other parents
				// go through Convert.ToBoolean.
				if (parentPropertyInfo.PropertyType == typeof(WriteModelXml))
				{
					hasParentValue = ((WriteModelXml)parentPropertyInfo.GetValue(_settings)!) != WriteModelXml.No;
				}
				else
				{
					hasParentValue = Convert.ToBoolean(parentPropertyInfo.GetValue(_settings));
				}
				if (!hasParentValue)
					supported = false;
			}
			// Visible is assigned only when it actually changes.
			if (control.Key.Visible != supported)
			{
				control.Key.Visible = supported;
			}
		}
	}

	public CommonFileDialogResult ShowDialog()
	{
		return CommonFileDialog.ShowDialog();
	}

	/// <summary>
	/// The getter returns the chosen file while the setter only sets the default name shown when
	/// the dialog opens.
	/// </summary>
	public string? FileName { get => CommonFileDialog.FileName; set => CommonFileDialog.DefaultFileName = value; }

	/// <summary>
	/// An open dialog yields every selected file; any other dialog yields a single-element
	/// sequence.
	/// </summary>
	public IEnumerable<string?> FileNames
	{
		get
		{
			if (CommonFileDialog is CommonOpenFileDialog openFileDialog)
			{
				return openFileDialog.FileNames;
			}
			return new string?[] { CommonFileDialog.FileName };
		}
	}

	public string? InitialDirectory { get => CommonFileDialog.InitialDirectory; set => CommonFileDialog.InitialDirectory = value; }

	/// <summary>
	/// Exposes a zero-based index over the dialog's one-based SelectedFileTypeIndex.
	/// </summary>
	public int FilterIndex
	{
		get => CommonFileDialog.SelectedFileTypeIndex - 1;
		set
		{
			// Clamps to the last filter, e.g. 7 with three filters becomes 2, which selects file
			// type 3 with that filter's first extension as default.
			value = Math.Min(value, CommonFileDialog.Filters.Count - 1);
			CommonFileDialog.DefaultExtension = CommonFileDialog.Filters[value].Extensions.First();
			CommonFileDialog.SelectedFileTypeIndex = value + 1;
		}
	}

	/// <summary>
	/// Only open dialogs support multiple selection; for others the getter returns false and the
	/// setter does nothing.
	/// </summary>
	public bool MutliSelect
	{
		get
		{
			if (CommonFileDialog is CommonOpenFileDialog openFileDialog)
			{
				return openFileDialog.Multiselect;
			}
			return false;
		}
		set
		{
			if (CommonFileDialog is CommonOpenFileDialog openFileDialog)
			{
				openFileDialog.Multiselect = value;
			}
		}
	}

	/// <summary>
	/// Resolves the format of the currently selected filter with the same one-based offset as the
	/// visibility pass.
	/// </summary>
	public ShortFormat Format => _shortFormats[this.CommonFileDialog.SelectedFileTypeIndex - 1];
	/// <summary>
	/// Disposes only the wrapped dialog; the settings object remains usable by the caller.
	/// </summary>
	public void Dispose()
	{
		CommonFileDialog.Dispose();
	}
}
