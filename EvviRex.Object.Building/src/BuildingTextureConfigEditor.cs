/*
 * Runs a Windows Forms editor for a texture configuration. Textures are grouped by name and listed
 * on the left. The selected texture's image segment is shown with rectangular regions that the
 * user draws or removes with the mouse. A property grid edits the texture's values, and a panel
 * colours three grids by how often a mapping is possible. The list selection handler sets
 * _currentBuildingTexture and loads its image, and the paint and mouse handlers then read that
 * texture, the edit mode and the two mouse positions. Every change to the regions or properties
 * ends by invalidating both picture boxes so they repaint from the shared state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Texture.Reader;
using EvviRex.Utils;
using Drawing2D = System.Drawing.Drawing2D;

namespace EvviRex.Object.Building;

/// <summary>
/// Holds one configuration and at most one current texture at a time; all regions are stored on the
/// current texture in normalised image coordinates.
/// </summary>
public class BuildingTextureConfigEditor : FormMemory {
    /// <summary>
    /// Columns and rows of each quality chart; NumTileX also serves as the unscaled tile width.
    /// </summary>
    private const int NumTileX = 16;
    private const int NumTileY = 8;

    /// <summary>
    /// Replaced as a whole by New and Load; its dictionary keys become the list's group headers.
    /// </summary>
    private TextureConfiguration _textureConfig;
    /// <summary>
    /// The texture whose image, regions and charts are shown; null when nothing is selected, which
    /// the paint and mouse handlers check before drawing or editing.
    /// </summary>
    private BuildingTexture _currentBuildingTexture;
    /// <summary>
    /// Decoded full image of _currentTexturePath, kept so that property edits can cut a new segment
    /// without reading the file again.
    /// </summary>
    private ITextureImage _currentTextureImage;
    private string _currentTexturePath;

    /// <summary>
    /// Starts as None, the enum default, and is switched only by the Add Semantic and Remove
    /// Semantic buttons.
    /// </summary>
    private WindowEditMode _editMode;
    /// <summary>
    /// Pixel position in picWindows where the current drag began.
    /// </summary>
    private Point _mouseDownLocation;
    /// <summary>
    /// Last pixel position seen by MouseMove, updated whether or not a button is held.
    /// </summary>
    private Point _mouseDragLocation;

    /// <summary>
    /// These defaults are replaced in the constructor with DPI-scaled sizes; the Y tile height of
    /// 12 matches the offsets in picQualityIndicator_Paint.
    /// </summary>
    private int _tileSizeX = NumTileX;
    private int _tileSizeY = 12;

    /// <summary>
    /// The order matters: tile sizes are set before any paint, and the semantic type box gets a
    /// selection before a region can be drawn, because PictureBoxToSemantic casts its selected
    /// item. The group name is set last; its TextChanged handler returns at once because nothing is
    /// selected yet.
    /// </summary>
    public BuildingTextureConfigEditor() {
        InitializeComponent();

        InitQualityTileSizes();
        FillSemanticTypes();

        _textureConfig = new TextureConfiguration();
        _currentTextureImage = null;
        _currentTexturePath = string.Empty;
        _currentBuildingTexture = null;
        UpdateTextureList();
        txtGroupName.Text = "group";
    }

    /// <summary>
    /// At a scale of 1.5, tiles become 24 by 18 pixels; at 1.0 they keep 16 by 12.
    /// </summary>
    private void InitQualityTileSizes() {
        float scale = DpiScaling.GetDpiScalingFactor(this);
        _tileSizeX = Convert.ToInt32(NumTileX * scale);
        _tileSizeY = Convert.ToInt32(12 * scale);
    }

    /// <summary>
    /// Lists every value of the enum, so a new semantic type appears here without changes; index 0
    /// makes the first value the default for drawn regions.
    /// </summary>
    private void FillSemanticTypes() {
        tlstiSemanticType.Items.Clear();
        foreach (TextureSemanticType semanticType in Enum.GetValues<TextureSemanticType>()) {
            tlstiSemanticType.Items.Add(semanticType);
        }

        tlstiSemanticType.SelectedIndex = 0;
    }

    /// <summary>
    /// Remove and Duplicate read SelectedItems[0], so they are enabled only with a selection. The
    /// two mode buttons show as pressed by their Checked state, and both are unchecked in None.
    /// </summary>
    private void UpdateEnabled() {
        cmdRemoveTexture.Enabled = lstTextures.SelectedIndices.Count > 0;
        cmdDuplicateTexture.Enabled = lstTextures.SelectedIndices.Count > 0;
        tlstiAddSemantic.Checked = _editMode == WindowEditMode.Draw;
        tlstiRemoveSemantic.Checked = _editMode == WindowEditMode.Remove;
    }

    /// <summary>
    /// Detach the handler first so that clearing and rebuilding the list does not raise selection
    /// events for items that are about to vanish.
    /// </summary>
    private void UpdateTextureList(BuildingTexture selected = null, bool quiet = false) {
        lstTextures.SelectedIndexChanged -= lstTextures_SelectedIndexChanged;
        // Clear also removes the columns, so the single column is added again on every rebuild.
        lstTextures.Clear();
        // Leave a few scaled pixels of margin so the single column does not produce a horizontal
        // scroll bar.
        lstTextures.Columns.Add("Header", lstTextures.Width - DpiScaling.GetScaledSize(this, 5));
        foreach (var kvp in _textureConfig.Textures) {
            // Each group name yields one ListViewGroup, and each texture's item stores the texture
            // object in Tag, which the selection, remove and duplicate handlers read back.
            var group = new ListViewGroup(kvp.Key);
            lstTextures.Groups.Add(group);
            foreach (BuildingTexture texture in kvp.Value) {
                var lvi = new ListViewItem {
                    Group = group,
                    Text = Path.GetFileName(texture.File),
                    Tag = texture
                };
                lstTextures.Items.Add(lvi);
            }
        }

        // This runs before any reselection; in the non-quiet case the selection handler below
        // updates the buttons again.
        UpdateEnabled();

        // With quiet, the handler is reattached only after the item has been reselected, so the
        // selection does not reload the texture or rewrite the group text box. Rewriting that box
        // would fire TextChanged and move the texture again. Without quiet, the selection below
        // goes through the handler and loads the texture.
        if (!quiet) {
            lstTextures.SelectedIndexChanged += lstTextures_SelectedIndexChanged;
        }

        // Without a texture to reselect, the property grid is cleared, because no list item stays
        // selected.
        if (selected == null) {
            pgdTextureConfig.SelectedObject = null;
        }
        else {
            foreach (ListViewItem lvi in lstTextures.Items) {
                // The match compares Tag with ==, so the object passed in must be the one held by
                // the configuration, as the add, duplicate and move handlers pass.
                if (lvi.Tag == selected) {
                    lvi.Selected = true;
                }
            }
        }

        if (quiet) {
            lstTextures.SelectedIndexChanged += lstTextures_SelectedIndexChanged;
        }
    }

    /// <summary>
    /// The old configuration is dropped without a prompt; the rebuilt list has no selection, so the
    /// property grid is cleared.
    /// </summary>
    private void CmdNewConfigClick(object sender, EventArgs e) {
        _textureConfig = new TextureConfiguration();
        UpdateTextureList();
    }

    /// <summary>
    /// Nothing is written unless the dialog returns OK.
    /// </summary>
    private void CmdSaveConfigClick(object sender, EventArgs e) {
        var sfd = new SaveFileDialog {
            Title = "Save building texture configuration",
            Filter = "Building Texture Configuration (*.bt2)|*.bt2"
        };
        if (sfd.ShowDialog() == DialogResult.OK) {
            _textureConfig.Save(sfd.FileName);
        }
    }

    /// <summary>
    /// The current texture is cleared so that the paint and mouse handlers stop using a texture
    /// from the previous configuration.
    /// </summary>
    private void CmdLoadConfigClick(object sender, EventArgs e) {
        var ofd = new OpenFileDialog {
            Title = "Load building texture configuration",
            Filter = "Building Texture Configuration (*.bt2)|*.bt2"
        };
        if (ofd.ShowDialog() != DialogResult.OK) {
            return;
        }

        _textureConfig = TextureConfiguration.Load(ofd.FileName);
        _currentBuildingTexture = null;
        UpdateTextureList();
    }

    /// <summary>
    /// The picture is cleared first, so an absent texture or an image that cannot be read leaves
    /// the box empty.
    /// </summary>
    private void SetTextureImage() {
        picWindows.Image = null;
        if (_currentBuildingTexture == null) return;

        var reader = new AllTextureReader();
        // The decoded image is cached by path and read again only when the selected texture points
        // to another file. Property edits that only change offset or size reuse it.
        if (_currentTexturePath != _currentBuildingTexture.File) {
            _currentTexturePath = _currentBuildingTexture.File;
            _currentTextureImage = reader.Read(_currentBuildingTexture.File);
        }

        if (_currentTextureImage != null) {
            // OffsetX, OffsetY, SizeX and SizeY are fractions of the full image. For example,
            // OffsetX 0.5 on a 1024 pixel wide image starts the segment at x = 512.
            ITextureImage tempTextureImage = _currentTextureImage.GetSegment(
                Convert.ToInt32(_currentBuildingTexture.OffsetX * _currentTextureImage.Width),
                Convert.ToInt32(_currentBuildingTexture.OffsetY * _currentTextureImage.Height),
                Convert.ToInt32(_currentBuildingTexture.SizeX * _currentTextureImage.Width),
                Convert.ToInt32(_currentBuildingTexture.SizeY * _currentTextureImage.Height));

            picWindows.Image = tempTextureImage.Image;
        }
        else {
            picWindows.Image = null;
        }
    }

    /// <summary>
    /// Maps normalised semantic coordinates (0..1, y pointing up) onto the pixels of the Zoom-mode
    /// picture box. offsetY is the pixel row of the image's bottom edge. Example: a 300x400 box
    /// showing a 100x100 image gives a box ratio of 1.333 against 1.0, so scaleX = scaleY = 300 and
    /// offsetY = 0.5*(400+300) = 350. The image then spans rows 50 to 350. picWindows.Image must
    /// not be null.
    /// </summary>
    private void CalculateSemanticScaleAndOffset(out float scaleX, out float scaleY,
        out float offsetX, out float offsetY) {
        float ratioPicBox = Convert.ToSingle(picWindows.Height) / Convert.ToSingle(picWindows.Width);
        float ratioImage = Convert.ToSingle(picWindows.Image!.Height) / Convert.ToSingle(picWindows.Image.Width);
        // The box is relatively taller than the image, so Zoom fills the width and leaves equal
        // bands above and below.
        if (ratioPicBox > ratioImage) {
            scaleX = picWindows.Width;
            scaleY = ratioImage * picWindows.Width;
            offsetX = 0.0f;
            offsetY = 0.5f * (picWindows.Height + scaleY);
        }
        else {
            scaleX = picWindows.Height / ratioImage;
            scaleY = 1.0f * picWindows.Height;
            offsetX = 0.5f * (picWindows.Width - scaleX);
            offsetY = 1.0f * picWindows.Height;
        }
    }

    /// <summary>
    /// The scales are handed back so that callers can turn normalised widths and heights into
    /// pixels with the same factors.
    /// </summary>
    private PointF PointToPictureBox(PointF point, out float scaleX, out float scaleY) {
        CalculateSemanticScaleAndOffset(out scaleX, out scaleY, out float offsetX, out float offsetY);
        // Y is subtracted from the bottom edge because semantic y grows upward while screen y
        // grows downward.
        return new PointF(offsetX + scaleX * point.X, offsetY - scaleY * point.Y);
    }

    /// <summary>
    /// With the 300 by 400 example, the full region (0, 0, 1, 1) maps to a top-left corner of (0,
    /// 350 − 300 = 50) and a size of 300 by 300.
    /// </summary>
    private RectangleF SemanticToPictureBox(RectangleF semantic) {
        // The screen top-left corner is the semantic top edge, Y + Height, because of the flipped
        // y axis.
        PointF pointPicBox = PointToPictureBox(new PointF(semantic.X, semantic.Y + semantic.Height), out float scaleX,
            out float scaleY);
        return new RectangleF(pointPicBox.X, pointPicBox.Y, scaleX * semantic.Width, scaleY * semantic.Height);
    }

    /// <summary>
    /// The cast relies on the type box having a selection, which the constructor sets to index 0.
    /// </summary>
    private TextureSemantic PictureBoxToSemantic(RectangleF picBox) {
        CalculateSemanticScaleAndOffset(out float scaleX, out float scaleY, out float offsetX, out float offsetY);
        // This is the inverse of SemanticToPictureBox. The screen rectangle's bottom edge, Y +
        // Height, becomes the semantic Y. The new region takes the type currently chosen in the
        // tool strip combo box.
        return new TextureSemantic(
            new RectangleF(
                (picBox.X - offsetX) / scaleX,
                (offsetY - picBox.Height - picBox.Y) / scaleY,
                picBox.Width / scaleX,
                picBox.Height / scaleY),
            (TextureSemanticType)tlstiSemanticType.SelectedItem);
    }

    /// <summary>
    /// The ground line is drawn first, then the stored regions, and the drag rectangle last, so
    /// that it stays on top.
    /// </summary>
    private void picWindows_Paint(object sender, PaintEventArgs e) {
        if (_currentBuildingTexture == null || picWindows.Image == null) {
            return;
        }

        RenderGroundFloorLine(e);
        RenderSemantics(e);
        RenderEditRectangle(e);
    }

    /// <summary>
    /// The rectangle is drawn in raw pixel coordinates; it is converted to a region only on
    /// MouseUp.
    /// </summary>
    private void RenderEditRectangle(PaintEventArgs e) {
        if (_editMode != WindowEditMode.Draw || _mouseDownLocation.IsEmpty) {
            return;
        }

        RectangleF rectangleF = GetDrawRectangle();
        e.Graphics.DrawRectangle(new Pen(Color.Green, 2.0f), rectangleF.X, rectangleF.Y, rectangleF.Width,
            rectangleF.Height);
    }

    private void RenderSemantics(PaintEventArgs e) {
        foreach (TextureSemantic semantic in _currentBuildingTexture.Semantics) {
            // The dashed outline shows the region grown by the semantic offset on every side. The
            // offset is in the same normalised units as the region, so 0.01 widens it by 1% of the
            // segment width left and right.
            if (_currentBuildingTexture.SemanticOffsetX > 0.0f || _currentBuildingTexture.SemanticOffsetY > 0.0f) {
                RectangleF semanticOffset = semantic.Position;
                semanticOffset.Inflate(_currentBuildingTexture.SemanticOffsetX, _currentBuildingTexture.SemanticOffsetY);

                RectangleF rectOffset = SemanticToPictureBox(semanticOffset);

                // GetPen returns a new pen on each call, so the dash style set here does not carry
                // over to the solid outline drawn below.
                Pen pen = GetPen(semantic);
                pen.DashStyle = Drawing2D.DashStyle.Dash;
                e.Graphics.DrawRectangle(pen, rectOffset.X, rectOffset.Y, rectOffset.Width, rectOffset.Height);
            }

            RectangleF rect = SemanticToPictureBox(semantic.Position);
            e.Graphics.DrawRectangle(
                GetPen(semantic),
                rect.X, rect.Y, rect.Width, rect.Height);
        }
    }

    /// <summary>
    /// The height is a fraction of MaximumSegmentHeight. For example, 3 over 12 gives 0.25, a line
    /// a quarter of the way up from the image bottom, running from x 0 to x 1 across the full image
    /// width. The scales returned by PointToPictureBox are not used here.
    /// </summary>
    private void RenderGroundFloorLine(PaintEventArgs e) {
        // The negated comparison also returns when the height is NaN, not only when it is zero or
        // negative.
        if (!(_currentBuildingTexture.GroundFloorHeight > 0.0)) {
            return;
        }

        var relGroundHeight =
            Convert.ToSingle(_currentBuildingTexture.GroundFloorHeight / _currentBuildingTexture.MaximumSegmentHeight);
        PointF leftPoint = PointToPictureBox(new PointF(0, relGroundHeight), out float _, out float offsetY);
        PointF rightPoint = PointToPictureBox(new PointF(1, relGroundHeight), out offsetY, out float _);
        var pen = new Pen(Color.Yellow, 2.0f);
        pen.DashStyle = Drawing2D.DashStyle.Dash;
        e.Graphics.DrawLine(pen, leftPoint.X, leftPoint.Y, rightPoint.X, rightPoint.Y);
    }

    /// <summary>
    /// Each type has its own colour; any enum value without a case throws, so a new semantic type
    /// needs a case here as well.
    /// </summary>
    private static Pen GetPen(TextureSemantic semantic) {
        return semantic.Type switch {
            TextureSemanticType.Window => new Pen(Color.OrangeRed, 2.0f),
            TextureSemanticType.Door => new Pen(Color.LightGreen, 2.0f),
            TextureSemanticType.Other => new Pen(Color.HotPink, 2.0f),
            _ => throw new NotSupportedException($"Texture semantic {semantic.Type} is not supported")
        };
    }

    private RectangleF GetDrawRectangle() {
        // Min and Abs normalise the rectangle, so dragging in any direction gives a positive width
        // and height.
        float x = Math.Min(_mouseDownLocation.X, _mouseDragLocation.X);
        float y = Math.Min(_mouseDownLocation.Y, _mouseDragLocation.Y);
        float width = Math.Abs(_mouseDownLocation.X - _mouseDragLocation.X);
        float height = Math.Abs(_mouseDownLocation.Y - _mouseDragLocation.Y);
        var rect = new RectangleF(x, y, width, height);
        return rect;
    }

    /// <summary>
    /// Turns Draw on, or off if it is already on. Pressing it while in Remove switches straight to
    /// Draw.
    /// </summary>
    private void toolStripButton1_Click(object sender, EventArgs e) {
        _editMode = _editMode == WindowEditMode.Draw ? WindowEditMode.None : WindowEditMode.Draw;
        UpdateEnabled();
    }

    /// <summary>
    /// Turns Remove on, or off if it is already on; from Draw it switches straight to Remove.
    /// </summary>
    private void toolStripButton2_Click(object sender, EventArgs e) {
        _editMode = _editMode == WindowEditMode.Remove ? WindowEditMode.None : WindowEditMode.Remove;
        UpdateEnabled();
    }

    /// <summary>
    /// Only an explicit Yes clears the regions.
    /// </summary>
    private void toolStripButton3_Click(object sender, EventArgs e) {
        if (MessageBox.Show("Are you sure you want to clear all semantics from this texture?",
                "Building Texture Configuration Editor",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes) {
            return;
        }

        _currentBuildingTexture.Semantics.Clear();
        // Both boxes are repainted because the quality charts depend on the regions as well.
        picWindows.Invalidate();
        picQualityIndicator.Invalidate();
    }

    private void picWindows_MouseDown(object sender, MouseEventArgs e) {
        // Point.Empty marks "no drag in progress"; RenderEditRectangle and the remove step rely on
        // it.
        _mouseDownLocation = _editMode == WindowEditMode.None ? Point.Empty : e.Location;

        // Remove mode is immediately applied on the clicked position
        if (_editMode != WindowEditMode.Remove || _currentBuildingTexture == null || picWindows.Image == null) {
            return;
        }

        // The rectangle spans from the press to the last mouse-move position, so it is roughly the
        // clicked point. Every region containing it is removed. The loop runs backwards so
        // RemoveAt does not shift entries that have not been checked yet.
        TextureSemantic toBeRemoved = PictureBoxToSemantic(GetDrawRectangle());
        for (int i = _currentBuildingTexture.Semantics.Count - 1; i >= 0; i--) {
            // RectangleF.Contains with a rectangle is true only when the small clicked region lies
            // fully inside, so a click exactly on an edge may remove nothing.
            if (_currentBuildingTexture.Semantics[i].Position.Contains(toBeRemoved.Position)) {
                _currentBuildingTexture.Semantics.RemoveAt(i);
            }
        }

        _mouseDownLocation = Point.Empty;
        picQualityIndicator.Invalidate();
    }

    /// <summary>
    /// Repainting on every move lets the drag rectangle follow the cursor. Storing the position
    /// before any press gives the Remove click its last hover point.
    /// </summary>
    private void picWindows_MouseMove(object sender, MouseEventArgs e) {
        _mouseDragLocation = e.Location;
        picWindows.Invalidate();
    }

    /// <summary>
    /// The pixel rectangle becomes a normalised region tagged with the type currently chosen in the
    /// tool strip. The drag is ended in every mode, and both boxes repaint.
    /// </summary>
    private void picWindows_MouseUp(object sender, MouseEventArgs e) {
        if (_editMode == WindowEditMode.Draw && _currentBuildingTexture != null && picWindows.Image != null) {
            RectangleF rect = GetDrawRectangle();
            // A click without a drag has zero width or height and adds no region.
            if (rect.Width > 0.0f && rect.Height > 0.0f) {
                _currentBuildingTexture.Semantics.Add(PictureBoxToSemantic(rect));
            }
        }

        _mouseDownLocation = Point.Empty;
        picWindows.Invalidate();
        picQualityIndicator.Invalidate();
    }

    /// <summary>
    /// The grid writes directly into the texture object that came from the list item's Tag, so the
    /// configuration already holds the new value when this runs.
    /// </summary>
    private void pgdTextureConfig_PropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
        // Offsets or sizes may have changed in the grid, so the image segment is cut again before
        // repainting.
        SetTextureImage();
        picWindows.Invalidate();
        picQualityIndicator.Invalidate();
    }

    #region RenderQuality

    /// <summary>
    /// Draws a NumTileX by NumTileY grid. nx is the horizontal centre of a tile: 1/32 is half a
    /// tile width, so t = 0 gives 0.03125 and t = 15 gives 0.96875. ny is the lower edge of a row
    /// counted from the bottom, so s = 0 gives 0.875 and s = 7 gives 0.
    /// </summary>
    private void RenderQualityTiles(Graphics g, TextureMappingMode mode, int offset, double colorScale) {
        // The statistics are built once per chart from the current texture and then queried for
        // each tile.
        var statistics = new MappingFinderStatistics(_currentBuildingTexture);
        for (int t = 0; t < NumTileX; t++) {
            float nx = 0.03125f + t / Convert.ToSingle(NumTileX);
            for (int s = 0; s < NumTileY; s++) {
                float ny = 1.0f - (s + 1) / Convert.ToSingle(NumTileY);
                // For modes other than the gable modes, the fixed value 0.125 is passed as alpha
                // to every tile.
                float alpha = 0.125f;
                if (_currentBuildingTexture != null) {
                    if (mode == TextureMappingMode.GableWindow
                        || mode == TextureMappingMode.GableNoSemantics) {
                        // For gables, alpha grows with the tangent of an angle between 60*(1/16) =
                        // 3.75 and 60*(15/16) = 56.25 degrees. It is scaled by the tile position
                        // and the texture aspect SizeX/SizeY. Other modes keep 0.125.
                        alpha = 0.5f * Convert.ToSingle(Math.Tan(60 * (ny + 0.0625f) * Math.PI / 180.0)
                                                        * nx * _currentBuildingTexture.SizeX /
                                                        _currentBuildingTexture.SizeY);
                    }
                }

                // Each tile has a 2 pixel margin inside its cell. With 16 by 12 tiles, t = 1, s =
                // 0 and offset 16 gives the rectangle (18, 18, 14, 10).
                var rectangle = new Rectangle(2 + _tileSizeX * t, offset + 2 + _tileSizeY * s, _tileSizeX - 2,
                    _tileSizeY - 2);
                if (_currentBuildingTexture != null) {
                    double possible = statistics.GetMappingXPossiblePercentage(mode, ny, alpha, nx);
                    // The percentage is stretched by colorScale and capped at 1. Values run from
                    // red at 0, through yellow at 0.5, to green at 1. For example, 0.3 with
                    // colorScale 2 gives 0.6, which is RGB(102, 255, 0).
                    double red = Math.Min(1.0, colorScale * possible);
                    Color color = red > 0.5
                        ? Color.FromArgb(Convert.ToInt32(510 * (1 - red)), 255, 0)
                        : Color.FromArgb(255, Convert.ToInt32(510 * red), 0);
                    g.FillRectangle(new SolidBrush(color),
                        rectangle);
                }

                // The outline is drawn whether or not a fill was made, so the grid stays visible
                // without a texture.
                g.DrawRectangle(new Pen(Color.Black, 1.0f), rectangle);
            }
        }
    }

    /// <summary>
    /// With maxLength 20, the ticks at tiles 0, 4, 8, 12 and 16 read 0, 5, 10, 15 and 20; the
    /// invariant culture always prints a dot as the decimal separator.
    /// </summary>
    private void RenderLegendX(Graphics g, double maxLength, int offset) {
        for (int k = 0; k <= 4; k++) {
            // There is a tick every 4 tiles, five in all, labelled 0, 1/4, 1/2, 3/4 and the full
            // length.
            g.DrawLine(Pens.Black, k * 4 * _tileSizeX + 1, offset, k * 4 * _tileSizeX + 1, offset + 4);
            g.DrawString((k * maxLength / 4.0).ToString(CultureInfo.InvariantCulture), SystemFonts.DefaultFont,
                Brushes.Black,
                k * 4 * _tileSizeX, offset + 10);
        }
    }

    /// <summary>
    /// The gable charts pass 60, which gives the labels 0, 30 and 60.
    /// </summary>
    private void RenderLegendY(Graphics g, double maxLength, int offset) {
        for (int k = 0; k <= 2; k++) {
            // Ticks sit at rows 8, 4 and 0 from the block top, labelled 0, half and full height,
            // so the scale runs bottom-up like ny.
            g.DrawLine(Pens.Black, NumTileX * _tileSizeX + 1, offset + (8 - 4 * k) * _tileSizeY,
                NumTileX * _tileSizeX + 5, offset + (8 - 4 * k) * _tileSizeY);
            g.DrawString((k * maxLength / 2.0).ToString(CultureInfo.InvariantCulture), SystemFonts.DefaultFont,
                Brushes.Black,
                NumTileX * _tileSizeX + 8, offset + (8 - 4 * k) * _tileSizeY - 8);
        }
    }

    /// <summary>
    /// Draws three charts, stacked one above the other, for the modes NoPreference,
    /// GableNoSemantics and GableWindow. Their colour scales of 2, 4 and 1 stretch the percentages
    /// before the red-to-green mapping, and all three use the same maximum-length legend.
    /// </summary>
    private void picQualityIndicator_Paint(object sender, PaintEventArgs e) {
        float scale = DpiScaling.GetDpiScalingFactor(this);

        double maxLength = 0;
        double maxHeight = 0;
        if (_currentBuildingTexture != null) {
            maxLength = _currentBuildingTexture.MaximumSegmentLength;
            // The height scale keeps the texture's aspect ratio. For example, a maximum length of
            // 20 on a texture with SizeX 1 and SizeY 0.5 gives 10.
            maxHeight = maxLength * _currentBuildingTexture.SizeY / _currentBuildingTexture.SizeX;
        }

        e.Graphics.DrawString("Texture", new Font(SystemFonts.DefaultFont, FontStyle.Bold), Brushes.Black, 0, 0);
        // Each block is a 16 pixel caption, 8 rows of 12 pixels (ending at 112) and a legend, with
        // blocks 144 pixels apart. These offsets assume _tileSizeY is 12 times the same DPI scale.
        RenderQualityTiles(e.Graphics, TextureMappingMode.NoPreference, Convert.ToInt32(16 * scale), 2.0);
        RenderLegendX(e.Graphics, maxLength, Convert.ToInt32(112 * scale));
        RenderLegendY(e.Graphics, maxHeight, Convert.ToInt32(16 * scale));

        e.Graphics.DrawString("Gable (no window)", new Font(SystemFonts.DefaultFont, FontStyle.Bold),
            Brushes.Black, 0, Convert.ToInt32(144 * scale));
        RenderQualityTiles(e.Graphics, TextureMappingMode.GableNoSemantics, Convert.ToInt32(160 * scale), 4.0);
        RenderLegendX(e.Graphics, maxLength, Convert.ToInt32(256 * scale));
        RenderLegendY(e.Graphics, 60.0, Convert.ToInt32(160 * scale));

        e.Graphics.DrawString("Gable (window)", new Font(SystemFonts.DefaultFont, FontStyle.Bold),
            Brushes.Black, 0, Convert.ToInt32(288 * scale));
        RenderQualityTiles(e.Graphics, TextureMappingMode.GableWindow, Convert.ToInt32(304 * scale), 1.0);
        RenderLegendX(e.Graphics, maxLength, Convert.ToInt32(400 * scale));
        RenderLegendY(e.Graphics, 60.0, Convert.ToInt32(304 * scale));
    }

    #endregion

    /// <summary>
    /// No file filter is set; the chosen path is stored as it is, and AllTextureReader reads it
    /// when the texture is selected.
    /// </summary>
    private void cmdAddTexture_Click(object sender, EventArgs e) {
        var ofd = new OpenFileDialog {
            Title = "Select texture file"
        };
        if (ofd.ShowDialog() != DialogResult.OK) {
            return;
        }

        var newTexture = new BuildingTexture {
            File = ofd.FileName
        };
        // The group is whatever the text box holds, which is the selected texture's group or
        // whatever the user typed.
        _textureConfig.AddTexture(newTexture, txtGroupName.Text);
        // The new texture becomes current before the refresh, so that selecting it in the list
        // shows its image and properties.
        _currentBuildingTexture = newTexture;
        UpdateTextureList(newTexture);
    }

    private void cmdRemoveTexture_Click(object sender, EventArgs e) {
        // The group name comes from the text box, which the selection handler sets to the selected
        // item's group header.
        _textureConfig.Textures[txtGroupName.Text].Remove(lstTextures.SelectedItems[0].Tag as BuildingTexture);
        UpdateTextureList();
    }

    /// <summary>
    /// The copy goes into the group shown in the text box, which is the selected item's group.
    /// Passing it to the refresh selects the copy and loads it through the handler.
    /// </summary>
    private void cmdDuplicateTexture_Click(object sender, EventArgs e) {
        var newTexture = (lstTextures.SelectedItems[0].Tag as BuildingTexture).Clone();
        _textureConfig.AddTexture(newTexture, txtGroupName.Text);
        UpdateTextureList(newTexture);
    }

    /// <summary>
    /// TextChanged is detached while the group name is written, so showing the group does not move
    /// the texture into that group. With no selection, the grid and the current texture are
    /// cleared, and SetTextureImage then empties the picture.
    /// </summary>
    private void lstTextures_SelectedIndexChanged(object sender, EventArgs e) {
        if (lstTextures.SelectedItems.Count > 0) {
            pgdTextureConfig.SelectedObject = lstTextures.SelectedItems[0].Tag;
            txtGroupName.TextChanged -= txtGroupName_TextChanged;
            txtGroupName.Text = lstTextures.SelectedItems[0].Group.Header;
            txtGroupName.TextChanged += txtGroupName_TextChanged;
            _currentBuildingTexture = lstTextures.SelectedItems[0].Tag as BuildingTexture;
        }
        else {
            pgdTextureConfig.SelectedObject = null;
            _currentBuildingTexture = null;
        }

        picQualityIndicator.Invalidate();

        SetTextureImage();
        UpdateEnabled();
    }

    /// <summary>
    /// Every edit to the group name, keystroke by keystroke, moves the selected texture into the
    /// group with that name.
    /// </summary>
    private void txtGroupName_TextChanged(object sender, EventArgs e) {
        // Without a selection, typing only changes the name that Add and Duplicate will use.
        if (lstTextures.SelectedItems.Count <= 0 || _currentBuildingTexture == null) {
            return;
        }

        ListViewItem listViewItem = lstTextures.SelectedItems[0];
        // The old group is taken from the list item's header and the new one from the text box.
        _textureConfig.MoveTexture(_currentBuildingTexture, listViewItem.Group.Header, txtGroupName.Text);
        // A quiet refresh keeps the moved texture selected without running the selection handler
        // again.
        UpdateTextureList(_currentBuildingTexture, true);
    }

    #region Windows Forms Designer generated code

    /// <summary>
    /// Only Dispose reads this container, and only when it is not null.
    /// </summary>
    private IContainer components;
    private SplitContainer splitContainer1;
    private ToolStripComboBox tlstiSemanticType;
    private ToolStripButton cmdAddTexture;
    private ToolStripButton cmdDuplicateTexture;
    private ToolStripButton cmdRemoveTexture;
    private ToolStrip toolStrip2;
    private ToolStripButton cmdNewConfig;
    private ToolStripButton cmdLoadConfig;
    private ToolStripButton cmdSaveConfig;
    private ToolStripLabel lblGroupName;
    private ListView lstTextures;
    private ToolStrip toolStrip3;
    private ToolStrip toolStrip4;
    private ToolStripTextBox txtGroupName;
    private PictureBox picQualityIndicator;
    private PropertyGrid pgdTextureConfig;
    private SplitContainer splitContainer4;
    private ToolStripButton tlstiRemoveAllSemantics;
    private ToolStripButton tlstiRemoveSemantic;
    private ToolStripButton tlstiAddSemantic;
    private PictureBox picWindows;
    private ToolStrip toolStrip5;
    private SplitContainer splitContainer3;

    /// <summary>
    /// Builds the layout. New, Load and Save sit in a toolbar across the top. The left panel holds
    /// the grouped list, the group name box and the Add, Remove and Duplicate buttons. The middle
    /// holds the picture box with the region tools, and the right holds the property grid above the
    /// quality chart. The Add Semantic, Remove Semantic and Remove All buttons are wired to
    /// toolStripButton1, 2 and 3, and picWindows uses Zoom mode, which
    /// CalculateSemanticScaleAndOffset assumes.
    /// </summary>
    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(BuildingTextureConfigEditor));
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.lstTextures = new System.Windows.Forms.ListView();
        this.toolStrip4 = new System.Windows.Forms.ToolStrip();
        this.lblGroupName = new System.Windows.Forms.ToolStripLabel();
        this.txtGroupName = new System.Windows.Forms.ToolStripTextBox();
        this.toolStrip3 = new System.Windows.Forms.ToolStrip();
        this.cmdAddTexture = new System.Windows.Forms.ToolStripButton();
        this.cmdRemoveTexture = new System.Windows.Forms.ToolStripButton();
        this.cmdDuplicateTexture = new System.Windows.Forms.ToolStripButton();
        this.splitContainer3 = new System.Windows.Forms.SplitContainer();
        this.picWindows = new System.Windows.Forms.PictureBox();
        this.toolStrip5 = new System.Windows.Forms.ToolStrip();
        this.tlstiAddSemantic = new System.Windows.Forms.ToolStripButton();
        this.tlstiRemoveSemantic = new System.Windows.Forms.ToolStripButton();
        this.tlstiRemoveAllSemantics = new System.Windows.Forms.ToolStripButton();
        this.splitContainer4 = new System.Windows.Forms.SplitContainer();
        this.pgdTextureConfig = new System.Windows.Forms.PropertyGrid();
        this.picQualityIndicator = new System.Windows.Forms.PictureBox();
        this.toolStrip2 = new System.Windows.Forms.ToolStrip();
        this.cmdNewConfig = new System.Windows.Forms.ToolStripButton();
        this.cmdLoadConfig = new System.Windows.Forms.ToolStripButton();
        this.cmdSaveConfig = new System.Windows.Forms.ToolStripButton();
        this.tlstiSemanticType = new System.Windows.Forms.ToolStripComboBox();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        this.toolStrip4.SuspendLayout();
        this.toolStrip3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
        this.splitContainer3.Panel1.SuspendLayout();
        this.splitContainer3.Panel2.SuspendLayout();
        this.splitContainer3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picWindows)).BeginInit();
        this.toolStrip5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).BeginInit();
        this.splitContainer4.Panel1.SuspendLayout();
        this.splitContainer4.Panel2.SuspendLayout();
        this.splitContainer4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.picQualityIndicator)).BeginInit();
        this.toolStrip2.SuspendLayout();
        this.SuspendLayout();
        // 
        // splitContainer1
        // 
        this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
        this.splitContainer1.IsSplitterFixed = true;
        this.splitContainer1.Location = new System.Drawing.Point(0, 25);
        this.splitContainer1.Name = "splitContainer1";
        // 
        // splitContainer1.Panel1
        // 
        this.splitContainer1.Panel1.Controls.Add(this.lstTextures);
        this.splitContainer1.Panel1.Controls.Add(this.toolStrip4);
        this.splitContainer1.Panel1.Controls.Add(this.toolStrip3);
        // 
        // splitContainer1.Panel2
        // 
        this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
        this.splitContainer1.Size = new System.Drawing.Size(861, 381);
        this.splitContainer1.SplitterDistance = 250;
        this.splitContainer1.TabIndex = 0;
        // 
        // lstTextures
        // 
        this.lstTextures.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lstTextures.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.lstTextures.HideSelection = false;
        this.lstTextures.Location = new System.Drawing.Point(0, 50);
        this.lstTextures.MultiSelect = false;
        this.lstTextures.Name = "lstTextures";
        this.lstTextures.Size = new System.Drawing.Size(250, 331);
        this.lstTextures.TabIndex = 5;
        this.lstTextures.UseCompatibleStateImageBehavior = false;
        this.lstTextures.View = System.Windows.Forms.View.Details;
        this.lstTextures.SelectedIndexChanged += new System.EventHandler(this.lstTextures_SelectedIndexChanged);
        // 
        // toolStrip4
        // 
        this.toolStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblGroupName,
            this.txtGroupName});
        this.toolStrip4.Location = new System.Drawing.Point(0, 25);
        this.toolStrip4.Name = "toolStrip4";
        this.toolStrip4.Size = new System.Drawing.Size(250, 25);
        this.toolStrip4.TabIndex = 3;
        this.toolStrip4.Text = "toolStrip4";
        // 
        // lblGroupName
        // 
        this.lblGroupName.Name = "lblGroupName";
        this.lblGroupName.Size = new System.Drawing.Size(73, 22);
        this.lblGroupName.Text = "Group name";
        // 
        // txtGroupName
        // 
        this.txtGroupName.Name = "txtGroupName";
        this.txtGroupName.Size = new System.Drawing.Size(64, 25);
        this.txtGroupName.TextChanged += new System.EventHandler(this.txtGroupName_TextChanged);
        // 
        // toolStrip3
        // 
        this.toolStrip3.CanOverflow = false;
        this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdAddTexture,
            this.cmdRemoveTexture,
            this.cmdDuplicateTexture});
        this.toolStrip3.Location = new System.Drawing.Point(0, 0);
        this.toolStrip3.Name = "toolStrip3";
        this.toolStrip3.Size = new System.Drawing.Size(250, 25);
        this.toolStrip3.TabIndex = 1;
        this.toolStrip3.Text = "toolStrip3";
        // 
        // cmdAddTexture
        // 
        this.cmdAddTexture.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddTexture.Image")));
        this.cmdAddTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdAddTexture.Name = "cmdAddTexture";
        this.cmdAddTexture.Size = new System.Drawing.Size(49, 22);
        this.cmdAddTexture.Text = "Add";
        this.cmdAddTexture.Click += new System.EventHandler(this.cmdAddTexture_Click);
        // 
        // cmdRemoveTexture
        // 
        this.cmdRemoveTexture.Image = ((System.Drawing.Image)(resources.GetObject("cmdRemoveTexture.Image")));
        this.cmdRemoveTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdRemoveTexture.Name = "cmdRemoveTexture";
        this.cmdRemoveTexture.Size = new System.Drawing.Size(70, 22);
        this.cmdRemoveTexture.Text = "Remove";
        this.cmdRemoveTexture.Click += new System.EventHandler(this.cmdRemoveTexture_Click);
        // 
        // cmdDuplicateTexture
        // 
        this.cmdDuplicateTexture.Image = ((System.Drawing.Image)(resources.GetObject("cmdDuplicateTexture.Image")));
        this.cmdDuplicateTexture.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdDuplicateTexture.Name = "cmdDuplicateTexture";
        this.cmdDuplicateTexture.Size = new System.Drawing.Size(77, 22);
        this.cmdDuplicateTexture.Text = "Duplicate";
        this.cmdDuplicateTexture.Click += new System.EventHandler(this.cmdDuplicateTexture_Click);
        // 
        // splitContainer3
        // 
        this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
        this.splitContainer3.IsSplitterFixed = true;
        this.splitContainer3.Location = new System.Drawing.Point(0, 0);
        this.splitContainer3.Name = "splitContainer3";
        // 
        // splitContainer3.Panel1
        // 
        this.splitContainer3.Panel1.Controls.Add(this.picWindows);
        this.splitContainer3.Panel1.Controls.Add(this.toolStrip5);
        // 
        // splitContainer3.Panel2
        // 
        this.splitContainer3.Panel2.Controls.Add(this.splitContainer4);
        this.splitContainer3.Size = new System.Drawing.Size(607, 381);
        this.splitContainer3.SplitterDistance = 307;
        this.splitContainer3.TabIndex = 1;
        // 
        // picWindows
        // 
        this.picWindows.Dock = System.Windows.Forms.DockStyle.Fill;
        this.picWindows.Location = new System.Drawing.Point(0, 25);
        this.picWindows.Name = "picWindows";
        this.picWindows.Size = new System.Drawing.Size(307, 356);
        this.picWindows.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        this.picWindows.TabIndex = 1;
        this.picWindows.TabStop = false;
        this.picWindows.Paint += new System.Windows.Forms.PaintEventHandler(this.picWindows_Paint);
        this.picWindows.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picWindows_MouseDown);
        this.picWindows.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picWindows_MouseMove);
        this.picWindows.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picWindows_MouseUp);
        // 
        // toolStrip5
        // 
        this.toolStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tlstiAddSemantic,
            this.tlstiSemanticType,
            this.tlstiRemoveSemantic,
            this.tlstiRemoveAllSemantics});
        this.toolStrip5.Location = new System.Drawing.Point(0, 0);
        this.toolStrip5.Name = "toolStrip5";
        this.toolStrip5.Size = new System.Drawing.Size(307, 25);
        this.toolStrip5.TabIndex = 0;
        this.toolStrip5.Text = "toolStrip5";
        // 
        // tlstiAddSemantic
        // 
        this.tlstiAddSemantic.Image = ((System.Drawing.Image)(resources.GetObject("tlstiAddSemantic.Image")));
        this.tlstiAddSemantic.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiAddSemantic.Name = "tlstiAddSemantic";
        this.tlstiAddSemantic.Size = new System.Drawing.Size(101, 22);
        this.tlstiAddSemantic.Text = "Add Semantic";
        this.tlstiAddSemantic.Click += new System.EventHandler(this.toolStripButton1_Click);
        // 
        // tlstiRemoveSemantic
        // 
        this.tlstiRemoveSemantic.Image = ((System.Drawing.Image)(resources.GetObject("tlstiRemoveSemantic.Image")));
        this.tlstiRemoveSemantic.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiRemoveSemantic.Name = "tlstiRemoveSemantic";
        this.tlstiRemoveSemantic.Size = new System.Drawing.Size(122, 20);
        this.tlstiRemoveSemantic.Text = "Remove Semantic";
        this.tlstiRemoveSemantic.Click += new System.EventHandler(this.toolStripButton2_Click);
        // 
        // tlstiRemoveAllSemantics
        // 
        this.tlstiRemoveAllSemantics.Image = ((System.Drawing.Image)(resources.GetObject("tlstiRemoveAllSemantics.Image")));
        this.tlstiRemoveAllSemantics.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.tlstiRemoveAllSemantics.Name = "tlstiRemoveAllSemantics";
        this.tlstiRemoveAllSemantics.Size = new System.Drawing.Size(87, 20);
        this.tlstiRemoveAllSemantics.Text = "Remove All";
        this.tlstiRemoveAllSemantics.Click += new System.EventHandler(this.toolStripButton3_Click);
        // 
        // splitContainer4
        // 
        this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
        this.splitContainer4.Location = new System.Drawing.Point(0, 0);
        this.splitContainer4.Name = "splitContainer4";
        this.splitContainer4.Orientation = System.Windows.Forms.Orientation.Horizontal;
        // 
        // splitContainer4.Panel1
        // 
        this.splitContainer4.Panel1.Controls.Add(this.pgdTextureConfig);
        // 
        // splitContainer4.Panel2
        // 
        this.splitContainer4.Panel2.Controls.Add(this.picQualityIndicator);
        this.splitContainer4.Size = new System.Drawing.Size(296, 381);
        this.splitContainer4.SplitterDistance = 167;
        this.splitContainer4.TabIndex = 2;
        // 
        // pgdTextureConfig
        // 
        this.pgdTextureConfig.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pgdTextureConfig.Location = new System.Drawing.Point(0, 0);
        this.pgdTextureConfig.Name = "pgdTextureConfig";
        this.pgdTextureConfig.Size = new System.Drawing.Size(296, 167);
        this.pgdTextureConfig.TabIndex = 2;
        this.pgdTextureConfig.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgdTextureConfig_PropertyValueChanged);
        // 
        // picQualityIndicator
        // 
        this.picQualityIndicator.Dock = System.Windows.Forms.DockStyle.Fill;
        this.picQualityIndicator.Location = new System.Drawing.Point(0, 0);
        this.picQualityIndicator.Name = "picQualityIndicator";
        this.picQualityIndicator.Size = new System.Drawing.Size(296, 210);
        this.picQualityIndicator.TabIndex = 0;
        this.picQualityIndicator.TabStop = false;
        this.picQualityIndicator.Paint += new System.Windows.Forms.PaintEventHandler(this.picQualityIndicator_Paint);
        // 
        // toolStrip2
        // 
        this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdNewConfig,
            this.cmdLoadConfig,
            this.cmdSaveConfig});
        this.toolStrip2.Location = new System.Drawing.Point(0, 0);
        this.toolStrip2.Name = "toolStrip2";
        this.toolStrip2.Size = new System.Drawing.Size(861, 25);
        this.toolStrip2.TabIndex = 1;
        this.toolStrip2.Text = "toolStrip2";
        // 
        // cmdNewConfig
        // 
        this.cmdNewConfig.Image = ((System.Drawing.Image)(resources.GetObject("cmdNewConfig.Image")));
        this.cmdNewConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdNewConfig.Name = "cmdNewConfig";
        this.cmdNewConfig.Size = new System.Drawing.Size(51, 22);
        this.cmdNewConfig.Text = "New";
        this.cmdNewConfig.Click += new System.EventHandler(this.CmdNewConfigClick);
        // 
        // cmdLoadConfig
        // 
        this.cmdLoadConfig.Image = ((System.Drawing.Image)(resources.GetObject("cmdLoadConfig.Image")));
        this.cmdLoadConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdLoadConfig.Name = "cmdLoadConfig";
        this.cmdLoadConfig.Size = new System.Drawing.Size(53, 22);
        this.cmdLoadConfig.Text = "Load";
        this.cmdLoadConfig.Click += new System.EventHandler(this.CmdLoadConfigClick);
        // 
        // cmdSaveConfig
        // 
        this.cmdSaveConfig.Image = ((System.Drawing.Image)(resources.GetObject("cmdSaveConfig.Image")));
        this.cmdSaveConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdSaveConfig.Name = "cmdSaveConfig";
        this.cmdSaveConfig.Size = new System.Drawing.Size(51, 22);
        this.cmdSaveConfig.Text = "Save";
        this.cmdSaveConfig.Click += new System.EventHandler(this.CmdSaveConfigClick);
        // 
        // tlstiSemanticType
        // 
        this.tlstiSemanticType.Name = "tlstiSemanticType";
        this.tlstiSemanticType.Size = new System.Drawing.Size(75, 25);
        // 
        // BuildingTextureConfigEditor
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.ClientSize = new System.Drawing.Size(861, 406);
        this.Controls.Add(this.splitContainer1);
        this.Controls.Add(this.toolStrip2);
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.Name = "BuildingTextureConfigEditor";
        this.Text = "Building Texture Configuration Editor";
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel1.PerformLayout();
        this.splitContainer1.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
        this.splitContainer1.ResumeLayout(false);
        this.toolStrip4.ResumeLayout(false);
        this.toolStrip4.PerformLayout();
        this.toolStrip3.ResumeLayout(false);
        this.toolStrip3.PerformLayout();
        this.splitContainer3.Panel1.ResumeLayout(false);
        this.splitContainer3.Panel1.PerformLayout();
        this.splitContainer3.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
        this.splitContainer3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.picWindows)).EndInit();
        this.toolStrip5.ResumeLayout(false);
        this.toolStrip5.PerformLayout();
        this.splitContainer4.Panel1.ResumeLayout(false);
        this.splitContainer4.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.splitContainer4)).EndInit();
        this.splitContainer4.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.picQualityIndicator)).EndInit();
        this.toolStrip2.ResumeLayout(false);
        this.toolStrip2.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Releases the container's components before the base form disposes itself and its controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// None ignores the mouse. Draw adds a region on release, and Remove deletes the regions that
    /// contain the point pressed.
    /// </summary>
    private enum WindowEditMode {
        None,
        Draw,
        Remove
    }
    #endregion
}
