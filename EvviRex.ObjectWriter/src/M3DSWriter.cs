namespace EvviRex.ObjectWriter {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.IO;
  using System.Windows.Forms;

  using Interfaces;
  using ObjectModel3D;
  using ObjectEditor;
  using TextureObject;
  using Utils;
  using Geometry;

  /// <summary>
  /// This class is responsible for writing very old 3ds files. The 3ds 
  /// structure is rather complex...
  /// </summary>
  public class M3DSWriter : IObjectWriter, TransmitEventLogMessage, TransmitProgressMessage {  
    /// <summary>
    /// This event logs anything that happens in the M3DS writer.
    /// </summary>
    public event EventLogMessage EventLogMessage;
    /// <summary>
    /// This event reports the progress of the conversion.
    /// </summary>
    public event ProgressMessage ProgressMessage;

    /// <summary>
    /// This ha to be a binary file for writing data in bytes
    /// </summary>
    private BinaryWriter m3dsFile;

    /// <summary>
    /// The absolute path to the 3ds file is saved here. This is important
    /// for finding the textures.
    /// </summary>
    private string sourceLocation;

    /// <summary>
    /// This function raises an event that can be received from both classes, the
    /// GUI and also the Console.
    /// </summary>
    /// <param name="message">This is the error, warning or info message.</param>
    /// <param name="level">This parameter is set to error, warning or info.</param>
    private void RaiseLogEvent(string message, EventLogLevel level) {
      if (EventLogMessage != null) {
        EventLogMessage(message, "M3DSWriter", DateTime.Now, level);
      }
    }

    /// <summary>
    /// This function passes a percentage on to the GUI. As only the GUI can show a graphical
    /// progress bar, logging these progress messages in the Console class is useless.
    /// </summary>
    /// <param name="progress">This value shoudl be in the range [0,1].</param>
    private void RaiseProgressEvent(double progress) {
      if (ProgressMessage != null) {
        ProgressMessage(progress, "Writing 3DS");
      }
    }

    /// <summary>
    /// The constructor of the M3DSWriter. Registering the class here as a event 
    /// transmitter is important so that the GUI or Console can receive all log messages.
    /// </summary>
    public M3DSWriter() {
      EventDistributor.Instance.RegisterComponent(this);
    }

    /// <summary>
    /// The destructor of the M3DSWriter. UnRegistering the class here as a event 
    /// transmitter is important so that the GUI or Console can receive all log messages.
    /// </summary>
    ~M3DSWriter() {
      EventDistributor.Instance.UnRegisterComponent(this);
    }

    /// <summary>
    /// This function could perform some checks with the settings for this writer.
    /// </summary>
    /// <param name="visualFeedback">Should the user be able to give feedback on the settings?</param>
    /// <param name="subWriterIndex">This parameter is only used in mixed formats, to address different 
    /// writers.</param>
    /// <returns>True if the settings are correct for this writer.</returns>
    public bool CheckSettingsCorrectForUsage(bool visualFeedback, int subWriterIndex) {
      return true;
    }

    /// <summary>
    /// This function starts the writing of the given ObjectModel.
    /// </summary>
    /// <param name="fileName">The absolute path of a 3ds file</param>
    /// <param name="objectModel">The ObjectModel considered for writing.</param>
    public void Write(string fileName, ObjectModel objectModel, int subWriterIndex) {
      // Checking the lock first means a busy file is reported as an error instead of throwing
      // while the stream is opened.
      if (FileLocked.IsFileLocked(fileName, FileAccess.ReadWrite)) {
        RaiseLogEvent("The file is in use by another process and can't be"
                    + " written now: " + fileName, EventLogLevel.Error);
        return;
      }
      RaiseLogEvent("Starting writing of file " + fileName, EventLogLevel.Info);
      RaiseProgressEvent(0);
      // Textures are searched relative to the source model's folder, not the output folder, so
      // this must be set before any material is written.
      sourceLocation = Path.GetDirectoryName(objectModel.FilePath) + @"\";
      var ofwFileName = ((Path.GetDirectoryName(fileName) + @"\"
                          + Path.GetFileNameWithoutExtension(fileName)))
                        + ".3ds";
      // The output always gets the .3ds extension, whatever extension the caller passed. Because
      // the mode is Create, an existing file is truncated.
      m3dsFile = new BinaryWriter(new FileInfo(ofwFileName).Open(FileMode.Create), Encoding.ASCII);
      // Work on a clone so the animation fix and the part splitting never alter the caller's
      // model.
      var obj = objectModel.Clone();
      new AnimationFixer().Perform(obj, null);
      // Splitting at 32767 keeps vertex and triangle counts within the ushort count fields and
      // 16-bit indices written below; larger parts would wrap when cast.
      obj.SplitBigParts(32767, 32767, false);
      // Write the actual 3ds file
      writeObjectModel(obj);
      
      m3dsFile.Close();
      RaiseLogEvent("Finished writing of file " + fileName, EventLogLevel.Info);
      RaiseProgressEvent(1.0);
    }

    /// <summary>
    /// This function writes the whole ObjectModel.
    /// </summary>
    /// <param name="obj">The ObjectModel in consideration.</param>
    private void writeObjectModel(ObjectModel obj) {
      writeHeader(obj);
      for (int mindex = 0; mindex < obj.MaterialList.Count; mindex++) {
        writeMaterial(obj.MaterialList[mindex], mindex);
      }
      // MASTER_SCALE chunk
      m3dsFile.Write((short)0x100);
      // Length of chunk: 10
      m3dsFile.Write(10);
      // Unit Scale 
      m3dsFile.Write(39.37007874f);
      // write each ModelPart as object
      foreach (ModelPart mp in obj.ModelPartList) {
        if (!mp.EmptyLOD) {
          Transformation matTransformation = obj.RootNode.GetTotalTransformation(mp);
          // The part's position in ModelPartList gives both its name and the progress fraction, so
          // skipped empty parts still use up an index.
          int matIndex = obj.ModelPartList.IndexOf(mp);         
          // IndexOf returns -1 if the part's material is absent from MaterialList, which would
          // produce a name no material chunk carries.
          var MatGroupindex = obj.MaterialList.IndexOf(mp.Material);
          RaiseProgressEvent((double)matIndex / obj.ModelPartList.Count);
          writeObject(mp, matIndex, matTransformation, MatGroupindex);
        }
      }
    }

    /// <summary>
    /// This function writes the header part of the 3ds file.
    /// </summary>
    /// <param name="obj">The ObjectModel in consideration.</param>
    private void writeHeader(ObjectModel obj) {
      // ChunkID for 3ds files is 4D4D
      m3dsFile.Write((short)0x4D4D);
      // MAIN_3DS Main-Chunk length 
      m3dsFile.Write((uint)getMainLength(obj));
      // VERSION Chunk           
      m3dsFile.Write((short)0x02);
      // Length of Version Chunk: 10 (Chunk length + data length = 6 + 4)
      m3dsFile.Write(10);
      // Version: 3
      m3dsFile.Write(3);
      // EDIT_3DS Editor-Chunk
      m3dsFile.Write((short)0x3D3D);
      // Length of Editor-Chunk (Chunk length + data length)
      m3dsFile.Write(getEditLength(obj));
      // EDITMATERIAL Chunk
      m3dsFile.Write((short)0x3D3E);
      // Length of Material Chunk: 10 (Chunk length + data length)
      m3dsFile.Write(10);
      // 6th to 9th Byte: 3 
      m3dsFile.Write(3);
    }

    private void writeObject(ModelPart p, int index, Transformation t, int matIndex) {
      // Single Objects have names containing major index and minor index
      // because names are limited to 9 characters.
      byte minorindex = (byte)((index % 26) + 'A');
      // Two letters from the index give 26 * 26 = 676 distinct prefixes; index 27 yields "BB".
      // Beyond 675 the first letter leaves A–Z. The fixed 10-character write needs a three-digit
      // LOD, which "000" provides for LOD values 0–999.
      string txt = Convert.ToChar((byte)(index / 26 + 'A')).ToString() + Convert.ToChar(minorindex) 
                   + "_" + "LOD_" + p.LOD.ToString("000");
      // Object Chunk: OBJECTBLOCK
      m3dsFile.Write((short)0x4000);
      // Length of Object Chunk: Variable 
      m3dsFile.Write((uint)getObjectLength(p));
      // Name: "AB_LOD_999", 10 characters + \0
      m3dsFile.Write(txt.ToCharArray(), 0, 10);
      // Terminating \0 of the name
      m3dsFile.Write((byte)0x00);
      writeMesh(p, t, matIndex);
    }

    private void writeMesh(ModelPart p, Transformation t, int matIndex) {
      // Object Chunk: MESHBLOCK
      m3dsFile.Write((short)0x4100);
      // Length of Mesh Chunk: Variable 
      m3dsFile.Write((uint)getMeshLength(p));
      writeVertex(p, t);
      writeMapping(p);
      writeIndices(p);         // WriteFace
      writeMaterialGroups(p, matIndex);
    }

    private void writeVertex(ModelPart p, Transformation t) {
      p.ApplyTransformationToModelPart(t);
      var arr = p.PositionArray;
      // Object Chunk: VERTEXARRAY
      m3dsFile.Write((short)0x4110);
      // Length of Vertex Chunk: Variable 
      m3dsFile.Write((uint)getVertexLength(p));
      // Number of Vertices: 2-Byte
      m3dsFile.Write((ushort)p.NumberOfVertices);
      for (int i = 0; i < p.NumberOfVertices; i++) {
        m3dsFile.Write(arr[3 * i]);
        m3dsFile.Write(arr[3 * i + 1]);
        m3dsFile.Write(arr[3 * i + 2]);
      }

    }

    private void writeIndices(ModelPart p) {
      var arr = p.IndexArray;
      // Object Chunk: INDEXARRAY
      m3dsFile.Write((short)0x4120);
      // Length of Index Chunk: Variable 
      m3dsFile.Write((uint)getIndexLength(p));
      // Number of Triangles: 2-Byte
      m3dsFile.Write((ushort)p.NumberOfTriangles);
      for (int i = 0; i < p.NumberOfTriangles; i++) {
        // Index + Flags
        m3dsFile.Write((ushort)arr[3 * i]);
        m3dsFile.Write((ushort)arr[3 * i + 1]);
        m3dsFile.Write((ushort)arr[3 * i + 2]);
        // The fourth ushort per face is the flag word; 7 is written for every face.
        m3dsFile.Write((ushort)7);
      }
    }
    private void writeMaterialGroups(ModelPart p, int matIndex) {
      // Object Chunk: FACEMETARIALLIST
      m3dsFile.Write((short)0x4130);
      // Length of Face Material List Chunk: Variable 
      m3dsFile.Write((uint)getMaterialGroupLength(p));
      // Material Name
      string rs = "mat" + matIndex.ToString("00");
      // "matNN" is 5 characters only for indices 0–99; the name must match the one written by
      // writeMaterial for the same index.
      m3dsFile.Write(rs.ToCharArray(), 0, 5);
      m3dsFile.Write((byte)0);
      // Number of Faces: 2-Byte
      m3dsFile.Write((ushort)p.NumberOfTriangles);
      for (int i = 0; i < p.NumberOfTriangles; i++) {    // Face
        // Every face of the part goes into a single group, since a part carries exactly one
        // material.
        m3dsFile.Write((ushort)i);
      }
    }
    private void writeMapping(ModelPart p) {
      var arr = p.TextureCoordinateArray;
      // Object Chunk: TEXTURECOORDINATE
      m3dsFile.Write((short)0x4140);
      // Length of Texture Chunk: Variable 
      m3dsFile.Write((uint)getMappingLength(p));
      // Number of Vertices: 2-Byte
      m3dsFile.Write((ushort)p.NumberOfVertices);
      for (int i = 0; i < p.NumberOfVertices; i++) {
        m3dsFile.Write(arr[2 * i]);
        m3dsFile.Write(arr[2 * i + 1]);
      }

    }



    private void writeMaterial(Material m, int index) {
      // First step in writing a material chunk is to create a chunk with 
      // MATERIALBLOCK(AFFILIATE_IDWORD_LEN(2Byte)_REF); Length:+ 171 Byte
      m3dsFile.Write((UInt16)0xAFFF);
      m3dsFile.Write((uint)getMaterialLength(m));

      // To be careful here, all obtained values for a certain color are rounded
      // off to int values. Should be noted, when we allow floats in the future.
      // MATERIALNAME: 12 = 6 Chunk length value + strlen(name)=5 + \0 
      m3dsFile.Write((ushort)0xA000);
      m3dsFile.Write((uint)12);
      // Id for material, int 0 has to start from there up to MATMAX
      string txt = "mat" + index.ToString("00");
      // Only the first 5 characters are written, so material indices from 100 onward would be cut
      // and names could collide; the chunk length of 12 assumes exactly 5.
      m3dsFile.Write(txt.ToCharArray(), 0, 5);
      m3dsFile.Write((byte)0);

      // AMBIENTCOLOR_COLOR24_LEN: 15 = 6 + 3 * 3bytes( (r,g,b) = 3), int = 3Byte
      m3dsFile.Write((ushort)0xA010);
      m3dsFile.Write((uint)15);
      writeColor24(m.AmbientColor);

      // DIFFUSECOLOR_COLOR24_LEN: 15 = 6 + 3 * 3bytes( (r,g,b) = 3), int = 3Byte
      m3dsFile.Write((ushort)0xA020);
      m3dsFile.Write((uint)15);
      writeColor24(m.DiffuseColor);

      // SPECULARCOLOR_COLOR24_LEN: 15 = 6 + 3 * 3bytes( (r,g,b) = 3), int = 3Byte
      m3dsFile.Write((ushort)0xA030);
      m3dsFile.Write((uint)15);
      writeColor24(m.SpecularColor);


      // Shininess
      m3dsFile.Write((ushort)0xA040);
      m3dsFile.Write((uint)14);
      writeIntegerPercentage(0);

      // ShinStr?
      m3dsFile.Write((ushort)0xA041);
      m3dsFile.Write((uint)14);
      writeIntegerPercentage(0);


      // material transparency
      m3dsFile.Write((ushort)0xA050);
      m3dsFile.Write((uint)14);
      // Transparency is derived from diffuse alpha: alpha 0.25 gives 75 percent.
      writeIntegerPercentage((int)((1.0 - m.DiffuseColor.a) * 100));

      // transparency falloff
      m3dsFile.Write((ushort)0xA052);
      m3dsFile.Write((uint)14);
      writeIntegerPercentage(0);

      // reflection blur
      m3dsFile.Write((ushort)0xA053);
      m3dsFile.Write((uint)14);
      writeIntegerPercentage(0);


      // options
      m3dsFile.Write((ushort)0xA100);
      m3dsFile.Write((uint)8);
      m3dsFile.Write((ushort)3); // 3 sided

      // self-illumination
      m3dsFile.Write((ushort)0xA084);
      m3dsFile.Write((uint)14);
      writeIntegerPercentage(0);

      // transparency falloff in
      m3dsFile.Write((ushort)0xA08A);
      // This chunk has a header only, with length 6 and no data.
      m3dsFile.Write((uint)6);

      // wire size
      m3dsFile.Write((ushort)0xA087);
      m3dsFile.Write((uint)10);
      m3dsFile.Write((float)1);

      #region Texture1

      // here write diffuse map
      // Test if this material has textures
      if (m.HasTextures()) {
        TextureSettingsWrapper settings = new TextureSettingsWrapper();
        bool previousConvert = settings.BMPDDSEquivalence;
        string textureToFind = m.DiffuseTexture;
        // The equivalence flag is turned off only for this lookup and restored afterwards.
        settings.BMPDDSEquivalence = false;
        var foundTexture = TextureSearcher.Instance.FindTexture(textureToFind, sourceLocation);
        // Also take care about filenames with more than 8 characters, because they have to be 
        // converted down to 8(.3) for 3ds
        string textureFile = DOSFilenameGenerator.GetDOSFilename(foundTexture, textureToFind);
        settings.BMPDDSEquivalence = previousConvert;
        // calculate correct length for this, much more than the seemingly necessary 29 byte
        // texture chunk 
        m3dsFile.Write((ushort)0xA200);
        // Same 39 + name formula as getMaterialLength; both must change together.
        m3dsFile.Write((int)(textureFile.Length + 39));
        // Texture Percentage for diffuse map
        writeIntegerPercentage(100);
        // Write the texture Map using the DOS file name
        m3dsFile.Write((ushort)0xA300);
        m3dsFile.Write(textureFile.Length + 7);
        m3dsFile.Write(textureFile.ToCharArray(), 0, textureFile.Length);
        m3dsFile.Write((byte)0);
        // map tiling
        m3dsFile.Write((ushort)0xA351);
        m3dsFile.Write((uint)8);
        m3dsFile.Write((short)0);
        // texture blur
        m3dsFile.Write((ushort)0xA353);
        m3dsFile.Write((uint)10);
        m3dsFile.Write((float)0);


        if (m.EmissiveTexture != string.Empty) {
          textureFile = DOSFilenameGenerator.GetDOSFilename(
                          TextureSearcher.Instance.FindTexture(m.EmissiveTexture, sourceLocation),
                          m.EmissiveTexture);
          m3dsFile.Write((ushort)0xA33D);
          m3dsFile.Write(textureFile.Length + 39);
          writeIntegerPercentage(100);
          m3dsFile.Write((ushort)0xA300);
          m3dsFile.Write(textureFile.Length + 7);
          m3dsFile.Write(textureFile.ToCharArray(), 0, textureFile.Length);
          m3dsFile.Write((byte)0);
          // map tiling
          m3dsFile.Write((ushort)0xA351);
          m3dsFile.Write((uint)8);
          m3dsFile.Write((short)0);
          // texture blur
          m3dsFile.Write((ushort)0xA353);
          m3dsFile.Write((uint)10);
          m3dsFile.Write((float)0);
        }
        if (m.BumpTexture != string.Empty) {
          textureFile = DOSFilenameGenerator.GetDOSFilename(
                          TextureSearcher.Instance.FindTexture(m.BumpTexture, sourceLocation),
                          m.BumpTexture);
          m3dsFile.Write((ushort)0xA230);
          m3dsFile.Write(textureFile.Length + 39);
          writeIntegerPercentage(100);
          m3dsFile.Write((ushort)0xA300);
          m3dsFile.Write(textureFile.Length + 7);
          m3dsFile.Write(textureFile.ToCharArray(), 0, textureFile.Length);
          m3dsFile.Write((byte)0);
          // map tiling
          m3dsFile.Write((ushort)0xA351);
          m3dsFile.Write((uint)8);
          m3dsFile.Write((short)0);
          // texture blur
          m3dsFile.Write((ushort)0xA353);
          m3dsFile.Write((uint)10);
          m3dsFile.Write((float)0);
        }

      }
      #endregion
    }

    private int getMaterialLength(Material m) {
      // 6 block header, 12 name, three 15-byte colours, six 14-byte percentages, 8 options, 6
      // falloff-in, 10 wire size = 171. Any chunk added to writeMaterial must be added here too.
      int l = 6 + 12 + 3 * 15 + 6 * 14 + 8 + 6 + 10;
      if (m.HasTextures()) {
        // This must resolve the same DOS name as writeMaterial, otherwise the declared length and
        // the bytes written disagree.
        TextureSettingsWrapper settings = new TextureSettingsWrapper();
        bool previousConvert = settings.BMPDDSEquivalence;
        settings.BMPDDSEquivalence = false;
        string diffuse = DOSFilenameGenerator.GetDOSFilename(
                          TextureSearcher.Instance.FindTexture(m.DiffuseTexture, sourceLocation),
                          m.DiffuseTexture);
        settings.BMPDDSEquivalence = previousConvert;
        // Each texture block is 6 header + 8 percentage + (6 + name + 1) map name + 8 tiling + 10
        // blur = name length + 39.
        l += diffuse.Length + 39;
        if (m.EmissiveTexture != string.Empty) {
          diffuse = DOSFilenameGenerator.GetDOSFilename(
                          TextureSearcher.Instance.FindTexture(m.EmissiveTexture, sourceLocation),
                          m.EmissiveTexture);
          l += diffuse.Length + 39;
        }
        if (m.BumpTexture != string.Empty) {
          diffuse = DOSFilenameGenerator.GetDOSFilename(
                          TextureSearcher.Instance.FindTexture(m.BumpTexture, sourceLocation),
                          m.BumpTexture);
          l += diffuse.Length + 39;
        }
      }
      return l;
    }

    private void writeColor24(Color c) {
      m3dsFile.Write((short)0x0011);
      m3dsFile.Write((int)9);
      // Components are expected to be in [0,1]; 0.5 * 255 truncates to 127. Values outside that
      // range wrap when cast to byte.
      m3dsFile.Write((byte)(c.r * 255));
      m3dsFile.Write((byte)(c.g * 255));
      m3dsFile.Write((byte)(c.b * 255));
    }

    private void writeIntegerPercentage(int perc) {
      m3dsFile.Write((short)0x30);
      m3dsFile.Write((uint)8);
      // Percentages are stored as 16-bit integers, so fractions are truncated by the caller.
      m3dsFile.Write((ushort)perc);
    }

    private int getMainLength(ObjectModel obj) {
      // 6 main header + 10 version chunk. The header length is written before anything else, so
      // every size function must match the writers exactly.
      return unchecked(6 + 10 + getEditLength(obj));
    }

    private int getEditLength(ObjectModel obj) {
      // 6 editor header, 10 material-editor chunk from writeHeader, and 10 master-scale chunk
      // written in writeObjectModel.
      int l = 6;
      l += 10;
      l += 10;
      foreach (ModelPart mp in obj.ModelPartList) {
        // Skip empty LODs here as writeObjectModel does; otherwise the declared length would
        // exceed the data.
        if (!mp.EmptyLOD) {
          l += getObjectLength(mp);
        }
      }
      foreach (Material mat in obj.MaterialList) {
        l += getMaterialLength(mat);
      }
      return l;
    }
    /// <summary>
    /// Length of all chunks combined with mesh chunk header
    /// </summary>
    private int getMeshLength(ModelPart p) {
      // The mapping chunk is counted here although it is written before the index chunk; the total
      // is the same regardless of order.
      return 6 + getVertexLength(p)
                + getIndexLength(p)
                + getMappingLength(p);
    }
    /// <summary>
    /// Vertex chunk length including header length
    /// </summary>
    private int getVertexLength(ModelPart p) {
      // 6 header + 2 count + 3 floats of 4 bytes each per vertex; 100 vertices give 1208.
      return unchecked(6 + 2 + 12 * p.NumberOfVertices);
    }
    /// <summary>
    /// Index chunk length including header length and sub chunk lengths
    /// </summary>
    private int getIndexLength(ModelPart p) {
      // 8 bytes per triangle are three ushort indices plus the flag word. The material group chunk
      // is nested inside the index chunk, so its length is added here. For 10 triangles: 8 + 80 +
      // 34 = 122.
      return unchecked(6 + 2 +
                    8 * p.NumberOfTriangles + getMaterialGroupLength(p));
    }

    private int getMaterialGroupLength(ModelPart p) {
      // 6 header + 6 for "matNN" and its terminator + 2 count + 2 per face; 10 triangles give 34.
      return unchecked(6 + 6 + (2 + 2 * p.NumberOfTriangles));
    }

    private int getMappingLength(ModelPart p) {
      // Two floats of 4 bytes each per vertex; 100 vertices give 808.
      return unchecked(6 + 2 + 8 * p.NumberOfVertices);
    }
    /// <summary>
    /// Length of all chunks combined with object chunk header
    /// </summary>
    private int getObjectLength(ModelPart p) {
      // 11 is the object name: 10 characters plus the terminating zero written in writeObject.
      return unchecked(6 + 11 + getMeshLength(p));
    }

    public string[] GetExtension() {
      return new string[] { "3ds" };
    }

    public string[] GetDescription() {
      return new string[] { "3DS Max (old)" };
    }
  }
}
