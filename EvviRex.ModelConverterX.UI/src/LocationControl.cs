/*
 * A WinForms user control that edits the placement of the scenery's active object model and keeps
 * a list of named locations in a settings string. The placement covers latitude, longitude,
 * altitude, heading, scale and the AGL flag. Changing a numeric field or the AGL box calls
 * UpdatePlacementObject, which writes every field into the active model's first placement, raises
 * PlacementChanged and saves the last position to settings. Scenery, object and placement
 * notifications arrive through the EventDistributor and refresh the fields, with the field
 * handlers detached so that filling them does not write back. Named locations are stored as
 * "name;lat;lon;alt;hdg;scale" records joined by '|', and the combo box lists them after one blank
 * entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;

namespace EvviRex.ModelConverterX.UI
{
    public partial class LocationControl : UserControl, ITransmitPlacementChanged, IReceivePlacementChanged,
        IReceiveSceneryChanged, IReceiveObjectChanged
    {
        /// <summary>
        /// Null until SetScenery or OnSceneryChanged supplies one; every path that writes a
        /// placement checks it first.
        /// </summary>
        private Scenery _scenery;
        private bool _requireAbsoluteAltitude;
        public event PlacementChanged PlacementChanged;

        /// <summary>
        /// Hidden from designer serialization. Setting it true shows the warning label in place of
        /// the AGL checkbox, but the hidden checkbox's Checked value is still written to the
        /// placement.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RequireAbsoluteAltitude
        {
            get => _requireAbsoluteAltitude;
            set
            {
                _requireAbsoluteAltitude = value;
                lblAltWarning.Visible = _requireAbsoluteAltitude;
                chkAltAGL.Visible = !_requireAbsoluteAltitude;
            }
        }

        public LocationControl()
        {
            InitializeComponent();
            // Limits must be widened before the saved values are restored, because a NumericUpDown
            // starts at 0 to 100 and would throw on a negative latitude or an altitude above 100.
            // These Value writes fire ValueChanged, but _scenery is still null, so
            // UpdatePlacementObject returns at once.
            SetNumericLimits();
            FillComboList();

            txtLat.Value = Convert.ToDecimal(ModelConverterXUISettings.Default.LastLatitude);
            txtLon.Value = Convert.ToDecimal(ModelConverterXUISettings.Default.LastLongitude);
            txtAlt.Value = Convert.ToDecimal(ModelConverterXUISettings.Default.LastAltitude);
            txtHdg.Value = Convert.ToDecimal(ModelConverterXUISettings.Default.LastHeading);

            EventDistributor.Instance.RegisterComponent(this);
            // the finalizer below never runs while the distributor holds the control
            Disposed += (_, _) => EventDistributor.Instance.UnRegisterComponent(this);
        }

        ~LocationControl()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// These read the current field values, converted from decimal, not the stored placement.
        /// </summary>
        public double Longitude => Convert.ToDouble(txtLon.Value);
        public double Latitude => Convert.ToDouble(txtLat.Value);
        public double Altitude => Convert.ToDouble(txtAlt.Value);
        public double Heading => Convert.ToDouble(txtHdg.Value);

        public double Scale => Convert.ToDouble(txtScale.Value);

        /// <summary>
        /// Handlers are detached so that filling the fields neither edits the placement nor raises
        /// PlacementChanged. Note the argument order (heading before altitude). Name and scale are
        /// left alone, and values outside the limits throw.
        /// </summary>
        public void SetLocation(double lat, double lon, double hdg, double alt)
        {
            DisableTextboxValueChanged();

            txtLat.Value = Convert.ToDecimal(lat);
            txtLon.Value = Convert.ToDecimal(lon);
            txtAlt.Value = Convert.ToDecimal(alt);
            txtHdg.Value = Convert.ToDecimal(hdg);

            EnableTextboxValueChanged();
        }

        /// <summary>
        /// Unlike SetScenery, this only swaps the reference without refreshing the fields; a
        /// non-Scenery argument leaves _scenery null.
        /// </summary>
        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            _scenery = scenery as Scenery;
        }

        public void SetScenery(Scenery scenery)
        {
            _scenery = scenery;

            SetObject();
        }

        /// <summary>
        /// Events this control raised carry this as sender and are skipped, since the fields
        /// already hold those values.
        /// </summary>
        public void OnPlacementChanged(object placement, object sender)
        {
            if (sender != this)
            {
                UpdatePlacementForm();
            }
        }

        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            if (level == ObjectChangeLevel.NewObject)
            {
                SetObject();
            }
        }

        /// <summary>
        /// Gives a newly active model a placement at the last-used position from settings if it has
        /// none, then shows it. The model list must be non-empty for ActiveObjectModel to be used.
        /// </summary>
        private void SetObject()
        {
            if (_scenery != null && _scenery.ObjectModelList.Count > 0 && !_scenery.ActiveObjectModelHasPlacement)
            {
                var placement = new ObjectPlacement(ModelConverterXUISettings.Default.LastLatitude,
                    ModelConverterXUISettings.Default.LastLongitude, _scenery.ActiveObjectModel.Guid,
                    ObjectModel3DSettingsWrapper.DefaultImageComplexity)

                {
                    Altitude = ModelConverterXUISettings.Default.LastAltitude,
                    Heading = ModelConverterXUISettings.Default.LastHeading
                };

                _scenery.AddItem(placement);
                RaisePlacementChanged(placement);
            }

            UpdatePlacementForm();
        }

        private void RaisePlacementChanged(ObjectPlacement placement)
        {
            // Passing this as sender is what OnPlacementChanged compares against.
            PlacementChanged?.Invoke(placement, this);
        }

        /// <summary>
        /// Only the first placement of the active model is shown; with none, the fields keep their
        /// current values.
        /// </summary>
        private void UpdatePlacementForm()
        {
            if (_scenery?.ActiveObjectModelHasPlacement == true)
            {
                DisableTextboxValueChanged();

                var placement = _scenery.ActiveObjectModelFirstPlacement;

                txtLat.Value = Convert.ToDecimal(placement.Latitude);
                txtLon.Value = Convert.ToDecimal(placement.Longitude);
                txtAlt.Value = Convert.ToDecimal(placement.Altitude);
                txtHdg.Value = Convert.ToDecimal(placement.Heading);
                txtScale.Value = Convert.ToDecimal(placement.Scale);

                EnableTextboxValueChanged();
            }
        }

        /// <summary>
        /// All five numbers and the AGL flag are copied on every call, not just the field that
        /// changed. Scale is not saved to settings, so a new construction or SetObject restores
        /// position and heading only.
        /// </summary>
        private void UpdatePlacementObject()
        {
            if (_scenery == null)
            {
                return;
            }

            ObjectPlacement placement;

            if (_scenery.ActiveObjectModelHasPlacement)
            {
                placement = _scenery.ActiveObjectModelFirstPlacement;
            }
            else
            {
                // The zero coordinates are overwritten by the field values just below.
                placement = new ObjectPlacement(0, 0, _scenery.ActiveObjectModel.Guid);
                _scenery.AddItem(placement);
            }

            placement.Latitude = Convert.ToDouble(txtLat.Value);
            placement.Longitude = Convert.ToDouble(txtLon.Value);
            placement.Heading = Convert.ToDouble(txtHdg.Value);
            placement.Altitude = Convert.ToDouble(txtAlt.Value);
            placement.AltIsAgl = chkAltAGL.Checked;

            placement.Scale = Convert.ToDouble(txtScale.Value);
            RaisePlacementChanged(placement);

            ModelConverterXUISettings.Default.LastLongitude = placement.Longitude;
            ModelConverterXUISettings.Default.LastLatitude = placement.Latitude;
            ModelConverterXUISettings.Default.LastAltitude = placement.Altitude;
            ModelConverterXUISettings.Default.LastHeading = placement.Heading;
        }

        private void cmdShowMap_Click(object sender, EventArgs e)
        {
            var m = new MapForm(_scenery);
            m.Show();
        }

        private void cmdSaveLocation_Click(object sender, EventArgs e)
        {
            // The name is the key: an existing record is rewritten in place and keeps its
            // position, otherwise one is appended. Selecting the saved name afterwards can fire
            // SelectedIndexChanged and reload the same values.
            if (ContainsNamedLocation(txtName.Text))
            {
                UpdateNamedLocation(txtName.Text, txtLat.Value, txtLon.Value, txtAlt.Value, txtHdg.Value, txtScale.Value);
            }
            else
            {
                AddNamedLocation(txtName.Text, txtLat.Value, txtLon.Value, txtAlt.Value, txtHdg.Value, txtScale.Value);
            }

            FillComboList(txtName.Text);
        }

        private void cmdDeleteLocation_Click(object sender, EventArgs e)
        {
            // RemoveNamedLocation rebuilds the combo with the blank entry selected.
            if (ContainsNamedLocation(txtName.Text))
            {
                RemoveNamedLocation(txtName.Text);

                txtName.Text = string.Empty;
            }
        }

        private void txtLat_ValueChanged(object sender, EventArgs e)
        {
            UpdatePlacementObject();
        }

        private void txtLon_ValueChanged(object sender, EventArgs e)
        {
            UpdatePlacementObject();
        }

        private void txtAlt_ValueChanged(object sender, EventArgs e)
        {
            UpdatePlacementObject();
        }

        private void txtHdg_ValueChanged(object sender, EventArgs e)
        {
            UpdatePlacementObject();
        }

        private void txtScale_ValueChanged(object sender, EventArgs e)
        {
            UpdatePlacementObject();
        }

        /// <summary>
        /// Matching on name plus ';' keeps "Home" from matching a "Homestead;…" record.
        /// </summary>
        private static bool ContainsNamedLocation(string name)
        {
            var locations = ModelConverterXUISettings.Default.LocationList.Split('|');

            foreach (var location in locations)
            {
                if (location.StartsWith(name + ";"))
                {
                    return true;
                }
            }

            return false;
        }

        private static void UpdateNamedLocation(string name, decimal lat, decimal lon, decimal alt, decimal hdg, decimal scale)
        {
            var locations = ModelConverterXUISettings.Default.LocationList.Split('|');
            var storedArray = string.Empty;

            foreach (var location in locations)
            {
                string updated = location;

                if (location.StartsWith(name + ";"))
                {
                    // Decimals are formatted with the current culture, and the selection handler
                    // parses them with the same culture. For example, 52.5 is written "52,5" where
                    // ',' is the decimal mark.
                    updated = $"{name};{lat};{lon};{alt};{hdg};{scale}";
                }

                if (storedArray.Length > 0)
                {
                    storedArray += "|";
                }
                storedArray += updated;
            }

            ModelConverterXUISettings.Default.LocationList = storedArray;
        }

        private static void AddNamedLocation(string name, decimal lat, decimal lon, decimal alt, decimal hdg, decimal scale)
        {
            string storeMe = $"{name};{lat};{lon};{alt};{hdg};{scale}";

            // The separator goes in only when the list is non-empty, so the first record has no
            // leading '|'.
            if (ModelConverterXUISettings.Default.LocationList.Length > 0)
            {
                ModelConverterXUISettings.Default.LocationList += "|";
            }

            ModelConverterXUISettings.Default.LocationList += storeMe;
        }

        private void RemoveNamedLocation(string name)
        {
            // Going through ParseLocations drops empty and blank segments from the rewritten
            // string, which UpdateNamedLocation does not do.
            var locations = ParseLocations();

            var storedArray = string.Empty;
            foreach (var location in locations)
            {
                if (!location.StartsWith(name + ";"))
                {
                    if (storedArray.Length > 0)
                    {
                        storedArray += "|";
                    }
                    storedArray += location;
                }
            }

            ModelConverterXUISettings.Default.LocationList = storedArray;
            FillComboList();
        }

        private void FillComboList(string select = "")
        {
            var locations = ParseLocations();

            cmbLocations.Items.Clear();
            // The blank entry at index 0 shifts every record by one: combo index i is parsed
            // record i-1. The default select "" picks the blank entry.
            cmbLocations.Items.Add(string.Empty);

            foreach (var location in locations)
            {
                var v = location.Trim().Split(';');
                cmbLocations.Items.Add(v[0]);
            }

            cmbLocations.SelectedItem = select;
        }

        /// <summary>
        /// Scale keeps a minimum of 0 and starts at 1.
        /// </summary>
        private void SetNumericLimits()
        {
            txtLat.Value = 0;
            txtLat.Minimum = -90;
            txtLat.Maximum = 90;
            txtLon.Value = 0;
            txtLon.Minimum = -180;
            txtLon.Maximum = 180;
            txtAlt.Value = 0;
            txtAlt.Minimum = -100;
            txtAlt.Maximum = 10000;
            txtHdg.Value = 0;
            txtHdg.Minimum = -360;
            txtHdg.Maximum = 360;
            txtScale.Value = 1;
            txtScale.Minimum = 0;
            txtScale.Maximum = 100000;
        }

        /// <summary>
        /// Trimmed, non-empty records in stored order; this order must match the combo entries for
        /// the index offset to hold.
        /// </summary>
        private static List<string> ParseLocations()
        {
            var locationsToBeParsed = new List<string>();
            var locations =
                ModelConverterXUISettings.Default.LocationList.Split('|', StringSplitOptions.RemoveEmptyEntries);

            foreach (var location in locations)
            {
                var trimmed = location.Trim();
                if (trimmed.Length > 0)
                {
                    locationsToBeParsed.Add(trimmed);
                }
            }

            return locationsToBeParsed;
        }

        private void cmbLocations_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The blank entry has length 0 and is skipped. Otherwise, "Home;52.1;4.3;10;90;1" at
            // combo index 1 comes from parsed record 0 and gives name Home, lat 52.1, lon 4.3, alt
            // 10, heading 90, scale 1.
            if (cmbLocations.SelectedItem?.ToString().Length > 0)
            {
                var parsedLocations = ParseLocations();

                var items = parsedLocations[cmbLocations.SelectedIndex - 1].Split(';');

                DisableTextboxValueChanged();

                txtName.Text = items[0];
                txtLat.Value = Convert.ToDecimal(items[1]);
                txtLon.Value = Convert.ToDecimal(items[2]);
                txtAlt.Value = Convert.ToDecimal(items[3]);
                txtHdg.Value = Convert.ToDecimal(items[4]);
                txtScale.Value = Convert.ToDecimal(items[5]);

                EnableTextboxValueChanged();

                // One explicit update after all fields are set replaces the five separate handler
                // calls.
                UpdatePlacementObject();
            }
        }

        /// <summary>
        /// Must be paired with EnableTextboxValueChanged; enabling without a prior disable attaches
        /// each handler twice, so every change would run UpdatePlacementObject twice.
        /// </summary>
        private void DisableTextboxValueChanged()
        {
            txtLat.ValueChanged -= txtLat_ValueChanged;
            txtLon.ValueChanged -= txtLon_ValueChanged;
            txtHdg.ValueChanged -= txtHdg_ValueChanged;
            txtAlt.ValueChanged -= txtAlt_ValueChanged;
            txtScale.ValueChanged -= txtScale_ValueChanged;
        }

        private void EnableTextboxValueChanged()
        {
            txtLat.ValueChanged += txtLat_ValueChanged;
            txtLon.ValueChanged += txtLon_ValueChanged;
            txtHdg.ValueChanged += txtHdg_ValueChanged;
            txtAlt.ValueChanged += txtAlt_ValueChanged;
            txtScale.ValueChanged += txtScale_ValueChanged;
        }

        /// <summary>
        /// The checkbox handler is never detached during programmatic fills, and toggling it
        /// rewrites the whole placement from the fields.
        /// </summary>
        private void ChkAltAglCheckedChanged(object sender, EventArgs e)
        {
            UpdatePlacementObject();
        }
    }
}
