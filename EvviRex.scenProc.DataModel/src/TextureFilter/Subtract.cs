/*
 * Pipeline step that pulls one image from each of the two steps wired to its inputs and subtracts
 * B from A per pixel and channel. It can also mask the difference. Both inputs get the same cell,
 * bounding box, override image and mask, so they cover the same area.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using EvviRex.Geometry;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter;

public class Subtract : Step
{
	public Subtract() : base(2, 1)
	{
		this.InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image A");
		this.InputConnectors[1] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image B");
		this.OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.AnyNumberBand, "Result A-B");
	}

	/// <inheritdoc/>
	public override Mat GetImage(int outputConnectorIndex, GridCell cell, BoundingBox bbox, Mat overwriteInput = null, Mat mask = null)
	{
		Mat input0 = this.InputConnectors[0].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);
		Mat input1 = this.InputConnectors[1].ConnectedOutputConnector.GetImage(cell, bbox, overwriteInput, mask);

		Mat result = new(input0.Size, DepthType.Cv8U, input0.NumberOfChannels);
		// With 8-bit inputs OpenCV saturates, so A = 30 and B = 50 gives 0, not a wrapped 236.
		CvInvoke.Subtract(input0, input1, result);

		if (mask != null)
		{
			// Each pixel is multiplied by the mask value, so pixels where the mask is 0 come out
			// as 0.
			CvInvoke.Multiply(result, mask, result);
		}

		return result;
	}

	/// <inheritdoc/>
	public override string StepName()
	{
		return "Subtract";
	}

	/// <inheritdoc/>
	public override System.Drawing.Bitmap Icon()
	{
		return CVDetectStepIcons.subtract;
	}
}
