using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using EvviRex.Interfaces;

namespace EvviRex.ObjectReader
{
	/// <summary>
	/// Is responsible for instantiating the correct reader for the correct file
	/// It checks all objects in the application that can read files, and chooses the correct one
	/// </summary>
	public sealed class AllObjectReader : TransmitEventLogMessage, ReceiveImportObject, TransmitSceneryChanged, TransmitObjectChanged, IDisposable
	{
		private readonly List<ISceneryReader> readerList;
		private readonly BackgroundWorker bw;
		private readonly IErrorReporter _errorReporter;

		#region TransmitSceneryChanged Members

		public event EventLogMessage EventLogMessage;
		public event SceneryChanged SceneryChanged;
		public event ObjectChanged ObjectChanged;

		private void RaiseSceneryChanged(Scenery scen)
		{
			if (SceneryChanged != null)
				SceneryChanged(SceneryChangeLevel.NONE, scen);
		}

		private void RaiseObjectChanged(ObjectModel obj)
		{
			if (ObjectChanged != null)
				ObjectChanged(ObjectChangeLevel.NONE, obj, this, "New object");
		}
		#endregion

		#region ReceiveImportObject Members

		public void OnImportObject(string filename)
		{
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
			Scenery obj = ReadScenery(filename);
			e.Result = obj;
		}

		/// <summary>
		/// Handle the completion of a background job of object reading
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Result is null when DoWork threw; reading Result then rethrows, so this path depends
			// on ReadScenery catching its own errors.
			Scenery o = e.Result as Scenery;
			if (o == null)
			{
				// An empty scenery is still broadcast, so listeners always get a change after an
				// import.
				RaiseSceneryChanged(new Scenery());
				return;
			}
			if (ObjectReaderSettings.Default.LoadUntextured)
			{
				foreach (ObjectModel obj in o.ObjectModelList)
				{
					foreach (Material m in obj.MaterialList)
					{
						m.RemoveTextures();
					}
				}
			}
			o.ActivateFirstModel();
			RaiseSceneryChanged(o);
			RaiseObjectChanged(o.ActiveObjectModel);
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
					RaiseLogEvent("The file does not exist: " + filename, EventLogLevel.ERROR);
					return new Scenery();
				}

				// Check whether file is locked by another process
				if (FileLocked.IsFileLocked(filename, FileAccess.Read))
				{
					RaiseLogEvent("The file is in use by another process and can't be opened now: " + filename, EventLogLevel.ERROR);
					return new Scenery();
				}

				// Find reader, go thru all object readers and check whether they can read the object file
				foreach (ISceneryReader r in this.readerList)
					if (r.CanRead(filename))
					{
						Scenery s = r.Read(filename);
						// Clean up objects
						bool replaceLights = ObjectReaderSettings.Default.ReplaceEffectsByLights;
						ObjectModel3DSettingsWrapper wrapper = new ObjectModel3DSettingsWrapper();
						double smallTriangleLimit = wrapper.SmallTriangleLimit;
						bool collapseModelParts = wrapper.CollapseModelParts;
						bool removeMirrorTranform = wrapper.RemoveMirrorTransform;
						// Runs backwards because objects with no nodes left are removed from this
						// list during the loop.
						for (int i = s.ObjectModelList.Count - 1; i >= 0; i--)
						{
							ObjectModel currentObject = s.ObjectModelList[i];
							// This is backwards compatible, starting with the highest LOD
							currentObject.ActiveLOD = currentObject.GetHighestLOD();
							List<string> cleanItems = currentObject.CleanUp(smallTriangleLimit, collapseModelParts, removeMirrorTranform);
							if (currentObject.NodeList.Count == 0)
							{
								s.RemoveItem(currentObject);
							}
							else if (cleanItems != null && cleanItems.Count > 0)
							{
								RaiseLogEvent("Cleaning object: " + currentObject.Name, EventLogLevel.INFO);
								foreach (String st in cleanItems)
									RaiseLogEvent(st, EventLogLevel.INFO);
							}
							if (replaceLights)
								currentObject.ReplaceEffectsByLights();
						}
						r.CleanUp();
						return s;
					}
				RaiseLogEvent("No reader supports reading object: " + filename, EventLogLevel.ERROR);
				return new Scenery();
			}
			catch (NotAllowedReadException e)
			{
				RaiseLogEvent(e.Message, EventLogLevel.ERROR);
			}
			catch (Exception e)
			{
				// Without an error reporter the exception is rethrown; on the background worker it
				// then shows up through RunWorkerCompleted.
				if (_errorReporter != null)
				{
					FileProcessException m = new FileProcessException("An error occured during importing " + filename, e, filename);
					_errorReporter.ReportError(m);
				}
				else
					throw;
			}
			finally
			{
				// Runs on every path, including the success path where r.CleanUp has already run,
				// so all readers drop their per-file state.
				CleanReaders();
			}
			return new Scenery();
		}

		private static List<ISceneryReader> GetReaderList()
		{
			// Find all classes with this interface
			List<ISceneryReader> lst = new List<ISceneryReader>();
			Assembly myassembly = Assembly.GetExecutingAssembly();
			Type objInterface = typeof(ISceneryReader);

			foreach (System.Type type in myassembly.GetTypes())
			{
				if (objInterface.IsAssignableFrom(type) && type != objInterface)
				{
					// Check if the type has a public constructor, if not continue
					ConstructorInfo[] cons = type.GetConstructors();
					// Only the first public constructor is invoked, with no arguments, so a reader
					// needs a parameterless constructor first.
					if (cons.Length == 0)
						continue;

					// Invoke the constructor
					object[] paramList = new object[0];
					ISceneryReader obj1 = (ISceneryReader)cons[0].Invoke(paramList);
					// Readers that report a parent are left out of the list and are not tried on
					// their own.
					if (!obj1.HasParentReader())
						lst.Add(obj1);
				}
			}
			return lst;
		}

		/// <summary>
		/// Initialize object
		/// </summary>
		public AllObjectReader(IErrorReporter errorReporter = null)
		{
			bw = new BackgroundWorker();
			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			readerList = GetReaderList();
			_errorReporter = errorReporter;
			EventDistributor.Instance.RegisterComponent(this);
		}

		~AllObjectReader()
		{
			EventDistributor.Instance.UnRegisterComponent(this);
		}

		private void RaiseLogEvent(string message, EventLogLevel level)
		{
			if (EventLogMessage != null)
				EventLogMessage(message, "AllObjectReader", DateTime.Now, level);
		}


		/// <summary>
		/// Get filter strings, which helps the form determine which files are possible to read
		/// </summary>
		/// <returns></returns>
		public static string GetFilterString()
		{
			StringBuilder s = new StringBuilder();
			// Creates new reader instances each time it is called, and each one registers with
			// EventDistributor in its constructor.
			List<ISceneryReader> list = GetReaderList();
			foreach (ISceneryReader e in list)
			{
				string[] e1 = e.GetExtension();
				string[] e2 = e.GetDescription();
				for (int i = 0; i < e1.Length; i++)
				{
					// Assumes each extension has a description at the same index, and builds pairs
					// like "AC3D object (*.ac)|*.ac|".
					s.Append(String.Format("{0} (*.{1})|*.{1}|", e2[i], e1[i]));
				}
			}
			s.Append("All files (*.*)|*.*");
			return s.ToString();
		}

		/// <summary>
		/// Clean all readers after a file has been read
		/// </summary>
		public void CleanReaders()
		{
			foreach (ISceneryReader iSceneryReader in readerList)
			{
				iSceneryReader.CleanUp();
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
				RaiseLogEvent("Background worker still busy, failed to start reading " + filename, EventLogLevel.ERROR);
		}
	}
}
