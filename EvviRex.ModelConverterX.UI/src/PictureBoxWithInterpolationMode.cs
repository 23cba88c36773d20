using System.Drawing.Drawing2D;

namespace EvviRex.ModelConverterX.UI
{
	/// <summary>
	/// A picture box that scales its image with the chosen interpolation (nearest neighbour shows a
	/// texture's pixels as they are).
	/// </summary>
	public class PictureBoxWithInterpolationMode : PictureBox
	{
		public InterpolationMode InterpolationMode { get; set; } = InterpolationMode.Default;

		protected override void OnPaint(PaintEventArgs paintEventArgs)
		{
			paintEventArgs.Graphics.InterpolationMode = InterpolationMode;
			if (InterpolationMode == InterpolationMode.NearestNeighbor)
				paintEventArgs.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
			base.OnPaint(paintEventArgs);
		}
	}
}
