/*
 * Reads BGL scenery files by first turning their binary object records into a flat list of
 * SCASMCommand entries, then passing that list to SCASMReader to build a Scenery. Read and the
 * public DecodeToSCA each open the file into the shared binReader field, run the private decoder
 * and close it. The decoder parses 22 section pointers from the header and stops on compressed
 * files. It then walks section 9 if its pointer is set, otherwise section 10. Object bodies are
 * copied into memory streams for BGLDecoder. Instances register with EventDistributor on
 * construction to publish log and progress events.
 */
using EvviRex.Utils;
using EvviRex.ObjectModel3D;
using EvviRex.Interfaces;
using EvviRex.FSUtils;
using EvviRex.Geometry;

using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace EvviRex.ObjectReader {
	public class BGL9Reader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage {
		/// <summary>
		/// Shared by every parsing method and only usable between opening and Close; CleanUp also
		/// nulls it.
		/// </summary>
		private BinaryReader binReader;

		#region Events
		public event EventLogMessage EventLogMessage;
		public event ProgressMessage ProgressMessage;
		#endregion

		#region ISceneryReader Member

		public string[] GetExtension() {
			return new string[] { "bgl" };
		}

		public string[] GetDescription() {
			return new string[] { "Section9 BGL file" };
		}

		public bool HasParentReader() {
			return true;
		}

		public void CleanUp() {
			if (binReader != null)
				binReader.Close();
			binReader = null;
		}
		#endregion

		/// <summary>
		/// Accepts a file only if its extension is .bgl in any case and its first two bytes read as
		/// UInt16 value 1; a file of two bytes or fewer leaves bglheader at 0 and is rejected.
		/// </summary>
		public bool CanRead(String filename) {
			if (Path.GetExtension(filename.ToLower()) == ".bgl") {
				ushort bglheader = 0;
				using (BinaryReader reader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII)) {
					if (reader.BaseStream.Length > 2)
						bglheader = reader.ReadUInt16();
					reader.Close();
				}

				if (bglheader == 1)
					return true;
				return false;
			} else
				return false;
		}

		private void RaiseLogEvent(string message, EventLogLevel level) {
			if (EventLogMessage != null) EventLogMessage(message, "BGL9Reader", DateTime.Now, level);
		}

		private void RaiseProgressEvent(double progress) {
			if (ProgressMessage != null) ProgressMessage(progress, "Reading BGL9");
		}

		/// <summary>
		/// True when len is non-negative and fits in the bytes left; at position 100 in a 150-byte
		/// stream, 50 passes and 51 fails.
		/// </summary>
		private bool IsValidLength(long len) {
			return len >= 0 && len <= binReader.BaseStream.Length - binReader.BaseStream.Position;
		}


		public BGL9Reader() {
			EventDistributor.Instance.RegisterComponent(this);
		}


		~BGL9Reader() {
			EventDistributor.Instance.UnRegisterComponent(this);
		}


		/// <summary>
		/// Leaves binReader closed but not null.
		/// </summary>
		public List<SCASMCommand> DecodeToSCA(String filename) {
			binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
			List<SCASMCommand> SCAList = DecodeToSCA();
			binReader.Close();
			return SCAList;
		}


		/// <summary>
		/// Returns null when the header word is not 1; otherwise returns a list that may be empty.
		/// </summary>
		private List<SCASMCommand> DecodeToSCA() {
			BGLDecoder decoder = new BGLDecoder();

			UInt16 bglheader = binReader.ReadUInt16();
			if (bglheader == 1) {
				List<SCASMCommand> commands = new List<SCASMCommand>();

				// Header layout after the first word: 16 skipped bytes, pointer 0, two 16-bit boot
				// values, pointers 1–15, another 16 skipped bytes, pointers 16–21, then 2 more
				// skipped bytes, ending at offset 128.
				uint[] secPtr = new uint[22];
				uint[] secSizes = new uint[22];

				binReader.ReadBytes(16);
				secPtr[0] = binReader.ReadUInt32();
				binReader.ReadInt16(); //Boot Load SC
				binReader.ReadInt16(); //Boot Save SC
				secPtr[1] = binReader.ReadUInt32();
				secPtr[2] = binReader.ReadUInt32();
				secPtr[3] = binReader.ReadUInt32();
				secPtr[4] = binReader.ReadUInt32();
				secPtr[5] = binReader.ReadUInt32();
				secPtr[6] = binReader.ReadUInt32();
				secPtr[7] = binReader.ReadUInt32();
				secPtr[8] = binReader.ReadUInt32();
				secPtr[9] = binReader.ReadUInt32();
				secPtr[10] = binReader.ReadUInt32();
				secPtr[11] = binReader.ReadUInt32();
				secPtr[12] = binReader.ReadUInt32();
				secPtr[13] = binReader.ReadUInt32();
				secPtr[14] = binReader.ReadUInt32();
				secPtr[15] = binReader.ReadUInt32();
				binReader.ReadBytes(16);
				secPtr[16] = binReader.ReadUInt32();
				secPtr[17] = binReader.ReadUInt32();
				secPtr[18] = binReader.ReadUInt32();
				secPtr[19] = binReader.ReadUInt32();
				secPtr[20] = binReader.ReadUInt32();
				secPtr[21] = binReader.ReadUInt32();

				binReader.ReadBytes(2);


				/*Here we get the sizes of all section by the start address of the following nonzero size section or EOF.*/
				bool hasSizesSpecified = false;
				// secSizes actually holds end offsets: with secPtr[9]=0x200, secPtr[10]=0 and
				// secPtr[11]=0x800, secSizes[9] becomes 0x800. hasSizesSpecified turns true once
				// any pointer from index 1 on is nonzero.
				for (int i = 0; i < 22; i++) {
					secSizes[i] = Convert.ToUInt32(binReader.BaseStream.Length);
					for (int j = i + 1; j < 22; j++) {
						if (secPtr[j] > 0) {
							hasSizesSpecified = true;
							secSizes[i] = secPtr[j];
							break;
						}
					}
				}


				// The word at offset 128 is read only when hasSizesSpecified is true; bytes 0x01
				// 0xEF give 0xEF01.
				if (hasSizesSpecified && binReader.ReadUInt16() == 0xEF01) {
					RaiseLogEvent("This BGL file is compressed and can not be read.", EventLogLevel.Error);
					return new List<SCASMCommand>();
				}

				//Read AFCAD
				if (secPtr[9] > 0) {
					// Pointers are absolute file offsets, and the loop runs until the next
					// section's start.
					binReader.BaseStream.Position = secPtr[9];
					while (binReader.BaseStream.Position < secSizes[9]) {
						RaiseProgressEvent(((double)binReader.BaseStream.Position) / binReader.BaseStream.Length);

						// 0x00 is padding or an end marker, 0x15 records are skipped, and
						// 0x04–0x0C records are decoded.
						byte sechead = binReader.ReadByte();
						if (sechead == 0x00) {
							// Two zero bytes in a row end the section.
							if (binReader.PeekChar() == 0x0) //End of section chunk found
								break;
							else
								continue; //Some array padding bytes are not readable otherwise
						} else if (sechead == 0x15) {
							// The Int32 length counts the 9 bytes already consumed (header, 4
							// skipped, length), so len 40 leaves 31 bytes to skip.
							binReader.ReadBytes(4);
							int len = binReader.ReadInt32();
							if (!IsValidLength((long)len - 9)) {
								RaiseLogEvent(string.Format("Invalid object length at {0}, stopping!", binReader.BaseStream.Position.ToString("X")), EventLogLevel.Warning);
								break;
							}
							binReader.ReadBytes(len - 9);

							continue;
						} else if (sechead >= 0x04 && sechead <= 0x0c) {
							// The length field is 1, 2 or 4 bytes wide depending on the header;
							// subtracting 11, 12 or 14 removes header byte, 9 skipped bytes and
							// the field, e.g. type 0x05 with 64 gives a 52-byte body.
							binReader.ReadBytes(9);

							int len;
							switch (sechead) {
								case 0x04:
								case 0x07:
								case 0x0a:
									len = binReader.ReadByte() - 11;
									break;
								case 0x05:
								case 0x08:
								case 0x0b:
									len = binReader.ReadUInt16() - 12;
									break;
								default:
									len = binReader.ReadInt32() - 14;
									break;
							}

							// A byte length below 11 yields a negative len and ends the section
							// here.
							if (!IsValidLength(len)) {
								RaiseLogEvent(string.Format("Invalid object length at {0}, stopping!", binReader.BaseStream.Position.ToString("X")), EventLogLevel.Warning);
								break;
							}

							using (MemoryStream ms = new System.IO.MemoryStream()) {
								ms.Write(binReader.ReadBytes(len), 0, len);
								commands.InsertRange(commands.Count, decoder.DecodeMemoryStream(ms));
							}
							// Each decoded object is closed with its own EndA.
							commands.Add(new SCASMCommand("EndA"));
							continue;
						} else {
							// An unknown header stops the whole section; commands decoded so far
							// are still returned.
							RaiseLogEvent(string.Format("Unknown object header type {0} at {1}", sechead.ToString("X"), binReader.BaseStream.Position.ToString("X")), EventLogLevel.Warning);
							break;
						}
					}
				} else if (secPtr[10] > 0) { //Read Library
					// Section 10 starts with a list of entries, each a UInt32 offset relative to
					// the section start followed by a 16-byte GUID; a zero offset ends the list.
					binReader.BaseStream.Position = secPtr[10];
					uint secposdiff = binReader.ReadUInt32();

					while (secposdiff != 0) {
						if (secPtr[10] + secposdiff > binReader.BaseStream.Length) {
							RaiseLogEvent("Invalid section 10 pointer, stopping!", EventLogLevel.Warning);
							break;
						}

						RaiseProgressEvent(((double)binReader.BaseStream.Position) / binReader.BaseStream.Length);

						// Reading the GUID moves the reader to the next entry's offset.
						Guid LibID = new Guid(binReader.ReadBytes(16));
						// ReadSection10Object seeks elsewhere, so the list position is restored
						// afterwards.
						long oldpos = binReader.BaseStream.Position;
						commands.InsertRange(commands.Count, ReadSection10Object(secPtr[10] + secposdiff));
						binReader.BaseStream.Position = oldpos;

						secposdiff = binReader.ReadUInt32();
					}
				}

				return commands;
			}
			return null;
		}

		public Scenery Read(String filename) {
			RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.Information);
			RaiseProgressEvent(0);

			binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);
			List<SCASMCommand> commands = DecodeToSCA();
			binReader.Close();

			// An empty Scenery is returned when decoding yields null or no commands.
			Scenery scn = new Scenery();
			if (commands != null && commands.Count > 0) {
				SCASMReader scareader = new SCASMReader();
				scn = scareader.ProcessCommandList(commands, true);

				foreach (ObjectModel om in scn.ObjectModelList) {
					om.CleanUp();

					// An unnamed model gets the file name plus its three-digit list index, e.g.
					// tower.bgl at index 2 becomes tower002.
					if (String.IsNullOrEmpty(om.Name)) {
						om.Name = Path.GetFileNameWithoutExtension(filename);
						if (scn.ObjectModelList.Count > 0)
							om.Name += scn.ObjectModelList.IndexOf(om).ToString("000");
					}
					om.FilePath = filename;

					// Models with complex animations are flagged so their animations are not
					// exported.
					om.DisallowAnimationExport = om.HasComplexAnimations();

					om.SetAlphaTextures();
				}
			}

			RaiseLogEvent("Finished reading file", EventLogLevel.Information);

			return scn;
		}


		/// <summary>
		/// Record layout at pos: 16-byte GUID, pwr byte, header length, data length, elements per
		/// tile, scale divisor, type, property bits, then a zero-terminated name; data begins at
		/// pos + headerlen.
		/// </summary>
		private List<SCASMCommand> ReadSection10Object(long pos) {
			binReader.BaseStream.Position = pos;

			List<SCASMCommand> commands = new List<SCASMCommand>();

			Guid objID = new Guid(binReader.ReadBytes(16));

			byte pwr = binReader.ReadByte();
			int headerlen = binReader.ReadInt32();
			int datalen = binReader.ReadInt32();
			int elempertile = binReader.ReadInt32();
			// Stored 32768 gives a scale of 2.
			double lat = (double)65536 / binReader.ReadInt32();
			int objtype = binReader.ReadInt32();
			int bitProp = binReader.ReadInt32();

			string name = "";
			// The name stops at a zero byte or at the header's end, whichever comes first.
			while (binReader.PeekChar() != 0 && binReader.BaseStream.Position < pos + headerlen)
				name += binReader.ReadChar().ToString();

			// The check runs after the header fields are read; returning an empty list lets the
			// caller move on to the next entry.
			if (headerlen < 0 || datalen < 0 || pos + headerlen + datalen > binReader.BaseStream.Length) {
				RaiseLogEvent("Library object length specified is invalid or bigger than file size, skipping this object", EventLogLevel.Error);
				return commands;
			}

			using (StringWriter writer = new System.IO.StringWriter()) {
				string objIDfs = GUIDConverter.FSXtoFS2004(objID.ToString());
				// The converted GUID is written as four 8-character groups.
				writer.WriteLine("ObjID( {0} {1} {2} {3} )", objIDfs.Substring(0, 8), objIDfs.Substring(8, 8), objIDfs.Substring(16, 8), objIDfs.Substring(24, 8));
				commands.Add(new SCASMCommand(writer.ToString()));
			}
			using (StringWriter writer = new System.IO.StringWriter()) {
				writer.WriteLine("LibObj( PWR {0} SIZE {1} SCALE {2} TYPE {3} PROP {4} NAME \"{5}\" )", pwr, elempertile, lat, objtype, bitProp, name);
				commands.Add(new SCASMCommand(writer.ToString()));
			}




			// Seeks past any header bytes beyond the name, since headerlen is measured from pos.
			binReader.BaseStream.Position = pos + headerlen;

			using (MemoryStream ms = new System.IO.MemoryStream()) {
				ms.Write(binReader.ReadBytes(datalen), 0, datalen);
				BGLDecoder decoder = new BGLDecoder();
				commands.InsertRange(commands.Count, decoder.DecodeMemoryStream(ms));
			}

			// EndObj closes the ObjID/LibObj block opened above.
			commands.Add(new SCASMCommand("EndObj"));

			return commands;
		}
	}
}
