/*
 * Lets the user view and edit the default wall and roof texture settings held in
 * BuildingSettings.Default. On construction the controls are built and then filled from those
 * settings. Each "..." button fills a configuration path from a file dialog. OK copies every
 * control value back into the settings and saves them before closing. Cancel closes without
 * writing anything, so edits are discarded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvviRex.Object.Building;

/// <summary>
/// Summary description for BuildingCreatorOptions.
/// </summary>
public class BuildingCreatorOptions : Form
{
	private IContainer components;

	/// <summary>
	/// The wall controls sit in grpWallTexture and the roof controls in groupBox1; each group has a
	/// configuration path box with a browse button, a group text box and an index spinner.
	/// </summary>
	private GroupBox groupBox1;
	private Label label4;
	private NumericUpDown txtRoofTextureIndex;
	private Label label5;
	private TextBox txtRoofTextureGroup;
	private Label label6;
	private Button cmdRoofTextureConfiguration;
	private TextBox txtRoofTextureConfiguration;
	private Button cmdCancel;
	private Button cmdOK;
	private TextBox txtWallTextureConfiguration;
	private Label label2;
	private NumericUpDown txtWallTextureIndex;
	private Label label3;
	private GroupBox grpWallTexture;
	private TextBox txtWallTextureGroup;
	private Button cmdWallTextureConfiguration;
	private Label label1;

	public BuildingCreatorOptions()
	{
		// Required for Windows Form Designer support
		InitializeComponent();
		// Must come after InitializeComponent, which creates the controls this method writes into;
		// in the other order the control fields would still be null.
		FillOptionValues();
	}

	private void FillOptionValues()
	{
		txtWallTextureConfiguration.Text = BuildingSettings.Default.DefaultWallTextureConfiguration;
		txtWallTextureGroup.Text = BuildingSettings.Default.DefaultWallTextureGroup;
		// NumericUpDown throws ArgumentOutOfRangeException for a Value outside its Minimum and
		// Maximum, so a stored index beyond the spinner's range makes construction fail.
		txtWallTextureIndex.Value = BuildingSettings.Default.DefaultWallTextureIndex;
		txtRoofTextureConfiguration.Text = BuildingSettings.Default.DefaultRoofTextureConfiguration;
		txtRoofTextureGroup.Text = BuildingSettings.Default.DefaultRoofTextureGroup;
		txtRoofTextureIndex.Value = BuildingSettings.Default.DefaultRoofTextureIndex;
	}

	private void StoreOptions()
	{
		BuildingSettings.Default.DefaultWallTextureConfiguration = txtWallTextureConfiguration.Text;
		BuildingSettings.Default.DefaultWallTextureGroup = txtWallTextureGroup.Text;
		BuildingSettings.Default.DefaultWallTextureIndex = txtWallTextureIndex.Value;
		BuildingSettings.Default.DefaultRoofTextureConfiguration = txtRoofTextureConfiguration.Text;
		BuildingSettings.Default.DefaultRoofTextureGroup = txtRoofTextureGroup.Text;
		BuildingSettings.Default.DefaultRoofTextureIndex = txtRoofTextureIndex.Value;
		// Without Save the assignments above only change the in-memory settings and are not
		// persisted when the application exits.
		BuildingSettings.Default.Save();
	}

	private void cmdWallTextureConfiguration_Click(object sender, EventArgs e)
	{
		SelectTextureConfiguration(txtWallTextureConfiguration, "Select wall texture configuration");
	}

	private void cmdRoofTextureConfiguration_Click(object sender, EventArgs e)
	{
		SelectTextureConfiguration(txtRoofTextureConfiguration, "Select roof texture configuration");
	}

	private static void SelectTextureConfiguration(TextBox textBox, string caption)
	{
		OpenFileDialog openFileDialog = new OpenFileDialog();
		openFileDialog.Title = caption;
		openFileDialog.Filter = "Building Texture Configuration (*.bt2)|*.bt2";

		// Only an OK result overwrites the text box; cancelling the dialog keeps the previous
		// path. The filter limits the choice to .bt2 files.
		if (openFileDialog.ShowDialog() == DialogResult.OK)
			textBox.Text = openFileDialog.FileName;
	}

	private void cmdCancel_Click(object sender, EventArgs e)
	{
		// Closes without calling StoreOptions, so nothing changed in the form reaches the
		// settings.
		Close();
	}

	private void cmdOK_Click(object sender, EventArgs e)
	{
		// Values are read from the controls, so they are stored before the form is closed.
		StoreOptions();
		Close();
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
			components.Dispose();
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BuildingCreatorOptions));
		this.grpWallTexture = new System.Windows.Forms.GroupBox();
		this.label3 = new System.Windows.Forms.Label();
		this.txtWallTextureIndex = new System.Windows.Forms.NumericUpDown();
		this.label2 = new System.Windows.Forms.Label();
		this.txtWallTextureGroup = new System.Windows.Forms.TextBox();
		this.label1 = new System.Windows.Forms.Label();
		this.cmdWallTextureConfiguration = new System.Windows.Forms.Button();
		this.txtWallTextureConfiguration = new System.Windows.Forms.TextBox();
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.label4 = new System.Windows.Forms.Label();
		this.txtRoofTextureIndex = new System.Windows.Forms.NumericUpDown();
		this.label5 = new System.Windows.Forms.Label();
		this.txtRoofTextureGroup = new System.Windows.Forms.TextBox();
		this.label6 = new System.Windows.Forms.Label();
		this.cmdRoofTextureConfiguration = new System.Windows.Forms.Button();
		this.txtRoofTextureConfiguration = new System.Windows.Forms.TextBox();
		this.cmdCancel = new System.Windows.Forms.Button();
		this.cmdOK = new System.Windows.Forms.Button();
		this.grpWallTexture.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.txtWallTextureIndex)).BeginInit();
		this.groupBox1.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.txtRoofTextureIndex)).BeginInit();
		this.SuspendLayout();
		// 
		// grpWallTexture
		// 
		this.grpWallTexture.Controls.Add(this.label3);
		this.grpWallTexture.Controls.Add(this.txtWallTextureIndex);
		this.grpWallTexture.Controls.Add(this.label2);
		this.grpWallTexture.Controls.Add(this.txtWallTextureGroup);
		this.grpWallTexture.Controls.Add(this.label1);
		this.grpWallTexture.Controls.Add(this.cmdWallTextureConfiguration);
		this.grpWallTexture.Controls.Add(this.txtWallTextureConfiguration);
		this.grpWallTexture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.grpWallTexture.Location = new System.Drawing.Point(8, 8);
		this.grpWallTexture.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.grpWallTexture.Name = "grpWallTexture";
		this.grpWallTexture.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.grpWallTexture.Size = new System.Drawing.Size(497, 93);
		this.grpWallTexture.TabIndex = 0;
		this.grpWallTexture.TabStop = false;
		this.grpWallTexture.Text = "Wall texture";
		// 
		// label3
		// 
		this.label3.Location = new System.Drawing.Point(4, 65);
		this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(115, 15);
		this.label3.TabIndex = 6;
		this.label3.Text = "Default index:";
		// 
		// txtWallTextureIndex
		// 
		this.txtWallTextureIndex.Location = new System.Drawing.Point(125, 64);
		this.txtWallTextureIndex.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.txtWallTextureIndex.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
		this.txtWallTextureIndex.Name = "txtWallTextureIndex";
		this.txtWallTextureIndex.Size = new System.Drawing.Size(80, 20);
		this.txtWallTextureIndex.TabIndex = 5;
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(4, 42);
		this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(115, 15);
		this.label2.TabIndex = 4;
		this.label2.Text = "Default group:";
		// 
		// txtWallTextureGroup
		// 
		this.txtWallTextureGroup.Location = new System.Drawing.Point(125, 40);
		this.txtWallTextureGroup.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.txtWallTextureGroup.Name = "txtWallTextureGroup";
		this.txtWallTextureGroup.Size = new System.Drawing.Size(170, 20);
		this.txtWallTextureGroup.TabIndex = 3;
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(4, 18);
		this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(115, 15);
		this.label1.TabIndex = 2;
		this.label1.Text = "Default configuration:";
		// 
		// cmdWallTextureConfiguration
		// 
		this.cmdWallTextureConfiguration.Location = new System.Drawing.Point(458, 16);
		this.cmdWallTextureConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.cmdWallTextureConfiguration.Name = "cmdWallTextureConfiguration";
		this.cmdWallTextureConfiguration.Size = new System.Drawing.Size(29, 20);
		this.cmdWallTextureConfiguration.TabIndex = 1;
		this.cmdWallTextureConfiguration.Text = "...";
		this.cmdWallTextureConfiguration.UseVisualStyleBackColor = true;
		this.cmdWallTextureConfiguration.Click += new System.EventHandler(this.cmdWallTextureConfiguration_Click);
		// 
		// txtWallTextureConfiguration
		// 
		this.txtWallTextureConfiguration.Location = new System.Drawing.Point(125, 16);
		this.txtWallTextureConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.txtWallTextureConfiguration.Name = "txtWallTextureConfiguration";
		this.txtWallTextureConfiguration.Size = new System.Drawing.Size(330, 20);
		this.txtWallTextureConfiguration.TabIndex = 0;
		// 
		// groupBox1
		// 
		this.groupBox1.Controls.Add(this.label4);
		this.groupBox1.Controls.Add(this.txtRoofTextureIndex);
		this.groupBox1.Controls.Add(this.label5);
		this.groupBox1.Controls.Add(this.txtRoofTextureGroup);
		this.groupBox1.Controls.Add(this.label6);
		this.groupBox1.Controls.Add(this.cmdRoofTextureConfiguration);
		this.groupBox1.Controls.Add(this.txtRoofTextureConfiguration);
		this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.groupBox1.Location = new System.Drawing.Point(11, 105);
		this.groupBox1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.groupBox1.Size = new System.Drawing.Size(497, 98);
		this.groupBox1.TabIndex = 1;
		this.groupBox1.TabStop = false;
		this.groupBox1.Text = "Roof texture";
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(4, 65);
		this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(115, 15);
		this.label4.TabIndex = 6;
		this.label4.Text = "Default index:";
		// 
		// txtRoofTextureIndex
		// 
		this.txtRoofTextureIndex.Location = new System.Drawing.Point(125, 64);
		this.txtRoofTextureIndex.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.txtRoofTextureIndex.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
		this.txtRoofTextureIndex.Name = "txtRoofTextureIndex";
		this.txtRoofTextureIndex.Size = new System.Drawing.Size(80, 20);
		this.txtRoofTextureIndex.TabIndex = 5;
		// 
		// label5
		// 
		this.label5.Location = new System.Drawing.Point(4, 42);
		this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(115, 15);
		this.label5.TabIndex = 4;
		this.label5.Text = "Default group:";
		// 
		// txtRoofTextureGroup
		// 
		this.txtRoofTextureGroup.Location = new System.Drawing.Point(125, 40);
		this.txtRoofTextureGroup.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.txtRoofTextureGroup.Name = "txtRoofTextureGroup";
		this.txtRoofTextureGroup.Size = new System.Drawing.Size(170, 20);
		this.txtRoofTextureGroup.TabIndex = 3;
		// 
		// label6
		// 
		this.label6.Location = new System.Drawing.Point(4, 18);
		this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(115, 15);
		this.label6.TabIndex = 2;
		this.label6.Text = "Default configuration:";
		// 
		// cmdRoofTextureConfiguration
		// 
		this.cmdRoofTextureConfiguration.Location = new System.Drawing.Point(458, 16);
		this.cmdRoofTextureConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.cmdRoofTextureConfiguration.Name = "cmdRoofTextureConfiguration";
		this.cmdRoofTextureConfiguration.Size = new System.Drawing.Size(29, 20);
		this.cmdRoofTextureConfiguration.TabIndex = 1;
		this.cmdRoofTextureConfiguration.Text = "...";
		this.cmdRoofTextureConfiguration.UseVisualStyleBackColor = true;
		this.cmdRoofTextureConfiguration.Click += new System.EventHandler(this.cmdRoofTextureConfiguration_Click);
		// 
		// txtRoofTextureConfiguration
		// 
		this.txtRoofTextureConfiguration.Location = new System.Drawing.Point(125, 16);
		this.txtRoofTextureConfiguration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.txtRoofTextureConfiguration.Name = "txtRoofTextureConfiguration";
		this.txtRoofTextureConfiguration.Size = new System.Drawing.Size(330, 20);
		this.txtRoofTextureConfiguration.TabIndex = 0;
		// 
		// cmdCancel
		// 
		this.cmdCancel.Location = new System.Drawing.Point(371, 207);
		this.cmdCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.cmdCancel.Name = "cmdCancel";
		this.cmdCancel.Size = new System.Drawing.Size(65, 22);
		this.cmdCancel.TabIndex = 2;
		this.cmdCancel.Text = "Cancel";
		this.cmdCancel.UseVisualStyleBackColor = true;
		this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
		// 
		// cmdOK
		// 
		this.cmdOK.Location = new System.Drawing.Point(440, 207);
		this.cmdOK.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.cmdOK.Name = "cmdOK";
		this.cmdOK.Size = new System.Drawing.Size(65, 22);
		this.cmdOK.TabIndex = 3;
		this.cmdOK.Text = "OK";
		this.cmdOK.UseVisualStyleBackColor = true;
		this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
		// 
		// BuildingCreatorOptions
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.ClientSize = new System.Drawing.Size(516, 247);
		this.Controls.Add(this.cmdOK);
		this.Controls.Add(this.cmdCancel);
		this.Controls.Add(this.groupBox1);
		this.Controls.Add(this.grpWallTexture);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
		this.Name = "BuildingCreatorOptions";
		this.Text = "Building Creator Options";
		this.grpWallTexture.ResumeLayout(false);
		this.grpWallTexture.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.txtWallTextureIndex)).EndInit();
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.txtRoofTextureIndex)).EndInit();
		this.ResumeLayout(false);

	}
	#endregion
}
