/*
 * Machine-learning step that classifies an input image with an OpenCV support vector machine. Each
 * tunable SVM parameter lives in a private field. Its property setter also sets
 * RequiresReTraining, so changing any setting marks the current model as stale. ConstructModel,
 * overridden from MlStep, turns the current settings into a new, untrained SVM. It does not use
 * numDimensions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.ML;
using static Emgu.CV.ML.SVM;
using EvviRex.scenProc.DataModel.Properties;

namespace EvviRex.scenProc.DataModel.TextureFilter;

public class Svm : MlStep
{
	/// <summary>
	/// Backing fields for the properties below. Assign them only through the properties, otherwise
	/// RequiresReTraining is not set.
	/// </summary>
	private SvmKernelType _kernelType;
	private SvmType _svmType;
	private double _nu;
	private double _degree;
	private double _p;
	private double _c;
	private double _coef0;
	private double _gamma;

	[Description("The SVM type to use.")]
	public SvmType SvmType
	{
		get { return this._svmType; }
		set
		{
			this._svmType = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("The kernel type of the SVM model. See Figure \ref{fig:svm_comparison} for a comparison of the results of different kernel types on some sample training data.")]
	public SvmKernelType KernelType
	{
		get { return this._kernelType; }
		set
		{
			this._kernelType = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("Parameter nu of a SVM optimization problem. This parameter is used when the SvmType is NuSvc, NuSvr or OneClass.")]
	public double Nu
	{
		get { return this._nu; }
		set
		{
			this._nu = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("Parameter degree of a kernel function. This parameter is used when the KernelType is Poly.")]
	public double Degree
	{
		get { return this._degree; }
		set
		{
			this._degree = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("Parameter p of a SVM optimization problem. This parameter is used when the SvmType is EpsSvr.")]
	public double P
	{
		get { return this._p; }
		set
		{
			this._p = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("Parameter C of a SVM optimization problem. This is used when the SVM type is CSvc, EpsSvr or NuSvr.")]
	public double C
	{
		get { return this._c; }
		set
		{
			this._c = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("Parameter coef0 of a kernel function. This parameter is used when the KernelType is Poly or Sigmoid.")]
	public double Coef0
	{
		get { return this._coef0; }
		set
		{
			this._coef0 = value;
			this.RequiresReTraining = true;
		}
	}

	[Description("Parameter gamma of a kernel function. This parameter is used for KernelType Poly, RBF, Sigmoid and Chi2.")]
	public double Gamma
	{
		get { return this._gamma; }
		set
		{
			this._gamma = value;
			this.RequiresReTraining = true;
		}
	}

	/// <summary>
	/// Three inputs and one one-band class output. The base is told that the class data are
	/// integers.
	/// </summary>
	public Svm() : base(3, 1, TrainDataClassType.Integer)
	{
		this.InputConnectors[0] = new InputConnector(this, ConnectorType.AnyNumberBand, "Input image");
		this.InputConnectors[1] = new InputConnector(this, ConnectorType.Labels, "Training label image", false);
		this.InputConnectors[2] = new InputConnector(this, ConnectorType.AnyNumberBand, "Training class image", false);

		this.OutputConnectors[0] = new OutputConnector(this, 0, ConnectorType.OneBand, "Resulting class image");

		// These assignments go through the setters, so a newly built step already has
		// RequiresReTraining set. With the defaults CSvc and Inter, the property descriptions say
		// that C is the only numeric parameter that applies.
		this.Nu = 0.5;
		this.SvmType = SvmType.CSvc;
		this.KernelType = SvmKernelType.Inter;
		// MaxIterations and Epsilon come from the base class and become the SVM termination
		// criteria in ConstructModel.
		this.MaxIterations = 100000;
		this.Epsilon = 0.00001;
		this.Degree = 1;
		this.P = 1;
		this.C = 1;
		this.Coef0 = 1;
		this.Gamma = 1;
	}

	/// <inheritdoc/>
	protected override IStatModel ConstructModel(Int32 numDimensions)
	{
		SVM svm = new()
		{
			Type = this.SvmType,
			Nu = this.Nu,
			Degree = this.Degree,
			P = this.P,
			C = this.C,
			Coef0 = this.Coef0,
			Gamma = this.Gamma,
			TermCriteria = new MCvTermCriteria(this.MaxIterations, this.Epsilon),
		};

		// The kernel is applied through SetKernel, not the initializer. The parameters above are
		// set whether or not the chosen type or kernel uses them.
		svm.SetKernel(this.KernelType);

		return svm;
	}

	/// <inheritdoc/>
	public override string StepName()
	{
		return "SVM";
	}

	/// <inheritdoc/>
	public override Bitmap Icon()
	{
		return CVDetectStepIcons.svm;
	}
}
