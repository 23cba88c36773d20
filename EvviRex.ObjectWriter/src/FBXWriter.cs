/*
 * Exports an ObjectModel as an ASCII FBX 7.5 text document. Write first checks that the target is
 * not locked. It then streams five sections in a fixed order through the shared outFile writer:
 * header and global settings, object-type definitions with counts and property templates, the
 * objects themselves, and finally the connections that link them. The objects are one geometry per
 * model part, one model per node, materials with their texture layers, and one video per texture
 * path. Every object gets a random numeric UID from AssignUID, stored in uidDict under a short key
 * such as "part0", "node3", "mat1", "mat1_tex2" or "vid2". The connections section only looks
 * these keys up, so it must run after all objects have been written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using EvviRex.Interfaces;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;

namespace EvviRex.ObjectWriter
{
	/// <summary>
	/// Writer for 3D scene in FBX file format. (7.5.0 format)
	/// </summary>
	public class FBXWriter : IObjectWriter, TransmitEventLogMessage, TransmitProgressMessage
	{
		/// <summary>
		/// Open only while Write runs. Every Write* helper appends to it, so the helpers work only
		/// between the StreamWriter creation and the Close call in Write.
		/// </summary>
		private StreamWriter outFile;
		/// <summary>
		/// Maps each short object key to its FBX UID. AssignUID fills it while objects are written,
		/// and WriteConnections reads it. A new dictionary is made on each Write, so UIDs differ
		/// from one export to the next.
		/// </summary>
		private Dictionary<string, int> uidDict;

		#region TransmitMessage interfaces
		/// <summary>
		/// Subscribers receive the message text, the source name "FBXWriter", the local time and a
		/// level, as raised by RaiseLogEvent.
		/// </summary>
		public event EventLogMessage EventLogMessage;
		/// <summary>
		/// Write raises 0 when it starts and 1 when it finishes. No intermediate values are sent.
		/// </summary>
		public event ProgressMessage ProgressMessage;

		/// <summary>
		/// Constructor, sets the object active.
		/// </summary>
		public FBXWriter()
		{
			// Registration with the shared distributor lasts until the finalizer below runs. That
			// happens only when the garbage collector finalizes this instance, not when Write
			// returns.
			EventDistributor.Instance.RegisterComponent(this);
		}

		/// <summary>
		/// Destructor, releases the object.
		/// </summary>
		~FBXWriter()
		{
			// Runs on the finalizer thread, at an unpredictable time after the writer becomes
			// unreachable.
			EventDistributor.Instance.UnRegisterComponent(this);
		}
		
		/// <returns>A list containing the human readable descriptions of the different file formats this parser supports.</returns>
		public string[] GetDescription()
		{
			return new string[] { "Autodesk FBX (ASCII)" };
		}

		/// <returns>A list containing the file extension representations of the different file formats this parser supports.</returns>
		public string[] GetExtension()
		{
			return new string[] { "fbx" };
		}

		/// <summary>
		/// Raises an event to log a message.
		/// </summary>
		/// <param name="message"></param>
		private void RaiseLogEvent(string message, EventLogLevel level)
		{
			// The null check skips the call when nobody has subscribed, because invoking a null
			// delegate would throw NullReferenceException.
			if(EventLogMessage != null) EventLogMessage(message, "FBXWriter", DateTime.Now, level);
		}
		/// <summary>
		/// Raises an event to inform about the progress of the operation.
		/// </summary>
		/// <param name="progress"></param>
		private void RaiseProgressEvent(double progress)
		{
			// Check if event has subscriber (if not CiW could crash otherwise)
			if (ProgressMessage != null) ProgressMessage(progress, "Writing FBX");
		}
		#endregion

		/// <summary>
		/// This method is called by ReadWindow before Write is called, as a first check wether all parameters are ok.
		/// If it returns false ReadWindow will cancel however.
		/// </summary>
		/// <param name="visualFeedback">Indicates if parameter check error should be displayed modal</param>
		/// <returns></returns>
		public bool CheckSettingsCorrectForUsage(bool visualFeedback, int subWriterIndex)
		{
			// No checks at this point
			return true;
		}

		/// <summary>
		/// Writes a file in the FBX format
		/// </summary>
		/// <param name="fileName">Should be *.fbx</param>
		/// <param name="objectModel">The model that shall be converted into a .fbx file</param>
		public void Write(String fileName, ObjectModel objectModel, int subWriterIndex)
		{
			// On a locked target, the method logs an error and returns before any progress event
			// or write, so the existing file on disk is left as it was.
			if (FileLocked.IsFileLocked(fileName, FileAccess.ReadWrite))
			{
				RaiseLogEvent("The file is in use by another process and can't be written now: " + fileName, EventLogLevel.Error);
				return;
			}

			// Reset for each export so that keys from a previous model cannot resolve to stale
			// UIDs in WriteConnections.
			uidDict = new Dictionary<string, int>();

			RaiseLogEvent("Starting writing of file " + fileName, EventLogLevel.Info);
			RaiseProgressEvent(0);

			// The false argument truncates any existing file instead of appending. The call order
			// below matters: WriteObject fills uidDict and WriteConnections reads it, so a key
			// looked up before it was assigned would throw KeyNotFoundException.
			outFile = new StreamWriter(fileName, false);
			WriteHeader();
			WriteDefinitions(objectModel);
			WriteObject(objectModel);
			WriteConnections(objectModel);
			// Close flushes the buffered text. Until then, the content on disk may be incomplete.
			outFile.Close();

			RaiseLogEvent("Finished writing of file " + fileName, EventLogLevel.Info);
			RaiseProgressEvent(1);
		}

		/// <summary>
		/// Writes only constants, apart from the creation timestamp. The axis, unit and time
		/// settings are the same for every model exported.
		/// </summary>
		private void WriteHeader()
		{
			// FBX version here is 7.5
			outFile.WriteLine("; FBX 7.5.0 project file");
			outFile.WriteLine("; Written by ModelConverterX");
			outFile.WriteLine("; ----------------------------------------------------");
			outFile.WriteLine("FBXHeaderExtension:  {");
			outFile.WriteLine("      FBXHeaderVersion: 1003");
			outFile.WriteLine("      FBXVersion: 7500");
			// Local time is read once so that all the timestamp fields describe the same instant.
			var currentTime = DateTime.Now;
			outFile.WriteLine("      CreationTimeStamp:  {");
			outFile.WriteLine("         Version: 1000");
			outFile.WriteLine("         Year: {0}", currentTime.Year);
			outFile.WriteLine("         Month: {0}", currentTime.Month);
			outFile.WriteLine("         Day: {0}", currentTime.Day);
			outFile.WriteLine("         Hour: {0}", currentTime.Hour);
			outFile.WriteLine("         Minute: {0}", currentTime.Minute);
			outFile.WriteLine("         Second: {0}", currentTime.Second);
			outFile.WriteLine("         Millisecond: {0}", currentTime.Millisecond);
			outFile.WriteLine("      }");
			outFile.WriteLine("      Creator: \"ModelConverterX\"");
			outFile.WriteLine("}");
			outFile.WriteLine("GlobalSettings:  {");
			outFile.WriteLine("    Version: 1000");
			outFile.WriteLine("    Properties70:  {");
			outFile.WriteLine("        P: \"UpAxis\", \"int\", \"Integer\", \"\",2");
			outFile.WriteLine("        P: \"UpAxisSign\", \"int\", \"Integer\", \"\",1");
			outFile.WriteLine("        P: \"FrontAxis\", \"int\", \"Integer\", \"\",1");
			outFile.WriteLine("        P: \"FrontAxisSign\", \"int\", \"Integer\", \"\",-1");
			outFile.WriteLine("        P: \"CoordAxis\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("        P: \"CoordAxisSign\", \"int\", \"Integer\", \"\",1");
			outFile.WriteLine("        P: \"OriginalUpAxis\", \"int\", \"Integer\", \"\",-1");
			outFile.WriteLine("        P: \"OriginalUpAxisSign\", \"int\", \"Integer\", \"\",1");
			outFile.WriteLine("        P: \"UnitScaleFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("        P: \"OriginalUnitScaleFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("        P: \"AmbientColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
			outFile.WriteLine("        P: \"DefaultCamera\", \"KString\", \"\", \"\", \"Producer Perspective\"");
			outFile.WriteLine("        P: \"TimeMode\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("        P: \"TimeSpanStart\", \"KTime\", \"Time\", \"\",0");
			outFile.WriteLine("        P: \"TimeSpanStop\", \"KTime\", \"Time\", \"\",46186158000");
			outFile.WriteLine("        P: \"CustomFrameRate\", \"double\", \"Number\", \"\",-1");
			outFile.WriteLine("    }");
			outFile.WriteLine("}");
		}

		private void WriteDefinitions(ObjectModel obj)
		{
			// Definitions declares how many objects of each type follow, plus a property template
			// with default values. The object blocks written later repeat only some of these
			// properties.
			outFile.WriteLine("; Object definitions");
			outFile.WriteLine(";------------------------------------------------------------------");
			outFile.WriteLine("Definitions:  {");
			outFile.WriteLine("    Version: 100");
			// The total is 1 GlobalSettings, plus one Model per node, one Material per material,
			// one Geometry per model part, and one Texture and one Video per texture path.
			// Example: 3 nodes, 2 materials, 2 parts and 1 texture give 1 + 3 + 2 + 2 + 2 = 10.
			outFile.WriteLine("    Count: {0}", 1 + obj.NodeList.Count + obj.MaterialList.Count + obj.ModelPartList.Count + 2 * obj.TextureList.Count);
			outFile.WriteLine("    ObjectType: \"GlobalSettings\" {");
			outFile.WriteLine("        Count: 1");
			outFile.WriteLine("    }");
			outFile.WriteLine("    ObjectType: \"Model\" {");
			// Matches WriteModels, which emits one Model block per NodeList entry.
			outFile.WriteLine("        Count: {0}", obj.NodeList.Count);
			outFile.WriteLine("        PropertyTemplate: \"FbxNode\" {");
			outFile.WriteLine("            Properties70:  {");
			outFile.WriteLine("                P: \"QuaternionInterpolate\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationOffset\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"RotationPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"ScalingOffset\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"ScalingPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"TranslationActive\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"TranslationMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"TranslationMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"TranslationMinX\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"TranslationMinY\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"TranslationMinZ\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"TranslationMaxX\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"TranslationMaxY\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"TranslationMaxZ\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationOrder\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationSpaceForLimitOnly\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationStiffnessX\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"RotationStiffnessY\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"RotationStiffnessZ\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"AxisLen\", \"double\", \"Number\", \"\",10");
			outFile.WriteLine("                P: \"PreRotation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"PostRotation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"RotationActive\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"RotationMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"RotationMinX\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationMinY\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationMinZ\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationMaxX\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationMaxY\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"RotationMaxZ\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"InheritType\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingActive\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"ScalingMax\", \"Vector3D\", \"Vector\", \"\",1,1,1");
			outFile.WriteLine("                P: \"ScalingMinX\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingMinY\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingMinZ\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingMaxX\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingMaxY\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"ScalingMaxZ\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"GeometricTranslation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"GeometricRotation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"GeometricScaling\", \"Vector3D\", \"Vector\", \"\",1,1,1");
			outFile.WriteLine("                P: \"MinDampRangeX\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MinDampRangeY\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MinDampRangeZ\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MaxDampRangeX\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MaxDampRangeY\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MaxDampRangeZ\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MinDampStrengthX\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MinDampStrengthY\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MinDampStrengthZ\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MaxDampStrengthX\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MaxDampStrengthY\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"MaxDampStrengthZ\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"PreferedAngleX\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"PreferedAngleY\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"PreferedAngleZ\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"LookAtProperty\", \"object\", \"\", \"\"");
			outFile.WriteLine("                P: \"UpVectorProperty\", \"object\", \"\", \"\"");
			outFile.WriteLine("                P: \"Show\", \"bool\", \"\", \"\",1");
			outFile.WriteLine("                P: \"NegativePercentShapeSupport\", \"bool\", \"\", \"\",1");
			outFile.WriteLine("                P: \"DefaultAttributeIndex\", \"int\", \"Integer\", \"\",-1");
			outFile.WriteLine("                P: \"Freeze\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"LODBox\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"Lcl Translation\", \"Lcl Translation\", \"\", \"A\",0,0,0");
			outFile.WriteLine("                P: \"Lcl Rotation\", \"Lcl Rotation\", \"\", \"A\",0,0,0");
			outFile.WriteLine("                P: \"Lcl Scaling\", \"Lcl Scaling\", \"\", \"A\",1,1,1");
			outFile.WriteLine("                P: \"Visibility\", \"Visibility\", \"\", \"A\",1");
			outFile.WriteLine("                P: \"Visibility Inheritance\", \"Visibility Inheritance\", \"\", \"\",1");
			outFile.WriteLine("            }");
			outFile.WriteLine("        }");
			outFile.WriteLine("    }");
			outFile.WriteLine("    ObjectType: \"Material\" {");
			// Matches WriteMaterials, which emits one Material block per MaterialList entry.
			outFile.WriteLine("        Count: {0}", obj.MaterialList.Count);
			outFile.WriteLine("        PropertyTemplate: \"FbxSurfacePhong\" {");
			outFile.WriteLine("            Properties70:  {");
			outFile.WriteLine("                P: \"ShadingModel\", \"KString\", \"\", \"\", \"Phong\"");
			outFile.WriteLine("                P: \"MultiLayer\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("                P: \"EmissiveColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
			outFile.WriteLine("                P: \"EmissiveFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"AmbientColor\", \"ColorRGB\", \"Color\", \"\",0.2,0.2,0.2");
			outFile.WriteLine("                P: \"AmbientFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"DiffuseColor\", \"ColorRGB\", \"Color\", \"\",0.8,0.8,0.8");
			outFile.WriteLine("                P: \"DiffuseFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"Bump\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"NormalMap\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"BumpFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"TransparentColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
			outFile.WriteLine("                P: \"TransparencyFactor\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("                P: \"DisplacementColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
			outFile.WriteLine("                P: \"DisplacementFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"VectorDisplacementColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
			outFile.WriteLine("                P: \"VectorDisplacementFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"SpecularColor\", \"ColorRGB\", \"Color\", \"\",0.2,0.2,0.2");
			outFile.WriteLine("                P: \"SpecularFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("                P: \"ShininessExponent\", \"double\", \"Number\", \"\",20");
			outFile.WriteLine("                P: \"ReflectionColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
			outFile.WriteLine("                P: \"ReflectionFactor\", \"double\", \"Number\", \"\",1");
			outFile.WriteLine("            }");
			outFile.WriteLine("        }");
			outFile.WriteLine("    }");
			outFile.WriteLine("    ObjectType: \"Geometry\" {");
			// Matches the loop in WriteObject, which writes one Geometry block per model part
			// whether or not NeedToExport later connects it.
			outFile.WriteLine("        Count: {0}", obj.ModelPartList.Count);
			outFile.WriteLine("        PropertyTemplate: \"FbxMesh\" {");
			outFile.WriteLine("            Properties70:  {");
			outFile.WriteLine("                P: \"Color\", \"ColorRGB\", \"Color\", \"\",0.8,0.8,0.8");
			outFile.WriteLine("                P: \"BBoxMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"BBoxMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("                P: \"Primary Visibility\", \"bool\", \"\", \"\",1");
			outFile.WriteLine("                P: \"Casts Shadows\", \"bool\", \"\", \"\",1");
			outFile.WriteLine("                P: \"Receive Shadows\", \"bool\", \"\", \"\",1");
			outFile.WriteLine("            }");
			outFile.WriteLine("        }");
			outFile.WriteLine("    }");

			outFile.WriteLine("   ObjectType: \"Texture\" {");
			// Counted from TextureList, the same list that drives the Video count below.
			outFile.WriteLine("      Count: {0}", obj.TextureList.Count);
			outFile.WriteLine("      PropertyTemplate: \"FbxFileTexture\" {");
			outFile.WriteLine("         Properties70:  {");
			outFile.WriteLine("            P: \"TextureTypeUse\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("            P: \"Texture alpha\", \"Number\", \"\", \"A\",1");
			outFile.WriteLine("            P: \"CurrentMappingType\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("            P: \"WrapModeU\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("            P: \"WrapModeV\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("            P: \"UVSwap\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("            P: \"PremultiplyAlpha\", \"bool\", \"\", \"\",1");
			outFile.WriteLine("            P: \"Translation\", \"Vector\", \"\", \"A\",0,0,0");
			outFile.WriteLine("            P: \"Rotation\", \"Vector\", \"\", \"A\",0,0,0");
			outFile.WriteLine("            P: \"Scaling\", \"Vector\", \"\", \"A\",1,1,1");
			outFile.WriteLine("            P: \"TextureRotationPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("            P: \"TextureScalingPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
			outFile.WriteLine("            P: \"CurrentTextureBlendMode\", \"enum\", \"\", \"\",1");
			outFile.WriteLine("            P: \"UVSet\", \"KString\", \"\", \"\", \"default\"");
			outFile.WriteLine("            P: \"UseMaterial\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("            P: \"UseMipMap\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("         }");
			outFile.WriteLine("      }");
			outFile.WriteLine("   }");
			outFile.WriteLine("   ObjectType: \"Video\" {");
			// Matches WriteVideos, which writes one Video block per TextureList entry.
			outFile.WriteLine("      Count: {0}", obj.TextureList.Count);
			outFile.WriteLine("      PropertyTemplate: \"FbxVideo\" {");
			outFile.WriteLine("         Properties70:  {");
			outFile.WriteLine("            P: \"ImageSequence\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("            P: \"ImageSequenceOffset\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("            P: \"FrameRate\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("            P: \"LastFrame\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("            P: \"Width\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("            P: \"Height\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("            P: \"Path\", \"KString\", \"XRefUrl\", \"\", \"\"");
			outFile.WriteLine("            P: \"StartFrame\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("            P: \"StopFrame\", \"int\", \"Integer\", \"\",0");
			outFile.WriteLine("            P: \"PlaySpeed\", \"double\", \"Number\", \"\",0");
			outFile.WriteLine("            P: \"Offset\", \"KTime\", \"Time\", \"\",0");
			outFile.WriteLine("            P: \"InterlaceMode\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("            P: \"FreeRunning\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("            P: \"Loop\", \"bool\", \"\", \"\",0");
			outFile.WriteLine("            P: \"AccessMode\", \"enum\", \"\", \"\",0");
			outFile.WriteLine("         }");
			outFile.WriteLine("      }");
			outFile.WriteLine("   }");
			outFile.WriteLine("}");
		}

		private void WriteObject(ObjectModel obj)
		{
			outFile.WriteLine("; Object properties");
			outFile.WriteLine(";------------------------------------------------------------------");
			outFile.WriteLine("");
			// Objects holds every Geometry, Model, Material, Texture and Video block. The closing
			// brace at the end of this method ends it.
			outFile.WriteLine("Objects:  {");

			// All vertices must be written first
			foreach (var part in obj.ModelPartList)
			{
				// The key uses the part's position in ModelPartList. IndexOf returns the first
				// match, so a part listed twice would map to one key and therefore one UID.
				string partname = string.Format("part{0}", obj.ModelPartList.IndexOf(part));
				// Doubled braces are format-string escapes for a literal brace. This line opens
				// the Geometry block that WriteLayers closes, so WriteLayers must stay the last
				// call in this loop.
				outFile.WriteLine("   Geometry: {0}, \"Geometry::{1}_{2}\", \"Mesh\" {{", AssignUID(partname), obj.Name, partname);
				outFile.WriteLine("      GeometryVersion: 124");
				// Positions, normals, UVs, the material mapping and the layer table all go inside
				// this one Geometry block, in this order.
				WriteVertices(part);
				WriteNormals(part);
				WriteTextureCoordinates(part);
				WriteMaterialAssignment();
				WriteLayers();
			}

			// Models, materials and videos come after all geometry. They register the node,
			// material, texture-layer and video keys that WriteConnections needs.
			WriteModels(obj);
			WriteMaterials(obj);
			WriteVideos(obj);

			outFile.WriteLine("}");
		}

		private void WriteVertices(ModelPart part)
		{
			// The cast throws InvalidCastException for any ModelPart that is not a MeshPart.
			var meshPart = (MeshPart)part;
			var parVertexArray = meshPart.PositionArray;
			var parIndexArray = meshPart.IndexArray;

			// The star count is the number of scalars, not vertices: 4 vertices give *12.
			outFile.WriteLine("      Vertices: *{0} {{", parVertexArray.Length);
			outFile.Write("         a: ");
			// Steps through x,y,z triples, so the array length is expected to be a multiple of 3.
			for (int i = 0; i < parVertexArray.Length; i += 3)
			{
				// A comma goes before every triple except the first, so the list has no trailing
				// comma.
				if (i != 0) outFile.Write(",");
				outFile.Write("{0},{1},{2}", Converter.ToString(parVertexArray[i], false), Converter.ToString(parVertexArray[i + 1], false), Converter.ToString(parVertexArray[i + 2], false));
			}
			outFile.Write(Environment.NewLine);
			outFile.WriteLine("      }");
			outFile.WriteLine("      PolygonVertexIndex: *{0} {{", parIndexArray.Length);
			outFile.Write("         a: ");
			for (int i = 0; i < parIndexArray.Length; i += 3)
			{
				if (i != 0) outFile.Write(",");
				// The last index of each triangle is stored as -index-1, the FBX marker for the
				// end of a polygon. Example: triangle 4,5,6 is written 4,5,-7, and a closing index
				// of 0 becomes -1.
				outFile.Write("{0},{1},{2}", parIndexArray[i], parIndexArray[i + 1], -parIndexArray[i + 2] - 1);
			}
			outFile.Write(Environment.NewLine);
			outFile.WriteLine("      }");
		}

		private void WriteNormals(ModelPart part)
		{
			var meshPart = (MeshPart)part;
			var parNormalArray = meshPart.NormalArray;
			var parIndexArray = meshPart.IndexArray;

			outFile.WriteLine("      LayerElementNormal: 0 {");
			outFile.WriteLine("          Version: 101");
			outFile.WriteLine("          Name: \"\"");
			// ByPolygonVertex with IndexToDirect gives one normal index per polygon corner.
			// NormalsIndex below reuses the triangle indices, so normal n belongs to vertex n, and
			// NormalArray must line up with PositionArray.
			outFile.WriteLine("          MappingInformationType: \"ByPolygonVertex\"");
			outFile.WriteLine("          ReferenceInformationType: \"IndexToDirect\"");
			outFile.WriteLine("          Normals: *{0} {{", parNormalArray.Length);
			outFile.Write("            a: ");
			for (int i = 0; i < parNormalArray.Length; i += 3)
			{
				if (i != 0) outFile.Write(",");
				outFile.Write("{0},{1},{2}", Converter.ToString(parNormalArray[i], false), Converter.ToString(parNormalArray[i + 1], false), Converter.ToString(parNormalArray[i + 2], false));
			}
			outFile.Write(Environment.NewLine);
			outFile.WriteLine("         }");
			// Same count as PolygonVertexIndex, but the indices are written unchanged, because
			// only PolygonVertexIndex carries the end-of-polygon marker.
			outFile.WriteLine("         NormalsIndex: *{0} {{", parIndexArray.Length);
			outFile.Write("            a: ");
			for (int i = 0; i < parIndexArray.Length; i += 3)
			{
				if (i != 0) outFile.Write(",");
				outFile.Write("{0},{1},{2}", parIndexArray[i], parIndexArray[i + 1], parIndexArray[i + 2]);
			}
			outFile.Write(Environment.NewLine);
			outFile.WriteLine("         }");
			outFile.WriteLine("      }");
		}

		private void WriteTextureCoordinates(ModelPart part)
		{
			var meshPart = (MeshPart)part;
			var parTextureCoordinateArray = meshPart.TextureCoordinateArray;
			var parIndexArray = meshPart.IndexArray;

			outFile.WriteLine("      LayerElementUV: 0 {");
			outFile.WriteLine("          Version: 101");
			outFile.WriteLine("          Name: \"\"");
			outFile.WriteLine("          MappingInformationType: \"ByPolygonVertex\"");
			outFile.WriteLine("          ReferenceInformationType: \"IndexToDirect\"");
			// There are two scalars per coordinate: 4 UV pairs give *8. The loop below steps by 2,
			// so the length is expected to be even.
			outFile.WriteLine("          UV: *{0} {{", parTextureCoordinateArray.Length);
			outFile.Write("            a: ");
			for (int i = 0; i < parTextureCoordinateArray.Length; i += 2)
			{
				if (i != 0) outFile.Write(",");
				outFile.Write("{0},{1}", Converter.ToString(parTextureCoordinateArray[i], false), Converter.ToString(parTextureCoordinateArray[i + 1], false));
			}
			outFile.Write(Environment.NewLine);
			outFile.WriteLine("         }");
			// UVs are addressed with the triangle indices too, so TextureCoordinateArray must hold
			// one U,V pair per position.
			outFile.WriteLine("         UVIndex: *{0} {{", parIndexArray.Length);
			outFile.Write("            a: ");
			for (int i = 0; i < parIndexArray.Length; i += 3)
			{
				if (i != 0) outFile.Write(",");
				outFile.Write("{0},{1},{2}", parIndexArray[i], parIndexArray[i + 1], parIndexArray[i + 2]);
			}
			outFile.Write(Environment.NewLine);
			outFile.WriteLine("         }");
			outFile.WriteLine("      }");
		}

		private void WriteMaterialAssignment()
		{
			outFile.WriteLine("      LayerElementMaterial: 0 {");
			outFile.WriteLine("            Version: 101");
			outFile.WriteLine("            Name: \"\"");
			// AllSame with the single entry 0 assigns the first material connected to the model to
			// every polygon. WriteConnections connects exactly one material per exported part.
			outFile.WriteLine("            MappingInformationType: \"AllSame\"");
			outFile.WriteLine("            ReferenceInformationType: \"IndexToDirect\"");
			outFile.WriteLine("            Materials: *1 {");
			outFile.WriteLine("                a: 0");
			outFile.WriteLine("            }");
			outFile.WriteLine("        }");
		}

		private void WriteLayers()
		{
			// Layer 0 lists the three layer elements written just before it, each referenced by
			// TypedIndex 0.
			outFile.WriteLine("      Layer: 0 {");
			outFile.WriteLine("         Version: 100");
			outFile.WriteLine("         LayerElement:  {");
			outFile.WriteLine("            Type: \"LayerElementNormal\"");
			outFile.WriteLine("            TypedIndex: 0");
			outFile.WriteLine("         }");
			outFile.WriteLine("         LayerElement:  {");
			outFile.WriteLine("            Type: \"LayerElementUV\"");
			outFile.WriteLine("            TypedIndex: 0");
			outFile.WriteLine("         }");
			outFile.WriteLine("         LayerElement:  {");
			outFile.WriteLine("            Type: \"LayerElementMaterial\"");
			outFile.WriteLine("            TypedIndex: 0");
			outFile.WriteLine("         }");
			outFile.WriteLine("      }");
			// Closes the Geometry block opened in WriteObject, not anything opened in this method.
			outFile.WriteLine("   }");
		}

		private void WriteModels(ObjectModel obj)
		{
			// One Model per node, keyed by the node's index in NodeList. WriteConnections rebuilds
			// the same keys, including for model parts that also appear in NodeList.
			foreach (var node in obj.NodeList)
			{
				string nodetype = "Null";
				// A node that is a ModelPart becomes a Mesh model. Any other node becomes a Null
				// model that carries only a transform.
				if (node is ModelPart) nodetype = "Mesh";

				string name = string.Format("node{0}", obj.NodeList.IndexOf(node));
				// Example: a model named "house", with node index 3, more than one LOD and
				// node.LOD 1, gives "house_node3_lod_1". With a single LOD, or with LOD -1, no
				// suffix is added.
				string nodeName = obj.Name + "_" + name;
				if (obj.GetNumberOfLODs() > 1 && node.LOD != -1) nodeName += "_lod_" + node.LOD;


                // The node's transformation is split into a translation, an XYZ-order rotation and
                // per-axis scales, which fill the three Lcl properties below.
                var tmpTransformation = node.GetTransformation(0, false);
				Vector3d tmpTranslate = tmpTransformation.GetTranslation();
				Vector3d tmpRotate = tmpTransformation.GetRotation(AxisRotationOrder.XYZ);
				Vector3d tmpScale = tmpTransformation.GetScales();

				// The UID key is the short "node{index}" name, not the display name, so two nodes
				// with equal display names still get separate keys.
				outFile.WriteLine("   Model: {0}, \"Model::{1}\", \"{2}\" {{", AssignUID(name), nodeName, nodetype);
				outFile.WriteLine("      Version: 232");
				outFile.WriteLine("      Properties70:  {");
				// These three values differ from the FbxNode template in Definitions and override
				// it for this model.
				outFile.WriteLine("         P: \"InheritType\", \"enum\", \"\", \"\",1");
				outFile.WriteLine("         P: \"ScalingMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
				outFile.WriteLine("         P: \"DefaultAttributeIndex\", \"int\", \"Integer\", \"\",0");
				outFile.WriteLine("         P: \"Lcl Translation\", \"Lcl Translation\", \"\", \"A\",{0},{1},{2}", Converter.ToString(tmpTranslate.x, false), Converter.ToString(tmpTranslate.y, false), Converter.ToString(tmpTranslate.z, false));
				outFile.WriteLine("         P: \"Lcl Rotation\", \"Lcl Rotation\", \"\", \"A\",{0},{1},{2}", Converter.ToString(tmpRotate.x, false), Converter.ToString(tmpRotate.y, false), Converter.ToString(tmpRotate.z, false));
				outFile.WriteLine("         P: \"Lcl Scaling\", \"Lcl Scaling\", \"\", \"A\",{0},{1},{2}", Converter.ToString(tmpScale.x, false), Converter.ToString(tmpScale.y, false), Converter.ToString(tmpScale.z, false));
				outFile.WriteLine("      }");
				outFile.WriteLine("      Shading: Y");
				outFile.WriteLine("      Culling: \"CullingOff\"");
				outFile.WriteLine("   }");
			}
		}

		private void WriteMaterials(ObjectModel obj)
		{
			foreach (var mat in obj.MaterialList)
			{
				// The key and name use the material's index in MaterialList. WriteConnections
				// rebuilds the same key from part.Material.
				string matname = string.Format("mat{0}", obj.MaterialList.IndexOf(mat));
				outFile.WriteLine("   Material: {0}, \"Material::{1}_{2}\", \"\" {{", AssignUID(matname), obj.Name, matname);
				outFile.WriteLine("           Version: 102");
				outFile.WriteLine("           ShadingModel: \"phong\"");
				outFile.WriteLine("           MultiLayer: 0");
				outFile.WriteLine("           Properties70:  {");
				// Each color channel is divided by 255.0 to map byte values into 0..1, so 204
				// becomes 0.8.
				outFile.WriteLine("               P: \"AmbientColor\", \"ColorRGB\", \"Color\", \"\",{0},{1},{2}", Converter.ToString(mat.AmbientColor.R / 255.0, false), Converter.ToString(mat.AmbientColor.G / 255.0, false), Converter.ToString(mat.AmbientColor.B / 255.0, false));
				outFile.WriteLine("               P: \"DiffuseColor\", \"ColorRGB\", \"Color\", \"\",{0},{1},{2}", Converter.ToString(mat.DiffuseColor.R / 255.0, false), Converter.ToString(mat.DiffuseColor.G / 255.0, false), Converter.ToString(mat.DiffuseColor.B / 255.0, false));
				// Transparency and opacity both come from the ambient color's alpha. Opacity is the
				// alpha itself and transparency is its complement.
				outFile.WriteLine("               P: \"TransparencyFactor\", \"double\", \"Number\", \"\",{0}", Converter.ToString(1.0 - mat.AmbientColor.A / 255.0, false));
				outFile.WriteLine("               P: \"SpecularColor\", \"ColorRGB\", \"Color\", \"\",{0},{1},{2}", Converter.ToString(mat.SpecularColor.R / 255.0, false), Converter.ToString(mat.SpecularColor.G / 255.0, false), Converter.ToString(mat.SpecularColor.B / 255.0, false));
				// SpecularPower is written unchanged as the shininess exponent, and again below as
				// Shininess.
				outFile.WriteLine("               P: \"ShininessExponent\", \"double\", \"Number\", \"\",{0}", Converter.ToString(mat.SpecularPower, false));
				outFile.WriteLine("               P: \"Emissive\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.EmissiveColor.R / 255.0, false), Converter.ToString(mat.EmissiveColor.G / 255.0, false), Converter.ToString(mat.EmissiveColor.B / 255.0, false));
				// Ambient, Diffuse and Specular repeat the colors above as Vector3D properties.
				// Emissive appears only in this form.
				outFile.WriteLine("               P: \"Ambient\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.AmbientColor.R / 255.0, false), Converter.ToString(mat.AmbientColor.G / 255.0, false), Converter.ToString(mat.AmbientColor.B / 255.0, false));
				outFile.WriteLine("               P: \"Diffuse\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.DiffuseColor.R / 255.0, false), Converter.ToString(mat.DiffuseColor.G / 255.0, false), Converter.ToString(mat.DiffuseColor.B / 255.0, false));
				outFile.WriteLine("               P: \"Specular\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.SpecularColor.R / 255.0, false), Converter.ToString(mat.SpecularColor.G / 255.0, false), Converter.ToString(mat.SpecularColor.B / 255.0, false));
				outFile.WriteLine("               P: \"Shininess\", \"double\", \"Number\", \"\",{0}", Converter.ToString(mat.SpecularPower, false));
				outFile.WriteLine("               P: \"Opacity\", \"double\", \"Number\", \"\",{0}", Converter.ToString(mat.AmbientColor.A / 255.0, false));
				outFile.WriteLine("               P: \"Reflectivity\", \"double\", \"Number\", \"\",0");
				// Closes Properties70 and then the Material block. The Texture blocks for this
				// material follow as siblings inside Objects.
				outFile.WriteLine("        }");
				outFile.WriteLine("    }");

				if (mat.HasTextures())
				{
					foreach (string tex in mat.GetTextures())
					{
						// Example: material index 1 using the texture at TextureList index 2 gives
						// the Texture key "mat1_tex2" and the media name "vid2". A path shared by
						// two materials therefore yields one Texture per material but a single
						// Video. Every returned path is expected in TextureList; otherwise IndexOf
						// gives -1 and the name becomes "vid-1".
						string texname = string.Format("vid{0}", obj.TextureList.IndexOf(tex));
						string texlayername = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(tex), matname);
						outFile.WriteLine("       Texture: {0}, \"Texture::{1}\", \"\" {{", AssignUID(texlayername), texlayername);
						outFile.WriteLine("           Type: \"TextureVideoClip\"");
						outFile.WriteLine("           Version: 202");
						outFile.WriteLine("           TextureName: \"Texture::{0}\"", texlayername);
						// Media names the Video block written by WriteVideos. The UID link between
						// the two is made at the end of WriteConnections.
						outFile.WriteLine("           Media: \"Video::{0}\"", texname);
						// The path is written verbatim between quotes, both here and in
						// RelativeFilename.
						outFile.WriteLine("           FileName: \"{0}\"", tex);
						outFile.WriteLine("           RelativeFilename: \"{0}\"", tex);
						outFile.WriteLine("           ModelUVTranslation: 0,0");
						outFile.WriteLine("           ModelUVScaling: 1,1");
						outFile.WriteLine("           Texture_Alpha_Source: \"None\"");
						outFile.WriteLine("           Cropping: 0,0,0,0");
						outFile.WriteLine("       }");
					}
				}
			}
		}

		private void WriteVideos(ObjectModel obj)
		{
			foreach (var tex in obj.TextureList)
			{
				// This is the only place where the "vid{index}" keys receive a UID.
				// WriteConnections reads them to attach each Video to its Texture layers.
				string texname = string.Format("vid{0}", obj.TextureList.IndexOf(tex));
				outFile.WriteLine("   Video: {0}, \"Video::{1}\", \"Clip\" {{", AssignUID(texname), texname);
				outFile.WriteLine("           Type: \"Clip\"");
				outFile.WriteLine("           Properties70:  {");
				// The same path appears in the Path property and in the Filename and
				// RelativeFilename fields below.
				outFile.WriteLine("               P: \"Path\", \"KString\", \"XRefUrl\", \"\", \"{0}\"", tex);
				outFile.WriteLine("           }");
				outFile.WriteLine("           UseMipMap: 0");
				outFile.WriteLine("           Filename: \"{0}\"", tex);
				outFile.WriteLine("           RelativeFilename: \"{0}\"", tex);
				outFile.WriteLine("       }");
			}
		}

		/// <summary>
		/// Determines whether everything needs to be exported or only the highest LOD's data.
		/// </summary>
		/// <param name="lod">The lod.</param>
		/// <param name="highestLOD">The highest lod.</param>
		/// <returns> <c>true</c> if everything needs to be exported; otherwise, <c>false</c>.</returns>
		private bool NeedToExport(int lod, int highestLOD)
		{
			// Returns true when the highest-LOD-only setting is off, when the part has no LOD
			// (-1), or when it is the highest LOD. Example with the setting on and highest LOD 2:
			// LOD 0 gives false, while LOD 2 and LOD -1 give true.
			return (!ObjectWriterSettings.Default.ExportHighestLOD) || (lod == -1) || (lod == highestLOD);
		}

		private void WriteConnections(ObjectModel obj)
		{
			outFile.WriteLine("; Object connections");
			outFile.WriteLine(";------------------------------------------------------------------");
			outFile.WriteLine("");
			// Each C line lists the child UID and then the parent UID. OO links two objects, and
			// OP links an object to a named property of its parent.
			outFile.WriteLine("Connections:  {");

			foreach (var node in obj.NodeList)
			{
				string name = string.Format("node{0}", obj.NodeList.IndexOf(node));
				// Only the root node is attached to 0, the scene root. Every other node is
				// attached through its parent's Children list below.
				if (node == obj.RootNode) outFile.WriteLine("   C: \"OO\",{0},0", uidDict[name]);
				foreach (var child in node.Children)
				{
					// Each child must itself be in NodeList. Its key is rebuilt from its index so
					// the UID matches the one WriteModels assigned.
					string childname = string.Format("node{0}", obj.NodeList.IndexOf(child));
					outFile.WriteLine("   C: \"OO\",{0},{1}", uidDict[childname], uidDict[name]);
				}
			}

			foreach (var part in obj.ModelPartList)
			{
				// The LOD filter applies only here. Parts filtered out keep their Geometry block
				// and their place in the node hierarchy, but get no geometry, material or texture
				// connections.
				if (NeedToExport(part.LOD, obj.GetHighestLOD()))
				{
					string partname = string.Format("part{0}", obj.ModelPartList.IndexOf(part));
					// The part is looked up in NodeList, so the Geometry attaches to the Model
					// block written for the same object.
					string nodename = string.Format("node{0}", obj.NodeList.IndexOf(part));
					// The part's material is expected in MaterialList. Its index gives the same
					// "mat{index}" key that WriteMaterials registered.
					string matname = string.Format("mat{0}", obj.MaterialList.IndexOf(part.Material));
					outFile.WriteLine("   C: \"OO\",{0},{1}", uidDict[partname], uidDict[nodename]);
					outFile.WriteLine("   C: \"OO\",{0},{1}", uidDict[matname], uidDict[nodename]);

					// Each texture slot below is skipped when its path is empty. The texture key
					// uses this material's index, matching the Texture layer written in
					// WriteMaterials.
					if (part.Material.HasTextures())
					{
						if (part.Material.DiffuseTexture.Length > 0)
						{
							string texname = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.DiffuseTexture), matname);
							// The diffuse texture feeds the material's DiffuseColor property.
							outFile.WriteLine("   C: \"OP\",{0},{1}, \"DiffuseColor\"", uidDict[texname], uidDict[matname]);
						}
						if (part.Material.SpecularTexture.Length > 0)
						{
							string texname = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.SpecularTexture), matname);
							outFile.WriteLine("   C: \"OP\",{0},{1}, \"SpecularColor\"", uidDict[texname], uidDict[matname]);
						}
						if (part.Material.BumpTexture.Length > 0)
						{
							string texname = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.BumpTexture), matname);
							// The bump texture is attached to the NormalMap property.
							outFile.WriteLine("   C: \"OP\",{0},{1}, \"NormalMap\"", uidDict[texname], uidDict[matname]);
						}
						if (part.Material.EmissiveTexture.Length > 0)
						{
							string texname = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.EmissiveTexture), matname);
							// The emissive texture is linked object-to-object without a property
							// name, unlike the three slots above.
							outFile.WriteLine("   C: \"OO\",{0},{1}", uidDict[texname], uidDict[matname]);
						}
						// Links each Video to this material's Texture layer for the same path,
						// completing the chain from Video to Texture to Material to Model.
						foreach (var tex in part.Material.GetTextures())
						{
							string texname = string.Format("vid{0}", obj.TextureList.IndexOf(tex));
							string texlayername = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(tex), matname);
							outFile.WriteLine("   C: \"OO\",{0},{1}", uidDict[texname], uidDict[texlayername]);
						}
					}
				}
			}

			outFile.WriteLine("}");
		}

		private int AssignUID(string key)
		{
			// Repeated calls with a key return the UID given the first time, which lets
			// WriteObject and WriteConnections agree on the numbers.
			if (uidDict.ContainsKey(key)) return uidDict[key];
			// A new UID is drawn from the shared RandomHelper within the bounds 1 and 99999999.
			int uid = RandomHelper.Instance.Next(1, 99999999);
			// Add is reached only for keys not yet present, so it never fails on a duplicate key.
			uidDict.Add(key, uid);
			return uid;
		}
	}
}
