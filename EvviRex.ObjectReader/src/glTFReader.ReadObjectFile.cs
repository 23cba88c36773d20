namespace EvviRex.ObjectReader
{
  #region Using directives

  using EvviRex.Geometry;
  using EvviRex.Interfaces;
  using EvviRex.Utils;
  using Newtonsoft.Json.Linq;
  using System;
  using System.Collections.ObjectModel;
  using System.IO;
  using System.Linq;
  using ASTFO3 = EvviRex.ObjectModel3D;

  #endregion

  public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
  {

    #region Properties

    #region Interfaces members

    /// <summary>
    /// Event will be fired when a progress is to Transmit
    /// </summary>
    public event EventHandler<ProgressMessageEventArgs> TransmitProgressMessageEvent;

    /// <summary>
    /// Event will be fired when a logmessage is to Transmit
    /// </summary>
    public event EventHandler<EventLogMessageEventArgs> TransmitEventLogMessageEvent;
    #endregion

    #endregion

    #region Constructor

    /// <summary>
    /// Default constructor.
    /// </summary>
    public glTFReader()
    {
    }

    #endregion

    #region helper methods

    /// <summary>
    /// Transmit a progress message to the status bar.
    /// </summary>
    /// <param name="text">The text that is to be displayed</param>
    /// <param name="val">integer value of the progress</param>
    private void TransmitProgress(String text, Int32 val)
    {
      TransmitProgressMessageEvent?.Invoke(this, new ProgressMessageEventArgs(text, val));
    }

    /// <summary>
    /// Transmits an event log message
    /// </summary>
    /// <param name="tobeTransmitted"></param>
    private void TransmitEventLogMessage(String tobeTransmitted)
    {
      this.TransmitEventLogMessageEvent?.Invoke(this, new EventLogMessageEventArgs(tobeTransmitted));
    }

    #endregion

    #region ISceneryReader implementation

    /// <summary>
    /// Read 3d scenary file.
    /// </summary>
    /// <param name="filename">Path of the file to be read</param>
    /// <returns>The 3d scenery file that was read.</returns>
    public ASTFO3.FullForeground ReadObjectFile(String filename)
    {
      var fullForeground = new ASTFO3.FullForeground();
      
      var objectName = Path.GetFileNameWithoutExtension(filename);

      //Check existence of the file
      if (File.Exists( filename ))
      {
        string sFile = File.ReadAllText(filename);
        #region parse gltf

        dynamic modelOne = JObject.Parse(sFile);


        #region Prepare material before model creation to be processed in model creation --> Moved before objects are generated.
        Collection<ASTFO3.Material> Materials = new Collection<ASTFO3.Material>();

        foreach (var gmaterial in modelOne.asofraVas_materials)
        {
          ASTFO3.Material newMaterial = new ASTFO3.Material();


          newMaterial.MaterialBlueprint_VAS = (ASTFO3.MaterialType)System.Enum.Parse(typeof(ASTFO3.MaterialType), gmaterial.materialBlueprint.Value, true);

          Object bindings = MaterialFromByte(newMaterial.MaterialBlueprint_VAS);
          var binding = bindings as ASTFO3.Material;
          if (binding != null)
          {
            newMaterial.colMaterial = binding.colMaterial;
            newMaterial.MaterialUserLabel = gmaterial.name;
            newMaterial.MaterialID = $"{gmaterial.name}-{fullForeground.NumberOfMaterials}";

          }
          newMaterial.MaterialBlobIndex = fullForeground.NumberOfMaterials;
          fullForeground.NumberOfMaterials++;

          //No gmaterial objects with the name at all, paint default
          foreach (var bindingit in gmaterial)
          {
            switch ((string)bindingit.Name)
            {
              case "colMAteriallight_r":
                newMaterial.colMaterial.r = (float)bindingit.Value;
                break;

              case "colMAteriallight_g":
                newMaterial.colMaterial.g = (float)bindingit.Value;

                break;

              case "colMAteriallight_b":
                newMaterial.colMaterial.b = (float)bindingit.Value;

                break;

              case "colMAteriallight_a":
                newMaterial.colMaterial.a = (float)bindingit.Value;

                break;

              case "materialBlueprint":
              default:
            SaveRGB( newMaterial );
                    break;
            }


        }
        Materials.Add( newMaterial );
        fullForeground.Colors.Add(newMaterial.MaterialBlueprint_VAS, newMaterial.colMaterial);
      }

        #endregion




        #region Create Grains
        //Grain 1:  LOWPOLY Creation.
        ASTFO3.Model model = new ASTFO3.Model();

        foreach (dynamic nodeIterator in modelOne.scenes[0].nodes)
        {
          if (false == Model_Node_SubmodelCreation(fullForeground, nodeIterator, fullForeground, model, modelOne))
          {
            return null;
          }
        }
        model.SetModelID( $"OAT:AutoGRAIN", 1 );
        FlattenVertices(fullForeground, model);

        model.LOD_level = 0;

        fullForeground.Grains.Add(model);
        #endregion

        TransmitProgress("Adding bounding box for grains", 10);

        TransmitProgress("Creating grains.", 20);

        fullForeground.NumberOfGrains = 1;
        fullForeground.NumberOfTriangles = (UInt32)fullForeground.TriangleVertexMap.Count();
        fullForeground.NumberOfQuadliterals = (UInt32)fullForeground.Quadliterals.Count();
        fullForeground.NumberOfVertices = (UInt32)fullForeground.ModelVertexMap.Count();

        TransmitProgress("Creating grains.", 50);
        fullForeground.ReadSuccessful = true;
        fullForeground.FileName = objectName;
        fullForeground.Dirname = Path.GetDirectoryName(filename);


        File.WriteAllText(Path.Combine(fullForeground.Dirname, $@"{objectName}.json"), ASTFO3.FullForeground.ToJsonString(fullForeground));

        #endregion

        return fullForeground;


      }
      return null;
    }



    #region Helpers

    static void FlattenVertices(ASTFO3.FullForeground ifull, ASTFO3.Model model)
    {
#if DEBUG
      int ImportVertexIndex = 0;
#endif
      ifull.ModelVertexMap.Clear();

      foreach (CVector3D cv in model.permutableVertices)
      {
        model.IVertexList.Add((uint)ifull.ModelVertexMap.Count);
        ifull.ModelVertexMap.Add(cv);
#if DEBUG
        ifull.ModelVertexNameMap.Add( ImportVertexIndex++.ToString() );
#endif
   }
    }


    #endregion

    #region UPF-Spec Grain Info adds to unwired json objects.
         /*
          Tag   TYPE    COUNT   GRAIN [MODEL1]  GRAIN [MODEL2]  GRAIN [BBOX]  GENERAL
          EOH   A1      0/1     1               -               -             -         E
          NAM   A       0-1     1               -               -             -         E  #NAME%.*V %4S %|ALLOC(I1)  #ID%.*V %4S %|ALLOC(I1)  #NAME(MODEL:Vehicle_Filter_L)%.*V %4S %|ALLOC(I17) #ID(MODEL:Vehicle[1])%.*V %4S %|ALLOC(I12) #NAME(BBOX:Vehicle_Filter_L)%.*V %4S %|ALLOC(I25) #ID(BBOX:Vehicle[1])%.*V %4S %|ALLOC(I20)
          IVT   I       0-1     1               0-1             0-1           0+
          IMT   I       0-1     1               0-1             0-1           0+
          IST   I       0-1     1               -               0-1           0+
          IND   I       0-1     1               -               0-1           0+
          IFH   I       0       -               -               0-1           0+
          IFT   I       0-1     1               0-1             0-1           0+
          TMT   A       0-1     1               0-1             0-1           0+
          TMC   A       0-1     1               0-1             0-1           0+
          VMT   A       0-1     1               0-1             0-1           0+
          VMC   A       0-1     1               0-1             0-1           0+
          VST   A       0-1     1               -               0-1           0+
          VSC   A       0-1     1               -               0-1           0+
          CAT   I2      0-1     -               -               -             1+
          OFF   A1      0-1     -               -               -             1
          PRE   A       0-1     -               -               -             0-1    #VERSION%4s %|I2I2
          SUF   A       0-1     -               -               -             0-1
          VSR   A       0-1     -               -               -             0-1
         */
         #endregion

    #region Model Creation
    // Both should be separate because, there is no garant that subsequently childs belong to their parent.
    private bool Model_Node_SubmodelCreation(ASTFO3.FullForeground ifull, dynamic nodeIterator, ASTFO3.FullForeground fullForeground, ASTFO3.Model model, dynamic modelOne)
    {
      /*
          nodeIterator name valid for
          "5c753c01-9066-416b-8193-e7begcc90308":{"attributes":{"POSITION":2,"NORMAL":3,"COLOR_0":4,"TEXCOORD_0":5},"indices":0,"mode":4,"material":0}
      */

      if (modelOne.scenes[0].nodes is null)
        return false;

      foreach (dynamic mesh in modelOne.meshes as Newtonsoft.Json.Linq.JContainer)
      {
        if (mesh.First.name != nodeIterator.Value)
          continue;

        if (modelOne.meshes[(nodeIterator.Value)].primitives is null)
          return false;

        foreach (var primitive in modelOne.meshes[(nodeIterator.Value)].primitives.Children())
        {

          ASTFO3.Primitive newPrimitive = new ASTFO3.Primitive();

          Object binarycontent = GetGlBufferViewData(modelOne, primitive.attributes.POSITION);

          foreach (var v in (binarycontent as float[]))
          {
            newPrimitive.Vertices.Add(v);
          }

          binarycontent = GetGlBufferViewData(modelOne, primitive.attributes.NORMAL);

          foreach (var v in (binarycontent as float[]))
          {
            newPrimitive.IVertices.Add((uint)newPrimitive.IVertices.Count);

            ifull.ModelVertexMap.Add(v);
          }

          binarycontent = GetGlBufferViewData(modelOne, primitive.indices);

          var shortIndices = binarycontent as ushort[];
          foreach (var v in (shortIndices != null ? shortIndices.Select(i => (int)i) : (binarycontent as uint[]).Select(i => (int)i)))
          {
            ifull.TriangleVertexMap.Add(ifull.ModelVertexMap[v]);
          }

          model.Primitives.Add(newPrimitive);

          #region Add data given in node file
          if (ifull.Colors.ContainsKey(modelOne.materials[primitive.material.Value].name))
            ifull.ColorOfTriangle.Add(ifull.Colors[modelOne.materials[primitive.material.Value].name]);
          #endregion
        }
      }



      return true;
    }


    #endregion
    static Object MaterialFromByte(ASTFO3.MaterialType glMaterial)
    {
      switch (glMaterial)
      {
        case ASTFO3.MaterialType.ZenveraInterior:
        case ASTFO3.MaterialType.ZenveraBoiler:
          var selRes = new ASTFO3.Material
          {
            colMaterial = new ASTFO3.Color(1.0, 1.0, 1.0, 0.0)
          };
          return selRes;
      }
      return new ASTFO3.Material();
    }

    private Object GetGlBufferViewData(dynamic gltf, dynamic node)
    {
      dynamic accessor = gltf.accessors[(node.Value)];
      dynamic bufferView = gltf.bufferViews[(accessor.bufferView.Value)];

         byte[] gltfBuffer = File.ReadAllBytes(this.FileName);


      int byteOffset = (int)(bufferView.byteOffset.Value);
      int byteLength = (int)bufferView.byteLength.Value;
      if (byteOffset < 0 || byteLength < 0 || byteOffset > gltfBuffer.Length - byteLength)
      {
        throw new InvalidDataException("Buffer view lies outside the buffer data.");
      }

      switch ((int)accessor.componentType.Value)
      {
        case 5123:
        var words = new ushort[byteLength / 2];

        System.Buffer.BlockCopy(gltfBuffer, byteOffset, words, 0, byteLength);

        return words;
        case 5125:
        var dwords = new uint[byteLength / 4];

        System.Buffer.BlockCopy(gltfBuffer, byteOffset, dwords, 0, byteLength);

        return dwords;
        case 5126:
        default:
        var floats = new float[byteLength / 4];

        System.Buffer.BlockCopy(gltfBuffer, byteOffset, floats, 0, byteLength);

        return floats;
      }
    }

    private static void SaveRGB(ASTFO3.Material newMaterial)
    {
      switch (newMaterial.MaterialBlueprint_VAS)
      {
        case ASTFO3.MaterialType.ZenveraInterior:
          newMaterial.colMaterial.r = 194/(float)255;
          newMaterial.colMaterial.g = 181 / (float)255;
          newMaterial.colMaterial.b = 176 / (float)255;
          newMaterial.colMaterial.a = 0;
          break;

        case ASTFO3.MaterialType.ZenveraBoiler:
          newMaterial.colMaterial.r = 75 / (float)255;
          newMaterial.colMaterial.g = 75 / (float)255;
          newMaterial.colMaterial.b = 75 / (float)255;
          newMaterial.colMaterial.a = 0;
          break;
      }
    }


  }
    #endregion



}
