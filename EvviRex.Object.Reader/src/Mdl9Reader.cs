using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;

namespace EvviRex.Object.Reader
{
	public class Mdl9Reader : ObjectReader
	{
		private BinaryReader _binReader;
		private readonly Dictionary<string, RiffSectionInfo> _sectionInfoDict;
		private List<Transformation> _transformationList;
		private Dictionary<int, Transformation> _translationDict;
		private Dictionary<int, Animation> _animationDict;
		private Dictionary<int, int> _parentList;
		private Dictionary<int, string> _attaDict;
		private Dictionary<string, AttachedObject> _attoDict;
		private Dictionary<int, string> _offsetAnimationNameDict;
		private Dictionary<int, int> _offsetVarLengthDict;
		private long _anipStart;
		private long _anicStart;
		private MemoryStream _anipData;
		private readonly ScasmReader _scaRead;
		private Dictionary<string, double> _deflectionLimits;

		/// <summary>
		///     Reader class for MDL8 and MDL9 files.
		/// </summary>
		internal Mdl9Reader(ScasmReader scasmReader) : base(true, new[] {"mdl"},
			new[] {"FS2002/FS2004 MDL object"}, new[] {ShortFormat.Mdl}, new[]
			{
				ObjectProcessorType.ModelGroup, ObjectProcessorType.AnimationGroup, ObjectProcessorType.AttachPoint
			}, true, TextureLayoutStyle.Fsx)
		{
			_scaRead = scasmReader;
			_sectionInfoDict = new Dictionary<string, RiffSectionInfo>
			{
				{"RIFF", new RiffSectionInfo(true, 4)},
				{"MDLH", new RiffSectionInfo(false, 0)},
				{"ISFT", new RiffSectionInfo(false, 0)},
				{"CRAS", new RiffSectionInfo(false, 0)},
				{"BBOX", new RiffSectionInfo(false, 0)},
				{"DICT", new RiffSectionInfo(false, 0)},
				{"SHAD", new RiffSectionInfo(false, 0)},
				{"EXTE", new RiffSectionInfo(true, 0)},
				{"TEXT", new RiffSectionInfo(false, 0)},
				{"MATE", new RiffSectionInfo(false, 0)},
				{"VERT", new RiffSectionInfo(false, 0)},
				{"BGL ", new RiffSectionInfo(false, 0)},
				{"TRAN", new RiffSectionInfo(false, 0)},
				{"ANIP", new RiffSectionInfo(false, 0)},
				{"ANIC", new RiffSectionInfo(false, 0)},
				{"SCEN", new RiffSectionInfo(false, 0)},
				{"ATTA", new RiffSectionInfo(false, 0)},
				{"ATTO", new RiffSectionInfo(false, 0)},
				{"PLAT", new RiffSectionInfo(false, 0)}
			};
		}

		/// <summary>
		///     Check if the file is an MDL8 or MDL9 file that can be read.
		/// </summary>
		/// <param name="filename">The file to check.</param>
		/// <returns>True if the file can be read, false otherwise.</returns>
		public override bool CanRead(string filename)
		{
			return CanRead(filename, false);
		}

		/// <summary>
		///     Check if the file is an MDL8 or MDL9 file that can be read.
		/// </summary>
		/// <param name="filename">The file to check.</param>
		/// <param name="ignoreCfgCheck">If true, files that belong to a parent cfg file are accepted as well.</param>
		/// <returns>True if the file can be read, false otherwise.</returns>
		public bool CanRead(string filename, bool ignoreCfgCheck)
		{
			if (Path.GetExtension(filename.ToLower()) == ".mdl")
				if (ignoreCfgCheck || !CfgReader.HasParentCfgFile(filename, out _))
				{
					_binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read,
						FileShare.ReadWrite), Encoding.ASCII);

					// Skip the RIFF and length
					_binReader.BaseStream.Position = 8;
					var modelType = new string(_binReader.ReadChars(4));
					_binReader.Close();
					if (modelType == "MDL9" || modelType == "MDL8") return true;

					return false;
				}

			return false;
		}

		/// <summary>
		///     Set the deflection limits that are used when reading a file.
		/// </summary>
		/// <param name="deflectionLimits">The deflection limits.</param>
		public void SetDeflectionLimits(Dictionary<string, double> deflectionLimits)
		{
			_deflectionLimits = deflectionLimits;
		}

		/// <summary>
		///     Check if the BinaryReader points at the start of a valid MDL9 stream.
		/// </summary>
		/// <param name="read">The BinaryReader to check.</param>
		/// <returns>True if its a valid MDL9 stream, false otherwise.</returns>
		public bool ValidateStream(BinaryReader read)
		{
			_binReader = read;

			// Skip the RIFF and length (8 bytes total, we assume they are there)
			var start = _binReader.BaseStream.Position;
			_binReader.BaseStream.Position += 8;

			// Check for MDL9 model version
			var modelType = new string(_binReader.ReadChars(4));
			_binReader.BaseStream.Position = start;
			if (modelType == "MDL9")
			{
				// This is an MDL9 file, so, supported... 
				return true;
			}

			return false;
		}

		/// <summary>
		///     Clean up after processing a file.
		/// </summary>
		public override void CleanUp()
		{
			_scaRead.CleanUp();
			_binReader?.Close();
			_binReader = null;

			_transformationList = null;
			_translationDict = null;
			_animationDict = null;
			_parentList = null;
			_anipStart = 0;
			_anicStart = 0;
			_anipData = null;
			_attaDict = null;
			_attoDict = null;
			_offsetAnimationNameDict = null;
			_offsetVarLengthDict = null;
		}

		/// <summary>
		///     Reads an MDL model from a binary stream.
		/// </summary>
		/// <param name="read">A binary reader.</param>
		/// <param name="len">The length in bytes of the section.</param>
		/// <param name="liveries">Optional liveries.</param>
		/// <returns>A ObjectModel instance.</returns>
		public ObjectModel ReadStream(BinaryReader read, uint len, List<string> liveries = null)
		{
			_binReader = read;
			return ReadMdl(len, new Dictionary<string, double>(), liveries);
		}

		public List<ScasmCommand> DecodeToSca(string filename)
		{
			_binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read,
				FileShare.ReadWrite), Encoding.ASCII);
			var returnValue = DecodeToSca(_binReader.BaseStream.Length);
			_binReader.Close();
			return returnValue;
		}

		public List<ScasmCommand> DecodeToSca(BinaryReader reader, long len)
		{
			_binReader = reader;
			return DecodeToSca(len);
		}

		/// <summary>
		///     Decodes the files into a list of sca commands.
		/// </summary>
		/// <param name="len">The length of the stream in the BinaryReader object that is assigned to this class instance.</param>
		/// <returns>The list of decoded sca commands.</returns>
		private List<ScasmCommand> DecodeToSca(long len)
		{
			var bglDecoder = new BglDecoder();
			var scasmCommands = new List<ScasmCommand>();

			_offsetAnimationNameDict = new Dictionary<int, string>();
			_offsetVarLengthDict = new Dictionary<int, int>();

			// The position is relative to where the data is in the original file, since its possible to read from it in some scripts
			var modelStart = _binReader.BaseStream.Position;

			var type = new string(_binReader.ReadChars(4));
			var len1 = _binReader.ReadInt32();
			var modelType = new string(_binReader.ReadChars(4));

			// If indeed an FS2004 MDL file
			var unsupported = false;
			if (type == "RIFF" && (modelType == "MDL9" || modelType == "MDL8"))
			{
				while (!unsupported && _binReader.BaseStream.Position < modelStart + len - 8)
				{
					type = new string(_binReader.ReadChars(4));

					if (type == "\0\0\0\0" || type == "????" || _binReader.BaseStream.Length - _binReader.BaseStream.Position < 4) break;

					var sectionLen = _binReader.ReadInt32();

					if (ObjectReaderSettings.Default.DebugMode) RaiseLogEvent($"Found section {type} with length {sectionLen}", EventLogLevel.info);
					RaiseProgressEvent(_binReader.BaseStream.Position / (double) _binReader.BaseStream.Length);

					switch (type)
					{
						case "BBOX":
							scasmCommands.Add(ReadBbox(sectionLen));
							break;
						case "CRAS":
							var crasStart = _binReader.BaseStream.Position;
							scasmCommands.Add(ReadCras(sectionLen));
							_binReader.BaseStream.Position = crasStart + sectionLen;
							break;
						case "TEXT":
						case "MATE":
						case "VERT":
							var bglCommands = ReadBgl(sectionLen, bglDecoder, true);
							if (bglCommands.Count > 0) scasmCommands.AddRange(bglCommands);
							break;
						case "BGL ":
							var bl = ReadBgl(sectionLen, bglDecoder);
							if (bl.Count > 0) scasmCommands.AddRange(bl);
							break;
						case "TRAN":
							ReadTran(sectionLen / 64);
							break;
						case "ANIP":
							// The position is needed to read relative positions inside this section later
							_anipStart = _binReader.BaseStream.Position;
							_anipData = new MemoryStream();
							var anipBytes = _binReader.ReadBytes(RemainingLength(sectionLen));
							_anipData.Write(anipBytes, 0, anipBytes.Length);
							break;
						case "ANIC":
							// The position is needed to read relative positions later
							_anicStart = _binReader.BaseStream.Position;
							using (var anicStream = new MemoryStream())
							{
								var anicBytes = _binReader.ReadBytes(RemainingLength(sectionLen));
								anicStream.Write(anicBytes, 0, anicBytes.Length);
								var anicCommands = bglDecoder.DecodeMemoryStream(anicStream);
								if (anicCommands.Count > 0) ProcessAnic(anicCommands);
							}

							break;
						case "SCEN":
							ReadScen();
							break;
						case "ATTA":
							ReadAtta(sectionLen);
							break;
						case "ATTO":
							ReadAtto(sectionLen);
							break;
						case "DICT":
							ReadDict(sectionLen);
							break;
						case "PLAT":
							var scasCommands = ReadPlat(sectionLen);
							if (scasCommands.Count > 0)
							{
								scasmCommands.Insert(0, new ScasmCommand("Call32( :mcx_platforms )"));
								scasmCommands.Add(new ScasmCommand(":mcx_platforms"));
								scasmCommands.AddRange(scasCommands);
								scasmCommands.Add(new ScasmCommand("Return"));
							}

							break;
						default:
							if (_sectionInfoDict.TryGetValue(type, out var sectionInfo))
							{
								if (!sectionInfo.HasChild)
								{
									var skipData = new byte[RemainingLength(sectionLen)];
									_binReader.Read(skipData, 0, skipData.Length);
								}
								else
								{
									var headerData = new byte[sectionInfo.DataLength];
									_binReader.Read(headerData, 0, sectionInfo.DataLength);
								}
							}
							else
							{
								RaiseLogEvent("Unsupported RIFF section: " + type, EventLogLevel.warning);
								if (sectionLen > 0 && sectionLen < _binReader.BaseStream.Length - _binReader.BaseStream.Position)
								{
									// Stupid way to skip a unsupported chunks
									var undefData = new byte[sectionLen];
									_binReader.Read(undefData, 0, sectionLen);
								}
								else
								{
									RaiseLogEvent("Can not skip length of section, stopping", EventLogLevel.error);
									_binReader.Close();
									unsupported = true;
								}
							}

							break;
					}
				}
			}
			else
			{
				RaiseLogEvent("This is not a supported MDL file, file is of type " + modelType, EventLogLevel.error);
				return scasmCommands;
			}

			// Process variable dictionary
			if (_offsetAnimationNameDict != null) scasmCommands.InsertRange(0, ProcessVarDict());

			// Process attachpoints
			scasmCommands.Insert(0, new ScasmCommand("Call32( :mcx_attachpoints )"));
			scasmCommands.Add(new ScasmCommand(":mcx_attachpoints"));
			scasmCommands.AddRange(ProcessAttachpoint());
			scasmCommands.Add(new ScasmCommand("Return"));

			// Make sure the SetMatrixIndirect calls are properly dealt with
			scasmCommands = ReplaceIndirect(scasmCommands);

			return scasmCommands;
		}

		private ScasmCommand ReadBbox(int length)
		{
			var minX = _binReader.ReadSingle();
			var minY = _binReader.ReadSingle();
			var minZ = _binReader.ReadSingle();
			var maxX = _binReader.ReadSingle();
			var maxY = _binReader.ReadSingle();
			var maxZ = _binReader.ReadSingle();
			if (length - 24 > 0) _binReader.ReadBytes(length - 24);

			return new ScasmCommand(string.Format(CultureInfo.InvariantCulture, "OverrideBoundingBox( {0} {1} {2} {3} {4} {5} )",
				minX, minY, minZ, maxX, maxY, maxZ));
		}

		private ScasmCommand ReadCras(int length)
		{
			if (length > 2)
			{
				using (var crasText = new StringWriter())
				{
					crasText.Write("CrashOctTree( ");
					_binReader.ReadInt16();
					_binReader.ReadInt16();
					_binReader.ReadInt16();
					_binReader.ReadInt16();
					_binReader.ReadInt16();
					_binReader.ReadInt16();
					var polyCount = _binReader.ReadInt16();
					crasText.Write("{0} {1} {2} ", _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo),
						_binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo),
						_binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo));
					crasText.Write("{0} {1} {2} ", _binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo),
						_binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo),
						_binReader.ReadSingle().ToString("0.000000", NumberFormatInfo.InvariantInfo));
					crasText.Write("{0} {1} {2} {3} {4} {5} {6} {7} ", _binReader.ReadInt16(),
						_binReader.ReadInt16(), _binReader.ReadInt16(),
						_binReader.ReadInt16(), _binReader.ReadInt16(),
						_binReader.ReadInt16(), _binReader.ReadInt16(),
						_binReader.ReadInt16());

					for (var i = 0; i < polyCount; i++)
						crasText.Write("{0} {1} {2} {3} {4} {5} {6} {7} ", _binReader.ReadByte(), _binReader.ReadByte(),
							_binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(), _binReader.ReadByte(),
							_binReader.ReadByte(), _binReader.ReadByte());

					_binReader.ReadBytes(2);
					crasText.Write(")");
					return new ScasmCommand(crasText.ToString());
				}
			}

			_binReader.ReadBytes(2);
			return new ScasmCommand("EmptyCrashOctTree");
		}

		private void AddDeflectionLimits(Dictionary<string, double> deflectionLimits, List<ScasmCommand> scaCommands)
		{
			if (deflectionLimits != null)
				foreach (var deflectionLimit in deflectionLimits)
				{
					var defCommand = FormattableString.Invariant($"DeflectionLimit( {deflectionLimit.Key} {deflectionLimit.Value} )");
					scaCommands.Insert(0, new ScasmCommand(defCommand)); // Insert at head here, so XP14 part is intact
				}
		}

		/// <summary>
		///     Decoding + processing MDL.
		/// </summary>
		/// <param name="len">Length of the TRIN stream.</param>
		/// <param name="deflectionLimits">
		///     Optional deflection limits.
		/// </param>
		/// <param name="liveries">Optional liveries.</param>
		/// <returns>A ObjectModel>.</returns>
		private ObjectModel ReadMdl(long len, Dictionary<string, double> deflectionLimits,
			List<string> liveries)
		{
			var scasmCommands = DecodeToSca(len);
			AddDeflectionLimits(deflectionLimits, scasmCommands);

			if (scasmCommands.Count > 0)
			{
				var scenery = _scaRead.ProcessCommandList(scasmCommands, false, liveries);
				_scaRead.CleanUp();
				if (scenery.ObjectModelList.Count > 0)
				{
					var obj = scenery.ObjectModelList[0];
					obj.RemoveDuplicateAttachPoints();
					obj.CorrectAttachPointOrientationFs(true);
					return obj;
				}

				return null;
			}

			return null;
		}

		/// <summary>
		///     Read a piece of the MDL as BGL.
		/// </summary>
		/// <param name="deslength">The expected length of the BGL chunk.</param>
		/// <returns>The binary data of the BGL file.</returns>
		private List<ScasmCommand> ReadBgl(int deslength, BglDecoder bglDecoder, bool stripReturn = false)
		{
			using (var ms = new MemoryStream())
			{
				var leni = RemainingLength(deslength);
				ms.Write(_binReader.ReadBytes(leni), 0, leni);
				var decodedScript = bglDecoder.DecodeMemoryStream(ms);
				if (stripReturn) decodedScript = RemoveReturnAtEnd(decodedScript);

				return decodedScript;
			}
		}

		private int RemainingLength(int length)
		{
			var remaining = _binReader.BaseStream.Length - _binReader.BaseStream.Position;
			return (int) Math.Max(0, Math.Min(length, remaining));
		}

		private static List<ScasmCommand> RemoveReturnAtEnd(List<ScasmCommand> scas)
		{
			// The problem here is that TEXT, VERT, MATE in FS2004 and FSX have Return at the end, we need to prevent that
			// for FSX RTM, because it has multiple TEXT, VERT and MATE substructures unlike FS2004 and would then stop
			if (scas.Count == 0) return scas;
			var allComsLabels = true;
			var i = scas.Count - 1;
			while (allComsLabels)
			{
				if (scas[i].Command.StartsWith(":"))
					i--;
				else
					allComsLabels = false;
			}

			if (scas[i].Command.ToLower() == "return") scas.RemoveAt(i);

			return scas;
		}

		private List<ScasmCommand> ProcessVarDict()
		{
			var scasmCommands = new List<ScasmCommand>();

			// The original MDL simply reads the names based on the offset, which are fixed data, GUIDs not included in the original MDL in any way, so create them.
			foreach (var offsetNamePair in _offsetAnimationNameDict)
				using (var outText = new StringWriter())
				{
					outText.Write("VarDict( {0:X} {1} {2} )", offsetNamePair.Key, _offsetVarLengthDict[offsetNamePair.Key],
						offsetNamePair.Value);
					scasmCommands.Add(new ScasmCommand(outText.ToString()));
				}

			return scasmCommands;
		}

		private List<ScasmCommand> ProcessAttachpoint()
		{
			var scasmCommands = new List<ScasmCommand>();

			if (_attaDict != null)
			{
				foreach (var attaPair in _attaDict)
				{
					// Hard to replicate exactly, because the original MDL has only indirect identifiers but the Scasm scripts only real identifiers
					var mat = new StringWriter();
					mat.WriteLine("SetMatrixIndirect( {0} )", attaPair.Key);
					scasmCommands.Add(new ScasmCommand(mat.ToString()));

					if (_attoDict != null && _attoDict.ContainsKey(attaPair.Value))
					{
						if (_attoDict[attaPair.Value] is AttachedEffect eff)
						{
							mat = new StringWriter();
							mat.WriteLine("GObj( EFFECT \"{0}\" \"{1}\" {2} )", eff.EffectName, eff.EffectParameters, attaPair.Value);
							scasmCommands.Add(new ScasmCommand(mat.ToString()));
						}
						else if (_attoDict[attaPair.Value] is AttachedLibraryObject lib)
						{
							mat = new StringWriter();
							mat.WriteLine("GObj( OBJECT {0} {1} {2} )", lib.GUID, lib.Scale, attaPair.Value);
							scasmCommands.Add(new ScasmCommand(mat.ToString()));
						}
						else
						{
							mat = new StringWriter();
							mat.WriteLine("GObj( EMPTY {0} )", attaPair.Value);
							scasmCommands.Add(new ScasmCommand(mat.ToString()));
						}
					}
					else
					{
						mat = new StringWriter();
						mat.WriteLine("GObj( EMPTY {0} )", attaPair.Value);
						scasmCommands.Add(new ScasmCommand(mat.ToString()));
					}
				}

				var m = new StringWriter();
				m.WriteLine("SetMatrixIndirect( -1 )");
				scasmCommands.Add(new ScasmCommand(m.ToString()));
			}

			return scasmCommands;
		}

		private List<ScasmCommand> ReplaceIndirect(List<ScasmCommand> scas)
		{
			var tmp = new List<ScasmCommand>();
			foreach (var t in scas)
			{
				if (t.Command == "SetMatrixIndirect")
				{
					tmp.Add(new ScasmCommand("TransformEndAll"));

					// List is added to avoid many translations caused by iterating a hierarchy
					var indexes = new List<int>();
					var index = Convert.ToInt32(t.Arguments[0]);
					if (index >= 0)
					{
						indexes.Add(index);

						// Cycle back through the parents
						while (_parentList != null && _parentList.ContainsKey(index) && _parentList[index] != -1 && _parentList[index] != index)
						{
							index = _parentList[index];
							indexes.Add(index);
						}

						indexes.Reverse();
					}

					foreach (var ix in indexes)
					{
						// Yes we can already add the transformation here (just for this one object)
						if (_translationDict != null && _translationDict.ContainsKey(ix) && _animationDict != null &&
						    !_animationDict.ContainsKey(ix))
						{
							var mat = ((ITransformItem) _translationDict[ix]).GetTransformation(0).Matrix;
							using (var cout = new StringWriter())
							{
								cout.Write("Transform_Mat( {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} )",
									mat.Data[0, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[1, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[2, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[0, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[1, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[2, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[0, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[1, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[2, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[0, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[1, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
									mat.Data[2, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo));
								tmp.Add(new ScasmCommand(cout.ToString()));
							}
						}

						if (_translationDict != null && _animationDict != null && _animationDict.TryGetValue(ix, out var anim))
						{
							var trans = ((ITransformItem) _translationDict[ix]).GetTransformation(0).GetTranslation();
							using (var cout = new StringWriter(CultureInfo.InvariantCulture))
							{
								cout.Write("AnimationData( {0} {1} {2} {3} {4} {5} ", anim.Name, anim.Keys.Count,
									anim.Type == AnimationType.Translation ? 1 : 3, trans.x, trans.y, trans.z);
								foreach (var key in anim.Keys)
									if (key.Type == AnimationKeyType.Translation)
									{
										cout.Write(" {0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000}", key.Time, key.tx, key.ty, key.tz);
									}
									else if (key.Type == AnimationKeyType.Rotation)
									{
										cout.Write(" {0:0.000000} {1:0.000000} {2:0.000000} {3:0.000000} {4:0.000000}", key.Time, key.qx, key.qy,
											key.qz, key.qw);
									}

								cout.Write(" )");

								tmp.Add(new ScasmCommand(cout.ToString()));
							}
						}
					}
				}
				else
					tmp.Add(t);
			}

			return tmp;
		}

		private void ReadDict(int length)
		{
			var dictStringDict = new Dictionary<int, string>();
			var dictGuidDict = new Dictionary<int, Guid>();
			var lastOffsetIndex = -1;
			var count = length / 28;
			var doSkip = false;
			for (var i = 0; i < count; i++)
				// Read all dict strings (or AnimData strings) as guids and concatenate them, so this code now reads chunks of the AnimData string
				// Note that the animation name is splitted over multiple records
				// It can be identified by a new offset, but the total length on the first offsetis what counts
				// The strings are concatenated
				// The GUID ones of the first ones are of interest to define what type is concerned
				if (_binReader.ReadInt32() != 0)
				{
					var offset = _binReader.ReadInt32();
					var offsetStr = offset.ToString("X");
					lastOffsetIndex = offset;
					var offsetVarLen = _binReader.ReadInt32();
					var animType = new Guid(_binReader.ReadBytes(16));

					// we do not know what animations are what, we can only store offsets
					// BUT we have a fixed VarDictionary, so we can determine the correct offset names here
					if (!_offsetVarLengthDict.ContainsKey(offset))
						_offsetVarLengthDict.Add(offset, offsetVarLen);
					var offSetAnimationName = FsVariableInfo.Instance.GetNameFromGuid(animType);
					if (offSetAnimationName != null && !_offsetAnimationNameDict.ContainsKey(offset))
						_offsetAnimationNameDict.Add(offset, offSetAnimationName);

					// If the GUID is new, add to lists, otherwise just continue to next record
					if (!dictStringDict.ContainsKey(offset))
					{
						dictStringDict.Add(offset, string.Empty);
						dictGuidDict.Add(offset, animType);
						doSkip = false;
					}
					else
					{
						RaiseLogEvent("Animation with offset " + offsetStr + " already defined, skipping this one", EventLogLevel.warning);
						doSkip = true;
					}
				}
				else
				{
					var animStr = new string(_binReader.ReadChars(24)).Trim(new char[] {'\0'});
					if (doSkip == false)
						dictStringDict[lastOffsetIndex] = dictStringDict[lastOffsetIndex] + animStr;
				}

			// Properly find and test internal animation index names
			foreach (var offsetStringPair in dictStringDict)
				if (_offsetAnimationNameDict.ContainsKey(offsetStringPair.Key) == false)
				{
					var animType = dictGuidDict[offsetStringPair.Key];
					var animName = offsetStringPair.Value;
					string internalAnimationName = null;

					if (animType == new Guid("0c30f248-0f3c-43ae-83fa-cd29f790aa3e"))
					{
						// Find the internal sim index name
						internalAnimationName = ModelDef.Instance.FindAnimationSim(animName);
						if (internalAnimationName == null)
							internalAnimationName = ModelDef.Instance.AddAnimationSim(Guid.NewGuid(), 100, "Sim", "AutoPlay", animName);
						else if (!ModelDef.Instance.HasAnimationName(internalAnimationName))
							ModelDef.Instance.AddAnimationDef(Guid.NewGuid(), 100, "Sim", "AutoPlay", internalAnimationName);
					}
					else if (animType == new Guid("cfcbf645-206f-456c-a86c-0c0faec544c9"))
					{
						// find internal code index name
						internalAnimationName = ModelDef.Instance.FindAnimationCode(animName);
						if (internalAnimationName == null)
							internalAnimationName = ModelDef.Instance.AddAnimationCode(Guid.NewGuid(), 100, "Sim", "AutoPlay", animName);
						else if (!ModelDef.Instance.HasAnimationName(internalAnimationName))
							ModelDef.Instance.AddAnimationDef(Guid.NewGuid(), 100, "Sim", "AutoPlay", internalAnimationName);
					}
					else
					{
						RaiseLogEvent($"Unsupported animation GUID {animType} for parameters {animName}", EventLogLevel.warning);
					}

					if (internalAnimationName != null && !_offsetAnimationNameDict.ContainsKey(offsetStringPair.Key))
						_offsetAnimationNameDict.Add(offsetStringPair.Key, internalAnimationName);
				}
		}

		private List<ScasmCommand> ReadPlat(int length)
		{
			var scasmCommands = new List<ScasmCommand>();
			var start = _binReader.BaseStream.Position;
			var count = _binReader.ReadInt32();
			for (var j = 0; j < count; j++)
			{
				_binReader.ReadInt16();
				var platlen = _binReader.ReadInt16();
				var count2 = _binReader.ReadInt16();
				var type = _binReader.ReadInt16();

				using (var cout = new StringWriter(CultureInfo.InvariantCulture))
				{
					// Always outputs non the less, not sure what this is or does
					cout.Write("Platform( platform{0:00} {1} ", j, type);
					var ca = _binReader.BaseStream.Position;
					_binReader.BaseStream.Position += platlen - 8;

					for (var i = 0; i < count2; i++) cout.Write("{0} {1} {2} ", _binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle());

					cout.Write(")");
					scasmCommands.Add(new ScasmCommand(cout.ToString()));
					_binReader.BaseStream.Position = ca;
				}
			}

			_binReader.BaseStream.Position = start + length;

			return scasmCommands;
		}

		/// <summary>
		///     Read all attached objects
		///     Use AttachedObjects instead of SceneComponents now, because we need other stuff
		///     like type/offset for generating attachpoint Sca commands
		/// </summary>
		/// <param name="length"></param>
		private void ReadAtto(int length)
		{
			_attoDict = new Dictionary<string, AttachedObject>();
			if (length < 28 /* no known object reference possible */)
			{
				_binReader.BaseStream.Position += length;
				if (length == 4 && _binReader.PeekChar() == 'M')
					// This is the dreaded 'MDL8' in the file, we have enough, that is a specific exception
					// to prevent scrnplat from failing....
					throw new NotAllowedReadException();
				return;
			}

			var start = _binReader.BaseStream.Position;
			while (_binReader.BaseStream.Position < start + length)
			{
				_binReader.BaseStream.Position += 4;
				var type = _binReader.ReadUInt16();
				var fullStructLength = _binReader.ReadUInt16();
				var nameLength = _binReader.ReadUInt16();

				//// Part matching LTime from original code
				_binReader.BaseStream.Position += 18;

				// 0x20, GUID
				if (type == 2)
				{
					var ao = new AttachedLibraryObject();
					var dataLength = fullStructLength - nameLength;
					ao.GUID = new Guid(_binReader.ReadBytes(16));
					ao.Scale = _binReader.ReadSingle();

					// strings can be more than just the name
					// each gets \0 terminaton
					// names can be splitted on a 4 byte boundary!!
					// read full block and string split

					// Name goes first, else we will get very weird results
					var objectName = new string(_binReader.ReadChars(dataLength)).Trim(new char[] {'\0'});
					ao.Name = objectName;

					// Needed for attach points import later on
					if (!_attoDict.ContainsKey(objectName))
						_attoDict.Add(objectName, ao);
					else
					{
						// This might happen if two attached objects of the same name are defined
						RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + objectName, EventLogLevel.warning);
					}
				}
				// 0x18, ASCII
				else if (type == 4)
				{
					var ef = new AttachedEffect();
					var nameLen = fullStructLength - nameLength;
					var parameterLen = fullStructLength - nameLen - 24;

					var effectDescription = new string(_binReader.ReadChars(parameterLen)).Trim(new char[] {'\0'});
					var objectName = new string(_binReader.ReadChars(nameLen)).Trim(new char[] {'\0'});

					var parts = effectDescription.Split(new char[] {'\0'}, StringSplitOptions.RemoveEmptyEntries);
					ef.EffectName = parts[0];
					ef.EffectParameters = parts.Length > 1 ? parts[1] : "0";
					ef.Name = objectName;

					// Needed for attach points import later on
					if (!_attoDict.ContainsKey(objectName))
						_attoDict.Add(objectName, ef);
					else
					{
						// This might happen if two attached objects of the same name are defined
						RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + objectName, EventLogLevel.warning);
					}
				}
				else
				{
					// Skip the rest of unknown attached object types
					_binReader.BaseStream.Position += fullStructLength - 24;
				}

				_binReader.BaseStream.Position += 4;
			}
		}

		private void ReadAtta(int length)
		{
			var start = _binReader.BaseStream.Position;
			_attaDict = new Dictionary<int, string>();
			var count1 = _binReader.ReadInt32();

			for (var o = 0; o < count1; o++)
			{
				var nowPosition = _binReader.BaseStream.Position;
				var index = _binReader.ReadInt16();
				var offset = _binReader.ReadInt16();
				var curPos = _binReader.BaseStream.Position;
				_binReader.BaseStream.Position = nowPosition + offset;
				char temp;
				var s = "";

				while ((temp = _binReader.ReadChar()) != 0) s += temp.ToString();

				if (_attaDict.ContainsKey(index) == false) _attaDict.Add(index, s);

				_binReader.BaseStream.Position = curPos;
			}

			_binReader.BaseStream.Position = start + length;
		}

		private void ReadScen()
		{
			var h1L = new List<int>();
			var h2L = new List<int>();
			var h3L = new List<int>();

			var count = _binReader.ReadUInt16();
			for (var i = 0; i < count; i++)
			{
				h1L.Add(_binReader.ReadInt16());
				h2L.Add(_binReader.ReadInt16());
				h3L.Add(_binReader.ReadInt16());
				_binReader.BaseStream.Position += 6;
			}

			_parentList = new Dictionary<int, int>();
			if (count == 0) return;
			_parentList.Add(h1L[0], -1);

			// For all indexes that are not -1 add the parent to the parentlist, remove duplicates....
			for (var i = 0; i < count; i++)
			{
				if (h2L[i] >= 0 && h2L[i] < count) _parentList.Add(h1L[h2L[i]], h1L[i]);

				if (h3L[i] >= 0 && h3L[i] < count) _parentList.Add(h1L[h3L[i]], _parentList[h1L[i]]);
			}
		}

		private void ProcessAnic(List<ScasmCommand> scas)
		{
			_translationDict = new Dictionary<int, Transformation>();
			_animationDict = new Dictionary<int, Animation>();
			long anicOffset = 0;

			foreach (var scas2 in scas)
				if (scas2.Command == "TransformIndirect")
					// Saving the indirect index as key, we cannot save the transformations directlyY... they get changed by animations (see later block)
					_translationDict.Add(Convert.ToInt32(scas2.Arguments[1]), _transformationList[Convert.ToInt32(scas2.Arguments[0])]);
				else if (scas2.Command == "VarBase")
				{
					// This is the start of the ANIP block relative to the current ANIC block, we need it later
					var vb = Convert.ToInt32(scas2.Arguments[0]);
					if (vb != 0) //multi.mdl will cause this
						anicOffset = _anicStart - _anipStart + scas2.LineNumber + vb;
				}
				else if (scas2.Command == "AnimateIndirect")
				{
					var transformation = new Transformation();
					var anim = new Animation();

					var stream = new BinaryReader(_anipData);
					var indirectDataOffset = Convert.ToInt32(scas2.Arguments[1]); // Command specific data index, not mdl wide index
					var startPos = anicOffset + Convert.ToInt32(scas2.Arguments[3]); // Absolute position, based on relative offset
					stream.BaseStream.Position = startPos;
					var type = stream.ReadInt16();
					stream.BaseStream.Position += 68;

					// number of keys is variable
					var length = stream.ReadInt16();

					// the indirectAnimationIndex is used to access _offsetAnimationNameDict, we can transform this index into a string
					if (_offsetAnimationNameDict.ContainsKey(indirectDataOffset))
						anim.Name = _offsetAnimationNameDict[indirectDataOffset];
					// Dynamic pressure (offset 788) uses a different GUID, so its name is fixed here
					else if (indirectDataOffset == 788)
						anim.Name = "tick18";

					for (var j = 0; j < length; j++)
						if (type == 1)
						{
							var key = new AnimationKey(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle());
							anim.AddKey(key, true);
						}
						else if (type == 3)
						{
							var key = new AnimationKey(stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle(), stream.ReadSingle(),
								-stream.ReadSingle());
							anim.AddKey(key, true);
						}

					// Retractable legs use rotation animations that do not really start at zero time
					// But they still need defined rotations until the animation starts
					anim.EnsureZeroTimeKey();

					var indirectModelIndex = Convert.ToInt32(scas2.Arguments[7]); // index in JEOD model
					if (!_animationDict.ContainsKey(indirectModelIndex)) _animationDict.Add(indirectModelIndex, anim);

					transformation.SetTranslation(Convert.ToDouble(scas2.Arguments[4]), Convert.ToDouble(scas2.Arguments[5]),
						Convert.ToDouble(scas2.Arguments[6]));
					if (!_translationDict.ContainsKey(indirectModelIndex)) _translationDict.Add(indirectModelIndex, transformation);
				}
		}

		private void ReadTran(int count)
		{
			_transformationList = new List<Transformation>();
			for (var i = 0; i < count; i++)
			{
				var trans = new Transformation();
				var m = new double[4, 4];
				for (var j = 0; j < 4; j++)
				for (var k = 0; k < 4; k++)
				{
					var value = _binReader.ReadSingle();
					m[k, j] = value;
				}

				trans.Matrix = new Matrix(m);
				_transformationList.Add(trans);
			}
		}

		/// <summary>
		///     Interface function for reading modules from files.
		///     It calls the derived handler class.
		/// </summary>
		/// <param name="filename">Filename to read.</param>
		/// <param name="liveries">Optional liveries.</param>
		/// <returns>The requested object module.</returns>
		internal override Scenery ReadFormat(string filename, List<string> liveries = null)
		{
			_binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read,
				FileShare.ReadWrite), Encoding.ASCII);

			var omod = ReadMdl(_binReader.BaseStream.Length, _deflectionLimits, liveries);
			_binReader.Close();

			var sc = new Scenery();

			if (omod != null) sc.AddItem(omod);

			return sc;
		}
	}
}
