/*
 * Keeps a reference point and a secondary point linked, showing the secondary point as latitude,
 * longitude and altitude, as a flat-earth offset and as a geocentric offset from the reference.
 * Each of the eleven numeric fields has a ValueChanged handler that calls UpdateCoordinates,
 * naming the group the edit came from. That method reads the group, converts it to the other two
 * through CoordinateConverter, writes every secondary field with the handlers unhooked, and stores
 * the secondary point in the settings. At construction, SetDefaults loads that stored point into
 * both the reference fields and the secondary fields.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Utils;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EvviRex.ModelConverterX.UI;

/// <summary>
/// Tool window that keeps a secondary point in three linked forms relative to a reference point.
/// </summary>
public class CoordinateConverterForm : FormMemory
{
    /// <summary>
    /// Names the group of fields whose current values are taken as input. The other two groups of
    /// secondary fields are recomputed from it.
    /// </summary>
    private enum UpdateSource
    {
        LatLonAlt,
        FlatXyz,
        GeocentricXyz
    }

    private readonly CoordinateConverter _coordinateConverter;
    private GroupBox groupBox1;
    private Label label2;
    private NumericUpDown txtLonRef;
    private Label label1;
    private NumericUpDown txtLatRef;
    private GroupBox groupBox2;
    private Label label3;
    private NumericUpDown txtLonPos;
    private Label label4;
    private NumericUpDown txtLatPos;
    private Label label5;
    private NumericUpDown txtYFlat;
    private Label label6;
    private NumericUpDown txtXFlat;
    private Label label9;
    private NumericUpDown txtZGeoc;
    private Label label7;
    private NumericUpDown txtYGeoc;
    private Label label8;
    private NumericUpDown txtXGeoc;
    private Label label10;
    private NumericUpDown txtAltRef;
    private Label label11;
    private NumericUpDown txtAltPos;
    private Label label13;
    private Label label12;

    private IContainer components = null;

    /// <summary>
    /// The two numbers are passed to FormMemory; the form's own ClientSize comes from
    /// InitializeComponent.
    /// </summary>
    public CoordinateConverterForm() : base(614, 255)
    {
        InitializeComponent();
        // This must be assigned before SetDefaults. The first value assignment there already runs
        // a handler that calls UpdateCoordinates, which uses this converter.
        _coordinateConverter = new CoordinateConverter();
        SetDefaults();
    }

    private void SetDefaults()
    {
        // Each assignment that changes a value raises ValueChanged, because the designer has
        // already attached the handlers, so every line recalculates all fields once.
        var lastLatitude = Convert.ToDecimal(ModelConverterXUISettings.Default.LastLatitude);
        var lastLongitude = Convert.ToDecimal(ModelConverterXUISettings.Default.LastLongitude);
        var lastAltitude = Convert.ToDecimal(ModelConverterXUISettings.Default.LastAltitude);
        // The locals matter here. Setting txtLatRef runs UpdateCoordinates, which saves the
        // secondary fields, not yet loaded, over LastLatitude, LastLongitude and LastAltitude.
        // Reading the settings after this point would return those values instead.
        txtLatRef.Value = lastLatitude;
        txtLonRef.Value = lastLongitude;
        txtAltRef.Value = lastAltitude;

        // Reference and secondary start equal, so flat and geocentric offsets begin at zero.
        txtLatPos.Value = lastLatitude;
        txtLonPos.Value = lastLongitude;
        txtAltPos.Value = lastAltitude;
    }

    /// <summary>
    /// Reads the chosen group and the reference point, derives the secondary point and its two
    /// offsets, writes all eight secondary fields and saves the point. The reference fields are
    /// only read here, never written.
    /// </summary>
    private void UpdateCoordinates(UpdateSource updateFrom)
    {
        // Unhooks every ValueChanged handler so that writing the result fields below does not
        // raise those handlers again and start a recursive update.
        DisableValueChanged();
        try
        {

        // Vector3D holds longitude in X, latitude in Y and altitude in Z, the reverse of the
        // on-screen order.
        var referencePoint = new Vector3D(
            Convert.ToDouble(txtLonRef.Value),
            Convert.ToDouble(txtLatRef.Value),
            Convert.ToDouble(txtAltRef.Value)
        );

        Vector3D point;
        Vector3D relativeFlatXyz;
        Vector3D relativeGeocentric;

        if (updateFrom == UpdateSource.LatLonAlt)
        {
            point = new Vector3D(
                Convert.ToDouble(txtLonPos.Value),
                Convert.ToDouble(txtLatPos.Value),
                Convert.ToDouble(txtAltPos.Value)
            );
            // Both offsets come from the same input point. In this branch, the latitude, longitude
            // and altitude fields are written back with the values they were read from.
            relativeFlatXyz = _coordinateConverter.LatLongWGS84toFlatEarthXYZ(point, referencePoint);
            relativeGeocentric =
                _coordinateConverter.LatLongWGS84toRelativeGeoCentricXYZ(point, referencePoint);
        }

        else if (updateFrom == UpdateSource.FlatXyz)
        {
            // Flat-earth input has no altitude field, so Z is always zero; editing X or Y drops
            // the secondary point's altitude through the round trip.
            relativeFlatXyz =
                new Vector3D(Convert.ToDouble(txtXFlat.Value), Convert.ToDouble(txtYFlat.Value), 0d);
            // The geocentric offset is then taken from this derived point, not from the flat
            // input, so both offset groups describe the same position.
            point = _coordinateConverter.FlatEarthXYZtoLatLongWGS84(relativeFlatXyz, referencePoint);
            relativeGeocentric =
                _coordinateConverter.LatLongWGS84toRelativeGeoCentricXYZ(point, referencePoint);
        }

        else
        {
            relativeGeocentric = new Vector3D(
                Convert.ToDouble(txtXGeoc.Value),
                Convert.ToDouble(txtYGeoc.Value),
                Convert.ToDouble(txtZGeoc.Value)
            );
            point = _coordinateConverter.RelativeGeoCentricXYZtoLatLongWGS84(relativeGeocentric, referencePoint);
            // Flat X and Y are recomputed from the derived point, so after a geocentric edit the
            // flat fields show the horizontal offset of the new position.
            relativeFlatXyz = _coordinateConverter.LatLongWGS84toFlatEarthXYZ(point, referencePoint);
        }

        // Setting Value outside a control's Minimum/Maximum throws; a result such as latitude
        // beyond ±90 or an altitude outside -1000..10000 metres cannot be shown.
        txtLonPos.Value = Convert.ToDecimal(point.X);
        txtLatPos.Value = Convert.ToDecimal(point.Y);
        txtAltPos.Value = Convert.ToDecimal(point.Z);

        // Only X and Y of the flat offset have fields, so relativeFlatXyz.Z is computed but not
        // shown. Convert.ToDecimal throws OverflowException for a NaN or infinite result before
        // any range check.
        txtXFlat.Value = Convert.ToDecimal(relativeFlatXyz.X);
        txtYFlat.Value = Convert.ToDecimal(relativeFlatXyz.Y);

        txtXGeoc.Value = Convert.ToDecimal(relativeGeocentric.X);
        txtYGeoc.Value = Convert.ToDecimal(relativeGeocentric.Y);
        txtZGeoc.Value = Convert.ToDecimal(relativeGeocentric.Z);

        // Only the secondary point is saved, and SetDefaults loads it into the reference fields as
        // well, so both points start identical next session.
        ModelConverterXUISettings.Default.LastLongitude = point.X;
        ModelConverterXUISettings.Default.LastLatitude = point.Y;
        ModelConverterXUISettings.Default.LastAltitude = point.Z;

        }
        finally
        {
            // Handlers are re-attached here even when an exception is thrown above, so the form
            // keeps recalculating.
            EnableValueChanged();
        }
    }

    /// <summary>
    /// Edits to the reference point always recompute from the secondary lat/lon/alt, keeping that
    /// position fixed and moving the offsets.
    /// </summary>
    private void txtLatRef_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.LatLonAlt);
    }

    private void txtLonRef_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.LatLonAlt);
    }

    private void txtLatPos_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.LatLonAlt);
    }

    private void txtLonPos_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.LatLonAlt);
    }

    private void txtAltRef_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.LatLonAlt);
    }

    private void txtAltPos_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.LatLonAlt);
    }

    /// <summary>
    /// Flat and geocentric edits each keep their own inputs as the source and derive the other two
    /// forms from them.
    /// </summary>
    private void txtXFlat_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.FlatXyz);
    }

    private void txtYFlat_ValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.FlatXyz);
    }

    private void TxtXGeocentricValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.GeocentricXyz);
    }

    private void TxtYGeocentricValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.GeocentricXyz);
    }

    private void TxtZGeocentricValueChanged(object sender, EventArgs e)
    {
        UpdateCoordinates(UpdateSource.GeocentricXyz);
    }

    /// <summary>
    /// Removing a handler that is not attached does nothing, so a repeated call here has no further
    /// effect.
    /// </summary>
    private void DisableValueChanged()
    {
        // This list must match EnableValueChanged and the designer wiring exactly; a handler
        // missed here recurses, and one missed there stays dead.
        txtLatRef.ValueChanged -= txtLatRef_ValueChanged;
        txtLonRef.ValueChanged -= txtLonRef_ValueChanged;
        txtAltRef.ValueChanged -= txtAltRef_ValueChanged;
        txtLatPos.ValueChanged -= txtLatPos_ValueChanged;
        txtLonPos.ValueChanged -= txtLonPos_ValueChanged;
        txtAltPos.ValueChanged -= txtAltPos_ValueChanged;
        txtXFlat.ValueChanged -= txtXFlat_ValueChanged;
        txtYFlat.ValueChanged -= txtYFlat_ValueChanged;
        txtXGeoc.ValueChanged -= TxtXGeocentricValueChanged;
        txtYGeoc.ValueChanged -= TxtYGeocentricValueChanged;
        txtZGeoc.ValueChanged -= TxtZGeocentricValueChanged;
    }

    /// <summary>
    /// Adding is not idempotent. A second call without a DisableValueChanged in between attaches
    /// each handler twice, and one edit then runs UpdateCoordinates twice.
    /// </summary>
    private void EnableValueChanged()
    {
        txtLatRef.ValueChanged += txtLatRef_ValueChanged;
        txtLonRef.ValueChanged += txtLonRef_ValueChanged;
        txtAltRef.ValueChanged += txtAltRef_ValueChanged;
        txtLatPos.ValueChanged += txtLatPos_ValueChanged;
        txtLonPos.ValueChanged += txtLonPos_ValueChanged;
        txtAltPos.ValueChanged += txtAltPos_ValueChanged;
        txtXFlat.ValueChanged += txtXFlat_ValueChanged;
        txtYFlat.ValueChanged += txtYFlat_ValueChanged;
        txtXGeoc.ValueChanged += TxtXGeocentricValueChanged;
        txtYGeoc.ValueChanged += TxtYGeocentricValueChanged;
        txtZGeoc.ValueChanged += TxtZGeocentricValueChanged;
    }

    /// <summary>
    /// components is disposed only when it is non-null and the call comes from Dispose rather than
    /// a finalizer. The base call releases the form and its child controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Designer layout: each NumericUpDown gets its range, its decimal places and its ValueChanged
    /// handler here, which is the wiring that DisableValueChanged and EnableValueChanged toggle. In
    /// the decimal(int[]) constructors, a fourth element of int.MinValue sets the sign bit, so {
    /// 90, 0, 0, int.MinValue } is -90. Latitude, longitude and altitude fields allow 9 decimal
    /// places, while offset fields allow 3 within ±100000000.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(CoordinateConverterForm));
        groupBox1 = new GroupBox();
        label10 = new Label();
        txtAltRef = new NumericUpDown();
        label2 = new Label();
        txtLonRef = new NumericUpDown();
        label1 = new Label();
        txtLatRef = new NumericUpDown();
        groupBox2 = new GroupBox();
        label13 = new Label();
        label12 = new Label();
        label11 = new Label();
        txtAltPos = new NumericUpDown();
        label9 = new Label();
        txtZGeoc = new NumericUpDown();
        label7 = new Label();
        txtYGeoc = new NumericUpDown();
        label8 = new Label();
        txtXGeoc = new NumericUpDown();
        label5 = new Label();
        txtYFlat = new NumericUpDown();
        label6 = new Label();
        txtXFlat = new NumericUpDown();
        label3 = new Label();
        txtLonPos = new NumericUpDown();
        label4 = new Label();
        txtLatPos = new NumericUpDown();
        groupBox1.SuspendLayout();
        ((ISupportInitialize)txtAltRef).BeginInit();
        ((ISupportInitialize)txtLonRef).BeginInit();
        ((ISupportInitialize)txtLatRef).BeginInit();
        groupBox2.SuspendLayout();
        ((ISupportInitialize)txtAltPos).BeginInit();
        ((ISupportInitialize)txtZGeoc).BeginInit();
        ((ISupportInitialize)txtYGeoc).BeginInit();
        ((ISupportInitialize)txtXGeoc).BeginInit();
        ((ISupportInitialize)txtYFlat).BeginInit();
        ((ISupportInitialize)txtXFlat).BeginInit();
        ((ISupportInitialize)txtLonPos).BeginInit();
        ((ISupportInitialize)txtLatPos).BeginInit();
        SuspendLayout();
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(label10);
        groupBox1.Controls.Add(txtAltRef);
        groupBox1.Controls.Add(label2);
        groupBox1.Controls.Add(txtLonRef);
        groupBox1.Controls.Add(label1);
        groupBox1.Controls.Add(txtLatRef);
        groupBox1.Location = new System.Drawing.Point(12, 12);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new System.Drawing.Size(574, 57);
        groupBox1.TabIndex = 0;
        groupBox1.TabStop = false;
        groupBox1.Text = "Reference point";
        // 
        // label10
        // 
        label10.AutoSize = true;
        label10.Location = new System.Drawing.Point(395, 23);
        label10.Name = "label10";
        label10.Size = new System.Drawing.Size(45, 13);
        label10.TabIndex = 5;
        label10.Text = "Altitude:";
        // 
        // txtAltRef
        // 
        txtAltRef.DecimalPlaces = 9;
        txtAltRef.Location = new System.Drawing.Point(473, 21);
        txtAltRef.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        txtAltRef.Minimum = new decimal(new int[] { 1000, 0, 0, int.MinValue });
        txtAltRef.Name = "txtAltRef";
        txtAltRef.Size = new System.Drawing.Size(95, 20);
        txtAltRef.TabIndex = 4;
        txtAltRef.ValueChanged += txtAltRef_ValueChanged;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new System.Drawing.Point(200, 21);
        label2.Name = "label2";
        label2.Size = new System.Drawing.Size(57, 13);
        label2.TabIndex = 3;
        label2.Text = "Longitude:";
        // 
        // txtLonRef
        // 
        txtLonRef.DecimalPlaces = 9;
        txtLonRef.Location = new System.Drawing.Point(278, 19);
        txtLonRef.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
        txtLonRef.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
        txtLonRef.Name = "txtLonRef";
        txtLonRef.Size = new System.Drawing.Size(95, 20);
        txtLonRef.TabIndex = 2;
        txtLonRef.ValueChanged += txtLonRef_ValueChanged;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(6, 21);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(48, 13);
        label1.TabIndex = 1;
        label1.Text = "Latitude:";
        // 
        // txtLatRef
        // 
        txtLatRef.DecimalPlaces = 9;
        txtLatRef.Location = new System.Drawing.Point(84, 19);
        txtLatRef.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
        txtLatRef.Minimum = new decimal(new int[] { 90, 0, 0, int.MinValue });
        txtLatRef.Name = "txtLatRef";
        txtLatRef.Size = new System.Drawing.Size(95, 20);
        txtLatRef.TabIndex = 0;
        txtLatRef.ValueChanged += txtLatRef_ValueChanged;
        // 
        // groupBox2
        // 
        groupBox2.Controls.Add(label13);
        groupBox2.Controls.Add(label12);
        groupBox2.Controls.Add(label11);
        groupBox2.Controls.Add(txtAltPos);
        groupBox2.Controls.Add(label9);
        groupBox2.Controls.Add(txtZGeoc);
        groupBox2.Controls.Add(label7);
        groupBox2.Controls.Add(txtYGeoc);
        groupBox2.Controls.Add(label8);
        groupBox2.Controls.Add(txtXGeoc);
        groupBox2.Controls.Add(label5);
        groupBox2.Controls.Add(txtYFlat);
        groupBox2.Controls.Add(label6);
        groupBox2.Controls.Add(txtXFlat);
        groupBox2.Controls.Add(label3);
        groupBox2.Controls.Add(txtLonPos);
        groupBox2.Controls.Add(label4);
        groupBox2.Controls.Add(txtLatPos);
        groupBox2.Location = new System.Drawing.Point(12, 75);
        groupBox2.Name = "groupBox2";
        groupBox2.Size = new System.Drawing.Size(574, 130);
        groupBox2.TabIndex = 4;
        groupBox2.TabStop = false;
        groupBox2.Text = "Secondary point";
        // 
        // label13
        // 
        label13.AutoSize = true;
        label13.Location = new System.Drawing.Point(410, 78);
        label13.Name = "label13";
        label13.Size = new System.Drawing.Size(70, 13);
        label13.TabIndex = 17;
        label13.Text = "are in meters!";
        // 
        // label12
        // 
        label12.AutoSize = true;
        label12.Location = new System.Drawing.Point(410, 62);
        label12.Name = "label12";
        label12.Size = new System.Drawing.Size(129, 13);
        label12.TabIndex = 16;
        label12.Text = "All distances and altitudes";
        // 
        // label11
        // 
        label11.AutoSize = true;
        label11.Location = new System.Drawing.Point(395, 21);
        label11.Name = "label11";
        label11.Size = new System.Drawing.Size(45, 13);
        label11.TabIndex = 15;
        label11.Text = "Altitude:";
        // 
        // txtAltPos
        // 
        txtAltPos.DecimalPlaces = 9;
        txtAltPos.Location = new System.Drawing.Point(473, 19);
        txtAltPos.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        txtAltPos.Minimum = new decimal(new int[] { 1000, 0, 0, int.MinValue });
        txtAltPos.Name = "txtAltPos";
        txtAltPos.Size = new System.Drawing.Size(95, 20);
        txtAltPos.TabIndex = 14;
        txtAltPos.ValueChanged += txtAltPos_ValueChanged;
        // 
        // label9
        // 
        label9.AutoSize = true;
        label9.Location = new System.Drawing.Point(200, 99);
        label9.Name = "label9";
        label9.Size = new System.Drawing.Size(72, 13);
        label9.TabIndex = 13;
        label9.Text = "Geocentric Z:";
        // 
        // txtZGeoc
        // 
        txtZGeoc.DecimalPlaces = 3;
        txtZGeoc.Location = new System.Drawing.Point(278, 97);
        txtZGeoc.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
        txtZGeoc.Minimum = new decimal(new int[] { 100000000, 0, 0, int.MinValue });
        txtZGeoc.Name = "txtZGeoc";
        txtZGeoc.Size = new System.Drawing.Size(95, 20);
        txtZGeoc.TabIndex = 12;
        txtZGeoc.ValueChanged += TxtZGeocentricValueChanged;
        // 
        // label7
        // 
        label7.AutoSize = true;
        label7.Location = new System.Drawing.Point(200, 73);
        label7.Name = "label7";
        label7.Size = new System.Drawing.Size(72, 13);
        label7.TabIndex = 11;
        label7.Text = "Geocentric Y:";
        // 
        // txtYGeoc
        // 
        txtYGeoc.DecimalPlaces = 3;
        txtYGeoc.Location = new System.Drawing.Point(278, 71);
        txtYGeoc.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
        txtYGeoc.Minimum = new decimal(new int[] { 100000000, 0, 0, int.MinValue });
        txtYGeoc.Name = "txtYGeoc";
        txtYGeoc.Size = new System.Drawing.Size(95, 20);
        txtYGeoc.TabIndex = 10;
        txtYGeoc.ValueChanged += TxtYGeocentricValueChanged;
        // 
        // label8
        // 
        label8.AutoSize = true;
        label8.Location = new System.Drawing.Point(6, 73);
        label8.Name = "label8";
        label8.Size = new System.Drawing.Size(72, 13);
        label8.TabIndex = 9;
        label8.Text = "Geocentric X:";
        // 
        // txtXGeoc
        // 
        txtXGeoc.DecimalPlaces = 3;
        txtXGeoc.Location = new System.Drawing.Point(84, 71);
        txtXGeoc.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
        txtXGeoc.Minimum = new decimal(new int[] { 100000000, 0, 0, int.MinValue });
        txtXGeoc.Name = "txtXGeoc";
        txtXGeoc.Size = new System.Drawing.Size(95, 20);
        txtXGeoc.TabIndex = 8;
        txtXGeoc.ValueChanged += TxtXGeocentricValueChanged;
        // 
        // label5
        // 
        label5.AutoSize = true;
        label5.Location = new System.Drawing.Point(200, 47);
        label5.Name = "label5";
        label5.Size = new System.Drawing.Size(64, 13);
        label5.TabIndex = 7;
        label5.Text = "Flat earth Y:";
        // 
        // txtYFlat
        // 
        txtYFlat.DecimalPlaces = 3;
        txtYFlat.Location = new System.Drawing.Point(278, 45);
        txtYFlat.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
        txtYFlat.Minimum = new decimal(new int[] { 100000000, 0, 0, int.MinValue });
        txtYFlat.Name = "txtYFlat";
        txtYFlat.Size = new System.Drawing.Size(95, 20);
        txtYFlat.TabIndex = 6;
        txtYFlat.ValueChanged += txtYFlat_ValueChanged;
        // 
        // label6
        // 
        label6.AutoSize = true;
        label6.Location = new System.Drawing.Point(6, 47);
        label6.Name = "label6";
        label6.Size = new System.Drawing.Size(64, 13);
        label6.TabIndex = 5;
        label6.Text = "Flat earth X:";
        // 
        // txtXFlat
        // 
        txtXFlat.DecimalPlaces = 3;
        txtXFlat.Location = new System.Drawing.Point(84, 45);
        txtXFlat.Maximum = new decimal(new int[] { 100000000, 0, 0, 0 });
        txtXFlat.Minimum = new decimal(new int[] { 100000000, 0, 0, int.MinValue });
        txtXFlat.Name = "txtXFlat";
        txtXFlat.Size = new System.Drawing.Size(95, 20);
        txtXFlat.TabIndex = 4;
        txtXFlat.ValueChanged += txtXFlat_ValueChanged;
        // 
        // label3
        // 
        label3.AutoSize = true;
        label3.Location = new System.Drawing.Point(200, 21);
        label3.Name = "label3";
        label3.Size = new System.Drawing.Size(57, 13);
        label3.TabIndex = 3;
        label3.Text = "Longitude:";
        // 
        // txtLonPos
        // 
        txtLonPos.DecimalPlaces = 9;
        txtLonPos.Location = new System.Drawing.Point(278, 19);
        txtLonPos.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
        txtLonPos.Minimum = new decimal(new int[] { 180, 0, 0, int.MinValue });
        txtLonPos.Name = "txtLonPos";
        txtLonPos.Size = new System.Drawing.Size(95, 20);
        txtLonPos.TabIndex = 2;
        txtLonPos.ValueChanged += txtLonPos_ValueChanged;
        // 
        // label4
        // 
        label4.AutoSize = true;
        label4.Location = new System.Drawing.Point(6, 21);
        label4.Name = "label4";
        label4.Size = new System.Drawing.Size(48, 13);
        label4.TabIndex = 1;
        label4.Text = "Latitude:";
        // 
        // txtLatPos
        // 
        txtLatPos.DecimalPlaces = 9;
        txtLatPos.Location = new System.Drawing.Point(84, 19);
        txtLatPos.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
        txtLatPos.Minimum = new decimal(new int[] { 90, 0, 0, int.MinValue });
        txtLatPos.Name = "txtLatPos";
        txtLatPos.Size = new System.Drawing.Size(95, 20);
        txtLatPos.TabIndex = 0;
        txtLatPos.ValueChanged += txtLatPos_ValueChanged;
        // 
        // CoordinateConverterForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        ClientSize = new System.Drawing.Size(598, 216);
        Controls.Add(groupBox2);
        Controls.Add(groupBox1);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        Name = "CoordinateConverterForm";
        Text = "Coordinate Converter";
        groupBox1.ResumeLayout(false);
        groupBox1.PerformLayout();
        ((ISupportInitialize)txtAltRef).EndInit();
        ((ISupportInitialize)txtLonRef).EndInit();
        ((ISupportInitialize)txtLatRef).EndInit();
        groupBox2.ResumeLayout(false);
        groupBox2.PerformLayout();
        ((ISupportInitialize)txtAltPos).EndInit();
        ((ISupportInitialize)txtZGeoc).EndInit();
        ((ISupportInitialize)txtYGeoc).EndInit();
        ((ISupportInitialize)txtXGeoc).EndInit();
        ((ISupportInitialize)txtYFlat).EndInit();
        ((ISupportInitialize)txtXFlat).EndInit();
        ((ISupportInitialize)txtLonPos).EndInit();
        ((ISupportInitialize)txtLatPos).EndInit();
        ResumeLayout(false);
    }

    #endregion
}
