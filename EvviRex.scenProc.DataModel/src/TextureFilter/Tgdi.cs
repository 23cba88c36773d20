/*
 * Step that combines a one-band edge magnitude image with a one-band brightness image into an
 * 8-bit image. Both inputs are scaled to [0, 1], the log of the magnitude is multiplied by the
 * brightness and Factor, and the product is shifted back into 0..255. The float work images are
 * disposed when GetImage ends; only the result is returned.
 */
using System.ComponentModel;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter;

public class Tgdi : Step
{
	[Description("Additional factor applied to scale the TGDI when converting it back to a grayscale image.")]
	public double Factor { get; set; }

	public Tgdi() : base(2, 1)
	{
		this.InputConnectors[0] = new InputConnector(this, ConnectorType.OneBand, "Input canny image");
		this.InputConnectors[1] = new InputConnector(this, ConnectorType.OneBand, "Input brightness image");

		this.OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Resulting TGDI image");

		this.Factor = 1;
	}

	/// <inheritdoc/>
	public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
	{
		Mat magnitudeImage = this.InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
		Mat brightnessImage = this.InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
		// transform values to [0, 1]

		using Mat adaptedMagnitudeImage = new(magnitudeImage.Size, DepthType.Cv32F, 1);
		using Mat adaptedBrightnessImage = new(magnitudeImage.Size, DepthType.Cv32F, 1);
		using Mat log2Mag = new(magnitudeImage.Size, DepthType.Cv32F, 1);

		Mat result = new(magnitudeImage.Size, DepthType.Cv8U, 1);

		magnitudeImage.ConvertTo(adaptedMagnitudeImage, DepthType.Cv32F, 1 / 255f, 0);
		brightnessImage.ConvertTo(adaptedBrightnessImage, DepthType.Cv32F, 1 / 255f, 0);

		// CvInvoke.Log computes the natural log, which is at most 0 for inputs in (0, 1].
		CvInvoke.Log(adaptedMagnitudeImage, log2Mag);
		CvInvoke.Multiply(adaptedBrightnessImage, log2Mag, log2Mag, Factor);

		// Maps each value v to 255·v + 255 with saturation: v = 0 (for example magnitude 255)
		// gives 255, and v at or below -1 gives 0. With brightness 255, magnitude 94 and Factor 1,
		// ln(94/255) ≈ -1.0, so the pixel comes out near 0.
		log2Mag.ConvertTo(result, DepthType.Cv8U, 255, 255);

		if (mask != null)
		{
			// Each pixel is multiplied by the mask value, so pixels where the mask is 0 become 0.
			CvInvoke.Multiply(result, mask, result);
		}

		return result;
	}

	/// <inheritdoc/>
	public override string StepName()
	{
		return "TGDI (Tree/Grass)";
	}

	/// <inheritdoc/>
	public override System.Drawing.Bitmap Icon()
	{
		return CVDetectStepIcons.tree_grass;
	}
}
