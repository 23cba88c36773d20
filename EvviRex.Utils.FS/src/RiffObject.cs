using System.Collections.Generic;
using System.IO;

namespace EvviRex.Utils.FS
{
    /// <summary>
    ///     RIFF Classes for Flight Simulator Models and Animations
    /// </summary>
    public class RiffObject : RiffSection
    {
        private Dictionary<string, RiffSectionInfo> riffFormatInfo;
        private BinaryReader riffReader;

        /// <summary>
        ///     Main Loading Tool: load a RIFF model or animation into memory
        /// </summary>
        /// <param name="filename">Path and name of the file to load</param>
        /// <param name="formatInfo">
        ///     Riff format info that maps any 'unknown' sections of a model file that don’t have fixed sub-structures to enable this
        ///     one to read them as solid blocks. Most sections will be known to this software and don't need to be specified.
        /// </param>
        public void Read(string filename, Dictionary<string, RiffSectionInfo> formatInfo)
        {
            riffFormatInfo = formatInfo;

            // File header: 4-char name, int32 length, then 4 bytes kept as this section's Data.
            riffReader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));

            var name = new string(riffReader.ReadChars(4));

            var length = riffReader.ReadInt32();

            var data = riffReader.ReadBytes(4);

            Name = name;
            Data = data;
            ReadChildren(this, length);

            riffReader.Close(); // All done
        }

        private void ReadChildren(RiffSection riff, int parlen)
        {
            // Assuming we're positioned at the first child
            var parentEnd = riffReader.BaseStream.Position + parlen;

            // Stops 4 bytes early because the end is measured after the 4 header data bytes, which
            // the length already covers.
            while (riffReader.BaseStream.Position < parentEnd - 4)
            {
                // got child sections to read
                var name = new string(riffReader.ReadChars(4));
                var length = riffReader.ReadInt32();

                RiffSection child = new RiffSection();

                child.Name = name; // Remember the name we read
                // Every section name met must be a key in formatInfo, or the dictionary indexer
                // throws KeyNotFoundException.
                if (riffFormatInfo[name].HasChild)
                {
                    // Sections with children first hold DataLength fixed bytes, then the child
                    // sections.
                    if (riffFormatInfo[name].DataLength > 0)
                    {
                        child.Data = riffReader.ReadBytes(riffFormatInfo[name].DataLength);
                    }

                    // and read the sub-sections if any; the length covers the fixed bytes already
                    // read, and ReadChildren takes off 4 of those itself
                    ReadChildren(child, length - riffFormatInfo[name].DataLength + 4);
                }
                else
                {
                    // Just read the data portion as it's not possible to sub-divide
                    child.Data = riffReader.ReadBytes(length);
                }

                riff.AddChild(child);
            }
        }

        /// <summary>
        ///     Puts the model of another MDL file in as this model's shadow: a SHAM section in MDLD that holds
        ///     the shadow file's MDLD sections, as the MDL readers read SHAM.
        /// </summary>
        /// <param name="filename">Path and name of the shadow MDL file</param>
        /// <param name="replaceExisting">Drop a SHAM section the model has already</param>
        public void AddShadowModel(string filename, bool replaceExisting)
        {
            var shadow = new RiffObject();
            shadow.Read(filename, riffFormatInfo);
            var shadowModel = shadow.FindChild("MDLD");
            var model = FindChild("MDLD");
            if (shadowModel == null || model == null)
            {
                throw new InvalidDataException("No MDLD section in " + (model == null ? Name : filename));
            }

            var old = model.FindChild("SHAM");
            if (replaceExisting && old != null)
            {
                model.RemoveChild(old);
            }

            using (var ms = new MemoryStream())
            {
                shadowModel.WriteToStream(new BinaryWriter(ms));
                // The SHAM body is the shadow's MDLD body: its sections without the MDLD name and length.
                model.AddChild(new RiffSection { Name = "SHAM", Data = ms.ToArray().Skip(8).ToArray() });
            }
        }

        /// <summary>
        /// Length fields are recomputed from current contents on write, so edits to Data or
        /// children are carried through. FileMode.Create overwrites an existing file.
        /// </summary>
        public void Write(string filename)
        {
            using (var writer = new BinaryWriter(new FileStream(filename, FileMode.Create)))
            {
                WriteToStream(writer);

                writer.Close();
            }
        }
    }
}
