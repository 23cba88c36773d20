using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Writer {
	public class Mdl9Writer : ObjectWriter {
		#region private fields
		private readonly XWriter xWriter;
		#endregion

		public Mdl9Writer( ITextureCache textureCache ) : base( ["mdl", "mdl"], ["FS2004 MDL scenery object", "FS2004 MDL aircraft object"],
			[ShortFormat.MDL_9_SCENERY, ShortFormat.MDL_9_AIRCRAFT], new MultipleRepresentationSupport[2] ) {
			xWriter = new XWriter( textureCache );
		}

		#region private methods
		private void processOutputHandler( object sendingProcess, DataReceivedEventArgs outLine ) {
			// Null or empty lines, such as the null sent at end of stream, are not forwarded.
			if( !string.IsNullOrEmpty( outLine.Data ) ) {
				RaiseLogEvent( outLine.Data, EventLogLevel.Information, "MakeMDL" );
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Checks the writer settings if all neccessary settings are set to a valid value
		/// </summary>
		/// <param name="visualFeedback">Provides feedback to the user via visual dialog boxes</param>
		/// <param name="format">Choose specific subwriter within a component</param>
		/// <returns>Result of the check, true means success</returns>
		public override bool CheckSettingsCorrectForUsage( bool visualFeedback, ShortFormat format ) {

			// MakeMDL needs a dot as the decimal separator. Only the current thread's culture is
			// checked here, not the system setting.
			if( Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator != "." ) {
				RaiseFeedback( visualFeedback, "The decimal character on your machine is not set to dot. " +
					"This is required for MakeMDL to run, please change it in your Windows Regional settings in the Control Panel." );
				return false;
			}

			// The extension is compared after lowercasing, so ".EXE" is accepted as well.
			if( !File.Exists( ObjectWriterSettings.Default.MakeMDLPath ) || Path.GetExtension( ObjectWriterSettings.Default.MakeMDLPath.ToLower() ) != ".exe" ) {
				RaiseFeedback( visualFeedback, "Failed to locate MakeMDL, please update the path in the options" );
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes an mdl file from the given object model.
		/// </summary>
		/// <param name="fileName">Absolute path with the FS2004 file name.</param>
		/// <param name="objectModel">Valid object model.</param>
		/// <param name="format">Choose specific subwriter within a component</param>
		protected override void WriteFormat( string fileName, ObjectModel objectModel, ShortFormat format ) {
			// The base Write has checked the file lock and the settings, and logs start and end.

			// create FS2004 file names
			var sFS2004_X_File = Path.Combine( Path.GetDirectoryName( fileName ), Path.GetFileNameWithoutExtension( fileName ) + ".x" );
			var sFS2004_MDL_File = Path.Combine( Path.GetDirectoryName( fileName ), Path.GetFileNameWithoutExtension( fileName ) + ".mdl" );

			// extract MDL path from fullname
			string workingdirectory = Path.GetDirectoryName( sFS2004_MDL_File );

			// mcx_temp file name
			string filename_mcx_temp = Path.Combine( Path.GetDirectoryName( fileName ), "_MCX_temp.x" );

			// check for big parts
			foreach( StatisticsLod sLOD in objectModel.GetStatistics().StatisticsLodList ) {
				// This check runs before any file is written. An object that is too large
				// therefore leaves no temporary .x file behind.
				if( sLOD.Vertices > 65535 ) {
					RaiseLogEvent( "This object has over 65535 vertices and can not be exported to FS2004 MDL", EventLogLevel.Error );

					return;
				}
			}

			// The split works on a clone, so the caller's model never changes. The part counts
			// taken before and after it decide the optimize flag below.
			ObjectModel model = objectModel.Clone();
			int nParts = model.ModelPartList.Count;
			// Parts above 21835 vertices are split. With the 65535 check above, no split part can
			// exceed that limit.
			ModelPartSplitter.SplitParts( model, 21835, int.MaxValue, MaterialChangeMode.FS2004 );
			int nNewParts = model.ModelPartList.Count;

			xWriter.Write( filename_mcx_temp, model, format == ShortFormat.MDL_9_AIRCRAFT ? ShortFormat.X_9_AIRCRAFT : ShortFormat.X_9_SCENERY );
			// An aircraft is written as one X file per representation and LOD; MakeMDL starts from the highest LOD.
			if( format == ShortFormat.MDL_9_AIRCRAFT )
				filename_mcx_temp = XWriter.GetHighestLodFileName( filename_mcx_temp, model );

			#region MakeMDL
			using( var makeMDL = new Process() ) {
				// set start info
				makeMDL.StartInfo.WorkingDirectory = workingdirectory;
				makeMDL.StartInfo.UseShellExecute = false;
				makeMDL.StartInfo.RedirectStandardOutput = true;
				makeMDL.StartInfo.FileName = ObjectWriterSettings.Default.MakeMDLPath;
				if( ObjectWriterSettings.Default.SampleXML )
					makeMDL.StartInfo.Arguments += "/xml ";
				if( ObjectWriterSettings.Default.NoCrash )
					makeMDL.StartInfo.Arguments += "/crash- ";
				if( ObjectWriterSettings.Default.KeepASMFile )
					makeMDL.StartInfo.Arguments += "/keep ";
				// Optimization is asked for only when no part was split. Once splitting has added
				// parts, "/optimize-" is passed instead.
				if( nParts == nNewParts ) {
					makeMDL.StartInfo.Arguments += "/optimize ";
				} else {
					makeMDL.StartInfo.Arguments += "/optimize- ";
				}
				// Index 1 selects the aircraft switch "/ta", and every other index selects "/ts".
				// This matches the order of GetDescription.
				if( format == ShortFormat.MDL_9_AIRCRAFT )
					makeMDL.StartInfo.Arguments += "/ta ";
				else
					makeMDL.StartInfo.Arguments += "/ts ";

				// The output and input paths are quoted so that directories containing spaces stay
				// single arguments. "/batch" comes last among the switches, before the paths.
				makeMDL.StartInfo.Arguments += "/batch /out:\"" + sFS2004_MDL_File + "\" \"" + filename_mcx_temp + "\"";

				makeMDL.StartInfo.CreateNoWindow = true;

				// hook up output data event
				makeMDL.OutputDataReceived += new DataReceivedEventHandler( processOutputHandler );

				// start process
				makeMDL.Start();

				// read output data asynchronously
				makeMDL.BeginOutputReadLine();

				// wait for it to end
				makeMDL.WaitForExit();
			}
			#endregion

			if( ObjectWriterSettings.Default.KeepXFile ) {
				// keep X file
				File.Copy( filename_mcx_temp, sFS2004_X_File, true );
			}

			// The temp file is deleted only after the optional copy to the .x target. Removing it
			// first would make that copy fail.
			File.Delete( filename_mcx_temp );

			// ASM file handling, there are 2 files to be considered _MCX_temp.asm (tempfile) and _MCX_temp_0.asm (original)
			if( !ObjectWriterSettings.Default.KeepASMFile ) {
				string asm_full_name = Path.ChangeExtension( sFS2004_MDL_File, ".asm" );
				// This is a plain string replace, not an extension change. It acts on every ".x"
				// in the full temp path, directory part included.
				string asm_org_name = filename_mcx_temp.Replace( ".x", "_0.asm" );

				// remove asm and org file
				if( File.Exists( asm_full_name ) ) {
					File.Delete( asm_full_name );
				}
				if( File.Exists( asm_org_name ) ) {
					File.Delete( asm_org_name );
				}
			} else {
				// keep asm file and adjust
				string asm_full_name = Path.ChangeExtension( sFS2004_MDL_File, ".asm" );
				string asm_mcx_temp_name = filename_mcx_temp.Replace( ".x", ".asm" );
				string asm_org_name = filename_mcx_temp.Replace( ".x", "_0.asm" );
				// A plain replace like this also rewrites any ".mdl" that appears earlier in the
				// directory part of the path.
				string asm_org_target_name = sFS2004_MDL_File.Replace( ".mdl", "_0.asm" );

				// move org file to target name
				if( File.Exists( asm_org_name ) ) {
					File.Copy( asm_org_name, asm_org_target_name, true );
					File.Delete( asm_org_name );
				}

				// move mcx_temp file to target name
				if( File.Exists( asm_mcx_temp_name ) ) {

					// An .asm file already present at the target name is overwritten, like the
					// org file above.
					File.Copy( asm_mcx_temp_name, asm_full_name, true );
					File.Delete( asm_mcx_temp_name );

					// change include to correct filename
					ChangeASMInclude( asm_full_name, asm_org_target_name );
				}

			}

			// log and delete file
			string sLogFileName = Path.ChangeExtension( sFS2004_MDL_File, "log" );
			// Every line MakeMDL writes to its log is passed on at WARNING level, whatever its
			// content. The log is then removed.
			if( File.Exists( sLogFileName ) ) {
				using( StreamReader sr = new StreamReader( sLogFileName ) ) {
					while( !sr.EndOfStream ) {
						string line = sr.ReadLine();
						RaiseLogEvent( line, EventLogLevel.Warning );
					}
					sr.Close();
				}
				// delete log
				File.Delete( sLogFileName );
			}

		}
		#endregion

		/// <summary>
		/// Modifies the include path within the asm file to point to the new asm filename
		/// </summary>
		/// <param name="filename">Filename of asm file (including path) to be modified</param>
		/// <param name="newincludename">New include name</param>
		private void ChangeASMInclude( string filename, string newincludename ) {
			// The rewrite goes to the fixed name "_MCX_temp.asm" in the same folder. This is the
			// name the moved file just left, so it is free at this point.
			string tempname = Path.GetDirectoryName( filename ) + "\\_MCX_temp.asm";

			using( StreamReader sr = new StreamReader( filename ) ) {
				using( StreamWriter sw = new StreamWriter( tempname ) ) {
					while( !sr.EndOfStream ) {
						string line = sr.ReadLine();
						// Every line that mentions both "include" and "_MCX_temp" is replaced
						// whole with a bare file name and no path. This works because both files
						// share one directory.
						if( line.Contains( "include" ) && line.Contains( "_MCX_temp" ) ) {
							line = "   include " + Path.GetFileName( newincludename );
						}
						sw.WriteLine( line );
					}
					sr.Close();
					sw.Close();
				}
			}

			// copy temp to filename
			File.Copy( tempname, filename, true );
			File.Delete( tempname );
		}
	}
}
