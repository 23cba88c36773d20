/*
 * Turns a .gltf, .glb or companion .bin file into a Scenery holding one object model, using a
 * matching model XML file instead when one exists and reads successfully. Read resets the per-read
 * fields (obj, embeddedImageCount, buffers) shared with the parsing methods, chooses the parser by
 * extension and calls CloseBuffers. It then applies an optional 180-degree rotation, attachpoint
 * renaming and light reorientation before wrapping obj. The collision and platform helpers replace
 * flagged PBR parts in their parent with new parts.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.ObjectReader
{
  public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
  {
    private void CheckExtensions()
    {
      // Cleared first so a value from an earlier read does not carry over; it becomes true only
      // when the asset extensions contain ASOBO_asset_optimized.
      isAsoboOptimized = false;
      if (glTF.asset.extensions != null)
      {
        if (glTF.asset.extensions.ASOBO_asset_optimized != null)
        {
          isAsoboOptimized = true;
        }
      }

      // Required extensions in this list pass silently; every other one logs one warning, and
      // reading still continues.
      List<string> supportedExtensions = new List<string>() {
                "MSFT_texture_dds"
            };

      if (glTF.extensionsRequired != null)
      {
        foreach (var extension in glTF.extensionsRequired)
        {
          if (!supportedExtensions.Contains(extension.ToString()))
          {
            RaiseLogEvent(string.Format("Extenion {0} is required by this object but not supported by MCX. This could result in issues.", extension.ToString()), EventLogLevel.Warning);
          }
        }
      }
    }

    public Scenery Read(string filename)
    {
      // CleanUp runs on whatever Scenery comes back, including one built from the model XML file.
      Scenery sc = Read(filename, true);
      sc.ActiveObjectModel.CleanUp();
      return sc;
    }

    public Scenery Read(string filename, bool checkXml)
    {
      RaiseLogEvent($"Starting reading of file {filename}", EventLogLevel.Detail);
      RaiseProgressEvent(0.0);
      string modelXMLFile = ModelXmlReader.GetModelXml(filename);
      // With checkXml false a found model XML is ignored; if its reader returns null, reading
      // falls through to the plain glTF path.
      if (checkXml && modelXMLFile != null)
      {
        RaiseLogEvent($"Found matching model XML, reading object using information from model XML file", EventLogLevel.Detail);
        ModelXmlReader modelReader = new ModelXmlReader();
        Scenery sc = modelReader.Read(modelXMLFile, filename, false);
        if (sc != null)
        {
          return sc;
        }
        else
        {
          RaiseLogEvent($"Model XML file is not valid, only reading glTF file", EventLogLevel.Warning);
        }
      }

      // A fresh model and buffer list are made before parsing because the parse methods fill these
      // shared fields.
      obj = new ObjectModel3D.ObjectModel(UpAxis.Y, -999);
      obj.PBRLayoutStyle = PBRLayoutStyle.Microsoft_Flight_Simulator;
      obj.Name = Path.GetFileNameWithoutExtension(filename);
      obj.Name = Path.GetFileNameWithoutExtension(filename);
      obj.FilePath = filename;
      embeddedImageCount = 0;
      buffers = new List<BinaryReader>();

      if (Path.GetExtension(filename).ToLower() == ".glb")
      {
        ReadglTFBinary(filename);
      }
      else
      {
        // A .bin path is redirected to the .gltf of the same name, e.g. scene.bin to scene.gltf;
        // without one, only a warning is logged and the model is returned with nothing read into
        // it.
        if (Path.GetExtension(filename).ToLower() == ".bin")
        {
          string gltfFilename = Path.ChangeExtension(filename, "gltf");
          if (File.Exists(gltfFilename))
          {
            ReadglTF(gltfFilename);
          }
          else
          {
            RaiseLogEvent($"No matching glTF file found for {filename}", EventLogLevel.Warning);
          }
        }
        else
        {
          ReadglTF(filename);
        }
      }
      // Reached after every branch, including the missing-.gltf case.
      CloseBuffers();
      RaiseLogEvent($"Finished reading objects", EventLogLevel.Detail);
      RaiseProgressEvent(1.0);
      Scenery sceneToReturn = new Scenery();

      if (ObjectReaderSettings.Default.Rotate180Degrees)
      {
        obj.Rotate(0, 0, 180, AxisRotationOrder.ZYX, false);
      }

      obj.MakeAttachpointNamesUnique();

      AdjustLightDirection();

      sceneToReturn.AddItem(obj);

      return sceneToReturn;
    }

    private void ProcessCollisionParts()
    {
      foreach (ModelPart p in obj.ModelPartList)
      {
        if (p.Material.MaterialType == MaterialType.PBR && p.Material.CollisionMaterial == true)
        {
          // The CollisionPart is built from the original part, then swapped in under the same
          // parent.
          CollisionPart cp = new CollisionPart(p);
          p.Parent.AddChild(cp);
          p.Parent.RemoveChild(p);
        }
      }
    }

    private void ProcessAttachedPlatforms()
    {
      foreach (ModelPart p in obj.ModelPartList)
      {
        if (p.Material.RoadMaterial && p.Material.MaterialType == MaterialType.PBR)
        {
          AttachedPlatform ap = new AttachedPlatform(true);
          // Triangles are copied into the platform before the mesh part is removed from its
          // parent.
          ap.TriangleList.AddRange(((MeshPart)p).GetTriangles());

          p.Parent.AddChild(ap);
          p.Parent.RemoveChild(p);
        }
      }
    }

    private void AdjustLightDirection()
    {
      Transformation t = new Transformation();
      // A quarter turn about the X axis; each light gets its own clone rather than one shared
      // instance.
      t.SetRotationByMatrix(1, 0, 0, 0, 0, -1, 0, 1, 0);

      foreach (AttachedObject ao in obj.AttachedObjectList)
      {
        if (ao is AttachedLight)
        {
          ao.TransformItems.Add(t.Clone());
        }
      }
    }

    public bool CanRead(string filename)
    {
      // The extension test ignores case; .bin is accepted here even though Read needs a matching
      // .gltf beside it.
      if (Path.GetExtension(filename).ToLower() == ".gltf" || Path.GetExtension(filename).ToLower() == ".bin" || Path.GetExtension(filename).ToLower() == ".glb")
      {
        return true;
      }
      else
      {
        return false;
      }
    }
  }
}
