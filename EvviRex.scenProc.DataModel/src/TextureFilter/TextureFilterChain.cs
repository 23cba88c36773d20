/*
 * Holds a texture-filter pipeline: an ordered list of steps wired through connectors, a list of
 * test image file names and a list of vector data paths. Each chain owns a temporary folder named
 * by folderName, with TestImages and BackProjectSamples subfolders. That folder is wiped and
 * recreated whenever a chain with that name is constructed or loaded, so chains that share a name
 * share and clear the same files. Save writes the steps as XML through
 * TextureFilterChainXmlSerializer and zips both subfolders beside the XML; Load reverses this.
 * Changes to any step are broadcast to every step through OnStepChanged.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using EvviRex.Utils;

namespace EvviRex.scenProc.DataModel.TextureFilter;

public class TextureFilterChain
{
	/// <summary>
	/// Holds sanitized file names only (see GetImageFileName). Full paths are rebuilt on demand
	/// from the temp TestImages folder.
	/// </summary>
	private List<string> TestImages { get; set; }
	private List<string> TestVectorData { get; set; }

	/// <summary>
	/// Order matters: the serializer writes list indices to record connector links.
	/// </summary>
	private readonly List<Step> _detectionSteps;

	private string _folderName;

	/// <summary>
	/// A new chain always starts with one InputImage and one OutputImage as its first two steps.
	/// The serializer relies on these positions when loading.
	/// </summary>
	public TextureFilterChain(string folderName = "textureFilter")
	{
		this.TestImages = new List<String>();
		this.TestVectorData = new List<String>();
		this._detectionSteps = new List<Step>();

		// add default input and output steps
		InputImage input = new();
		input.Position = new Point(30, 100);
		this.AddDetectionStep(input);

		OutputImage output = new();
		output.Position = new Point(300, 100);
		this.AddDetectionStep(output);

		this._folderName = folderName;
		// Deletes any existing temp folder of this name, including test images left by an earlier
		// chain that used it.
		CreateTempFolder(folderName);
	}

	public InputImage InputImage
	{
		get
		{
			foreach (Step step in this._detectionSteps)
			{
				if (step is InputImage)
				{
					return step as InputImage;
				}
			}

			return null;
		}
	}

	public OutputImage OutputImage
	{
		get
		{
			foreach (Step step in this._detectionSteps)
			{
				if (step is OutputImage)
				{
					return step as OutputImage;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Matches the exact runtime type of the sample instance, so subclasses are not counted. The
	/// argument is used only for its type.
	/// </summary>
	public int StepTypeCount(Step stepType)
	{
		int counter = 0;
		foreach (Step step in this._detectionSteps)
		{
			if (step.GetType() == stepType.GetType())
			{
				counter++;
			}
		}
		return counter;
	}

	public bool ContainsStepType(Step hasType)
	{
		foreach (Step step in this._detectionSteps)
		{
			if (step.GetType() == hasType.GetType())
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// index is 1-based over steps of that exact type in list order. With three Svm steps, index 2
	/// returns the second one; 0, a negative value or a value past the count gives null.
	/// </summary>
	public Step GetStepOfType(Step stepType, int index = 1)
	{
		int counter = 0;
		foreach (Step step in this._detectionSteps)
		{
			if (step.GetType() == stepType.GetType())
			{
				counter++;

				if (index == counter)
				{
					return step;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Applies the value to every BurnStep in the chain; other steps are unaffected.
	/// </summary>
	public void SetUserVariable(String customVariable)
	{
		foreach (Step step in this._detectionSteps)
		{
			if (step is BurnStep)
			{
				(step as BurnStep).UserVariable = customVariable;
			}
		}
	}

	public void AddVectorData(String path)
	{
		this.TestVectorData.Add(path);
	}

	public void RemoveVectorData(Int32 index)
	{
		this.TestVectorData.RemoveAt(index);
	}

	/// <summary>
	/// Replace the spaces in a filename with underscores
	/// </summary>
	/// <param name="path">The full path of the file</param>
	/// <returns>The filename with spaces replaced</returns>
	private static String GetImageFileName(String path)
	{
		String filename = Path.GetFileName(path);
		// Only the file name part is kept, so C:\data\my tile.png becomes my_tile.png. Images with
		// the same name in different folders therefore map to the same entry.
		if (filename.Contains(" "))
		{
			filename = filename.Replace(' ', '_');
		}

		return filename;
	}

	/// <summary>
	/// Determines whether an image with the given path is already included
	/// </summary>
	/// <param name="path">The path to test</param>
	/// <returns>true if the image is already a test image in this chain</returns>
	public Boolean ContainsTestImage(String path)
	{
		String filename = GetImageFileName(path);

		return this.TestImages.Contains(filename);
	}

	/// <summary>
	/// Duplicates are not rejected, so call ContainsTestImage first. With copy set, the file is
	/// copied into the temp TestImages folder and replaces any file of the same name. The return
	/// value joins the source directory with the sanitized name, so C:\data\my tile.png gives
	/// C:\data\my_tile.png, which is not where the copy is.
	/// </summary>
	public String AddTestImage(String path, Boolean copy = true)
	{
		String filename = GetImageFileName(path);

		this.TestImages.Add(filename);

		if (copy)
		{
			String testimageDir = $"{TempFolder.TempFolderPath(this._folderName)}\\TestImages\\{filename}";
			System.IO.File.Copy(path, testimageDir, true);
		}

		return Path.Combine(Path.GetDirectoryName(path), filename);
	}

	public void RemoveTestImage(Int32 index)
	{
		String filename = this.TestImages[index];

		String testimageDir = $"{TempFolder.TempFolderPath(this._folderName)}\\TestImages\\{filename}";
		// A failed delete is ignored, so the list entry and the sample points are still removed.
		try
		{
			System.IO.File.Delete(testimageDir);
		}
		catch { }

		this.TestImages.RemoveAt(index);

		// Delete all sample points at this image
		foreach (MlStep step in this.GetMlSteps())
		{
			step.RemoveAllSamplePointsImage(filename);
		}
	}

	public void RemoveTestImages()
	{
		// Runs backwards so that each RemoveAt leaves the remaining lower indices valid.
		for (Int32 i = this.TestImages.Count - 1; i >= 0; i--)
		{
			this.RemoveTestImage(i);
		}
	}

	/// <summary>
	/// Every step is notified, including the one that changed.
	/// </summary>
	private void OnStepChanged(Step changedStep, StepChangeType changeType)
	{
		foreach (Step step in this._detectionSteps)
		{
			step.OnStepChanged(changedStep, changeType);
		}
	}

	/// <summary>
	/// Subscribes the chain to the step's changes, passes the temp folder name to sample image
	/// steps and links the step back to this chain.
	/// </summary>
	public void AddDetectionStep(Step step)
	{
		// add event handlers
		step.StepChanged += this.OnStepChanged;

		// add detection step to list
		this._detectionSteps.Add(step);

		this.SetTextureFolder(step);
		step.Chain = this;
	}

	private void SetTextureFolder(Step step)
	{
		if (step is SampleImageStep)
		{
			(step as SampleImageStep).SetTextureFolder(this._folderName);
		}
	}

	/// <summary>
	/// Disconnects every input connector that reads from the removed step before dropping it, so no
	/// remaining step pulls images from a step that is no longer in the chain.
	/// </summary>
	public void RemoveDetectionStep(Step stepRemove)
	{
		// clear connections
		foreach (Step step in this._detectionSteps)
		{
			for (Int32 i = 0; i < step.NumberOfInputConnectors; i++)
			{
				if (step.InputConnectors[i].ConnectedOutputConnector != null &&
				    step.InputConnectors[i].ConnectedOutputConnector.DetectionStep == stepRemove)
				{
					step.InputConnectors[i].ConnectedOutputConnector = null;
				}
			}
		}

		this._detectionSteps.Remove(stepRemove);
	}

	/// <summary>
	/// Read-only view over the live list, so it reflects later additions and removals.
	/// </summary>
	public IList<Step> GetDetectionSteps()
	{
		return this._detectionSteps.AsReadOnly();
	}
	public IList<String> GetTestVectors()
	{
		return this.TestVectorData.AsReadOnly();
	}

	/// <summary>
	/// Builds new full paths into the temp TestImages folder, whether or not the file was actually
	/// copied or extracted there.
	/// </summary>
	public IList<String> GetTestImages()
	{
		List<String> imageList = new List<String>();

		foreach (String image in this.TestImages)
		{
			String testimageFullPath = $"{TempFolder.TempFolderPath(this._folderName)}\\TestImages\\{image}";

			imageList.Add(testimageFullPath);
		}

		return imageList.AsReadOnly();
	}

	public String GetTestImage(Int32 index)
	{
		return TempFolder.TempFolderPath(this._folderName) + "\\TestImages\\" + this.TestImages[index];
	}

	/// <summary>
	/// Removing the folder first leaves it clean and empty. Both subfolders must exist, because
	/// Save zips them with ZipFile.CreateFromDirectory.
	/// </summary>
	private static void CreateTempFolder(String folderName)
	{
		if (Directory.Exists(TempFolder.TempFolderPath(folderName)))
		{
			// remove directory and files
			TempFolder.Remove(folderName);
		}

		// create temp folder
		TempFolder.EnsureExists(folderName, false);

		// add subfolder "TestImages"
		Directory.CreateDirectory(TempFolder.TempFolderPath(folderName) + "\\TestImages");
		Directory.CreateDirectory(TempFolder.TempFolderPath(folderName) + "\\BackProjectSamples");
	}

	public void Save(String filename)
	{
		TextureFilterChainXmlSerializer serializer = new();
		serializer.Save(this, filename);

		// For chain.xml this yields chain.TestImages.tfz. An older archive is deleted first
		// because ZipFile.CreateFromDirectory will not overwrite. The base directory is included,
		// so entries sit under TestImages/ and extract back into that subfolder.
		String testImagesPath = Path.ChangeExtension(filename, ".TestImages.tfz");
		if (File.Exists(testImagesPath))
		{
			File.Delete(testImagesPath);
		}
		ZipFile.CreateFromDirectory(Path.Combine(TempFolder.TempFolderPath(this._folderName), "TestImages"), testImagesPath, CompressionLevel.Optimal, true);

		String tempBackProjectSampleTiles = Path.ChangeExtension(filename, ".BackProjectSamples.tfz");
		if (File.Exists(tempBackProjectSampleTiles))
		{
			File.Delete(tempBackProjectSampleTiles);
		}
		ZipFile.CreateFromDirectory(Path.Combine(TempFolder.TempFolderPath(this._folderName), "BackProjectSamples"), tempBackProjectSampleTiles, CompressionLevel.Optimal, true);
	}

	public static TextureFilterChain Load(String filename, Boolean extractTestImages, String folderName = "textureFilter", String customVariable = "")
	{
		try
		{
			CreateTempFolder(folderName);

			TextureFilterChainXmlSerializer serializer = new TextureFilterChainXmlSerializer();
			TextureFilterChain textureFilter = serializer.Load(filename, folderName);

			textureFilter._folderName = folderName;

			// Extraction must come after serializer.Load, because the serializer constructs a new
			// chain whose constructor wipes the temp folder again. Extracting earlier would lose
			// the files.
			ExtractTestImages(filename, folderName, extractTestImages);
			ExtractBackProjectSamples(filename, folderName);

			textureFilter.CheckStepProperties();

			// An empty customVariable leaves the BurnStep values read from the file unchanged.
			if (customVariable.Length > 0)
			{
				textureFilter.SetUserVariable(customVariable);
			}

			if (textureFilter.TestVectorData == null)
			{
				textureFilter.TestVectorData = new List<string>();
			}

			return textureFilter;
		}
		catch
		{
			// Any exception, including an unsupported XML element, is swallowed, and the caller
			// gets null.
			return null;
		}
	}

	private void CheckStepProperties()
	{
		foreach (Step step in this._detectionSteps)
		{
			step.CheckProperties();
		}
	}

	private static void ExtractBackProjectSamples(String filename, String folderName)
	{
		String tempBackProjectSampleTiles = Path.ChangeExtension(filename, ".BackProjectSamples.tfz");
		if (File.Exists(tempBackProjectSampleTiles))
		{
			// Archives made by Save carry the BackProjectSamples folder name, so extracting into
			// the temp root restores that subfolder.
			ZipFile.ExtractToDirectory(tempBackProjectSampleTiles, TempFolder.TempFolderPath(folderName));
		}
	}

	private static void ExtractTestImages(String filename, String folderName, Boolean extractTestImages)
	{
		// When this is false, TestImages still lists the names read from the XML, but the files
		// are not placed in the temp folder.
		if (extractTestImages)
		{
			// extract test images
			String testImagesPath = Path.ChangeExtension(filename, ".TestImages.tfz");
			if (File.Exists(testImagesPath))
			{
				ZipFile.ExtractToDirectory(testImagesPath, TempFolder.TempFolderPath(folderName));
			}
		}
	}

	public Boolean Validate()
	{
		// iterate over each detection step and check if its valid
		foreach (Step step in this._detectionSteps)
		{
			// Stops at the first step that fails validation.
			if (!step.Validate())
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Get the combined training status of all MlSteps
	/// </summary>
	/// <returns>The highest training status of all MlSteps, or 'Trained' if there are none</returns>
	public MlStepTrainingStatus GetMlStepsTrainingStatus()
	{
		MlStepTrainingStatus overallStatus = MlStepTrainingStatus.Trained;

		// "Highest" means the enum's numeric order, so the result depends on how
		// MlStepTrainingStatus declares its values.
		foreach (MlStep step in this.GetMlSteps())
		{
			MlStepTrainingStatus stepStatus = step.GetTrainingStatus();

			// overwrite the overall result

			if (stepStatus > overallStatus)
			{
				overallStatus = stepStatus;
			}
		}

		return overallStatus;
	}

	public Boolean HasMlStep()
	{
		return this.GetDetectionSteps().OfType<MlStep>().Any();
	}

	public List<MlStep> GetMlSteps()
	{
		List<MlStep> mlSteps = new List<MlStep>();
		foreach (Step step in this.GetDetectionSteps())
		{
			if (step is MlStep)
			{
				mlSteps.Add(step as MlStep);
			}
		}

		return mlSteps;
	}

	/// <summary>
	/// Returns the first sample image step in list order, or null if there is none.
	/// </summary>
	public SampleImageStep GetSampleImageStep()
	{
		foreach (Step step in this.GetDetectionSteps())
		{
			if (step is SampleImageStep)
			{
				return step as SampleImageStep;
			}
		}

		return null;
	}
}
