using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Reader
{
	/// <summary>
	/// Is responsible for instantiating the correct reader for the correct file
	/// It checks all objects in the application that can read files, and chooses the correct one
	/// </summary>
	public sealed class AllObjectReader : ObjectReader, IAllObjectReader, IReaderWriterInfo, IReceiveImportObjects, ITransmitSceneryChanged, ITransmitObjectChanged, IDisposable
	{
		private readonly List<ObjectReader> readerList;
		private readonly BackgroundWorker bw;
		private readonly IErrorReporter _errorReporter;

		#region TransmitSceneryChanged Members

		public event SceneryChanged SceneryChanged;
		public event ObjectChanged ObjectChanged;

		private void RaiseSceneryChanged(Scenery scen)
		{
			if (SceneryChanged != null)
				SceneryChanged(SceneryChangeLevel.NewScenery, scen);
		}

		private void RaiseObjectChanged(ObjectModel objectModel)
		{
			if (ObjectChanged != null)
				ObjectChanged(ObjectChangeLevel.NewObject, objectModel, this, "New object");
		}
		#endregion

		#region ReceiveImportObject Members

		public void OnImportObjects(IEnumerable<string> filenames)
		{
			foreach (string filename in filenames)
				Read(filename);
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			EventDistributor.Instance.UnRegisterComponent(this);
		}

		#endregion

		/// <summary>
		/// Background worker calls this function to read a file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			// Runs on the worker thread, so the reader's log and progress events are raised off
			// the UI thread.
			string filename = Convert.ToString(e.Argument);
			e.Result = ReadScenery(filename);
		}

		/// <summary>
		/// Handle the completion of a background job of object reading
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Result is not read when DoWork threw, since reading it would rethrow; the error is
			// logged and the empty-scenery path is taken.
			if (e.Error != null)
				RaiseLogEvent(e.Error.Message, EventLogLevel.Error);
			Scenery scenery = e.Error == null ? e.Result as Scenery : null;
			if (scenery == null)
			{
				// An empty scenery is still broadcast, so listeners always get a change after an
				// import.
				RaiseSceneryChanged(new Scenery());
				return;
			}
			if (ObjectReaderSettings.Default.LoadUntextured)
			{
				foreach (ObjectModel objectModel in scenery.ObjectModelList)
				{
					foreach (Material m in objectModel.MaterialList)
					{
						m.RemoveAllTextures();
					}
				}
			}
			scenery.ActivateFirstModel();
			RaiseSceneryChanged(scenery);
			RaiseObjectChanged(scenery.ActiveObjectModel);
		}


		private Scenery ReadScenery(string filename)
		{
			try
			{
				// Temporary files from any earlier import are removed before reading.
				TempFolder.Remove("");

				// Check whether file exits
				if (!File.Exists(filename))
				{
					RaiseLogEvent("The file does not exist: " + filename, EventLogLevel.Error);
					return new Scenery();
				}

				// Check whether file is locked by another process
				if (FileLocked.IsFileLocked(filename, FileAccess.Read))
				{
					RaiseLogEvent("The file is in use by another process and can't be opened now: " + filename, EventLogLevel.Error);
					return new Scenery();
				}

				// Find reader, go thru all object readers and check whether they can read the object file
				foreach (ObjectReader r in this.readerList)
					if (r.CanRead(filename))
					{
						// ObjectReader.Read cleans the objects, drops empty ones and runs CleanUp.
						return r.Read(filename) ?? new Scenery();
					}
				RaiseLogEvent("No reader supports reading object: " + filename, EventLogLevel.Error);
				return new Scenery();
			}
			catch (NotAllowedReadException e)
			{
				RaiseLogEvent(e.Message, EventLogLevel.Error);
			}
			catch (Exception e)
			{
				// A file that can't be read is reported in the event log (and to the error reporter
				// when there is one); the caller gets an empty scenery.
				RaiseLogEvent("An error occured during importing " + filename + ": " + e.Message, EventLogLevel.Error);
				if (_errorReporter != null)
				{
					FileProcessException error = new FileProcessException("An error occured during importing " + filename, e, filename);
					_errorReporter.ReportError(error);
				}
			}
			finally
			{
				// Runs on every path, including the success path where r.CleanUp has already run,
				// so all readers drop their per-file state.
				CleanReaders();
			}
			return new Scenery();
		}

		private static List<ObjectReader> GetReaderList(ObjectReaderFactory factory)
		{
			// One reader of each type the factory builds
			List<ObjectReader> readers = new List<ObjectReader>();
			foreach (ObjectReaderType type in Enum.GetValues(typeof(ObjectReaderType)))
			{
				if (type == ObjectReaderType.All)
					continue;
				ObjectReader reader = factory.CreateReader(type);
				// Readers that report a parent are left out of the list and are not tried on
				// their own.
				if (!reader.HasParentReader)
					readers.Add(reader);
			}
			return readers;
		}

		/// <summary>
		/// Initialize object
		/// </summary>
		internal AllObjectReader(ObjectReaderFactory factory, IErrorReporter errorReporter = null) : this(GetReaderList(factory), errorReporter)
		{
		}

		private AllObjectReader(List<ObjectReader> readers, IErrorReporter errorReporter) : base(false,
			readers.SelectMany(r => r.Extensions).ToArray(), readers.SelectMany(r => r.Descriptions).ToArray(),
			readers.SelectMany(r => r.ShortFormats).ToArray(), [], false, TextureLayoutStyle.NotSpecified, true)
		{
			bw = new BackgroundWorker();
			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			readerList = readers;
			_errorReporter = errorReporter;
		}


		/// <summary>
		/// Get filter strings, which helps the form determine which files are possible to read
		/// </summary>
		/// <returns></returns>
		public string GetFilterString()
		{
			StringBuilder filter = new StringBuilder();
			foreach (ObjectReader reader in readerList)
			{
				string[] extensions = reader.Extensions;
				string[] descriptions = reader.Descriptions;
				for (int i = 0; i < extensions.Length; i++)
				{
					// Assumes each extension has a description at the same index, and builds pairs
					// like "AC3D object (*.ac)|*.ac|".
					filter.Append(String.Format("{0} (*.{1})|*.{1}|", descriptions[i], extensions[i]));
				}
			}
			filter.Append("All files (*.*)|*.*");
			return filter.ToString();
		}

		/// <summary>
		/// Clean all readers after a file has been read
		/// </summary>
		public void CleanReaders()
		{
			foreach (ObjectReader reader in readerList)
			{
				reader.CleanUp();
			}
		}

		/// <summary>
		/// Reads a file synchronously
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public Scenery ReadDirect(string filename)
		{
			return ReadScenery(filename);
		}


		/// <summary>
		/// Read a file
		/// </summary>
		/// <param name="filename"></param>
		public void Read(string filename)
		{
			// Only one import runs at a time; a request made while busy is logged and dropped, not
			// queued.
			if (!bw.IsBusy)
				bw.RunWorkerAsync(filename);
			else
				RaiseLogEvent("Background worker still busy, failed to start reading " + filename, EventLogLevel.Error);
		}

		public dynamic ReadObject(string filename)
		{
			return ReadDirect(filename);
		}

		internal override Scenery ReadFormat(string filename, List<string> liveries = null)
		{
			return ReadScenery(filename);
		}

		public override bool CanRead(string filename)
		{
			return readerList.Any(r => r.CanRead(filename));
		}

		internal override void CleanUp()
		{
		}

		public List<string> GetDescriptions() => Descriptions.ToList();

		public List<string> GetExtensions() => Extensions.ToList();

		public List<ShortFormat> GetShortFormats() => ShortFormats.ToList();

		public List<string> GetDescriptionExtensionStrings() => Descriptions.Select((d, i) => $"{d} (*.{Extensions[i]})").ToList();
	}
}
