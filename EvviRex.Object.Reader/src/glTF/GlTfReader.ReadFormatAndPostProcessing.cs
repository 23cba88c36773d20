/*
 * Reads a glTF model (text .gltf, binary .glb, or a .bin buffer with a sibling .gltf) into one
 * ObjectModel and wraps it in a Scenery. ReadFormat resets the shared per-read state (_obj, the
 * embedded image counter and the buffer list), parses, closes the opened buffers and then
 * post-processes. Post-processing adds a -90 degree X rotation to every light and can turn the
 * whole model 180 degrees about Z. Two helpers replace collision-material parts under their parent
 * with collision parts or attached platforms.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader.Mdl_Bgl;
using EvviRex.Object.Utils;
using EvviRex.Utils;
using EvviRex.Utils.Extensions;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using EvviRex.Utils.glTf.Schema;
using Matrix4x4 = System.Numerics.Matrix4x4;
using Newtonsoft.Json.Linq;
using Quaternion = System.Numerics.Quaternion;
using Vector3 = System.Numerics.Vector3;

namespace EvviRex.Object.Reader.glTF
{
    public partial class GlTfReader : ObjectReader
    {
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // Fields are reset on each call, so the model, image count and buffers from an earlier
            // read are not carried over.
            _obj = new ObjectModel(UpAxis.upZ, -999);
            _embeddedImageCount = 0;
            _buffers = new List<BinaryReader>();

            if (Path.GetExtension(filename).ToLower() == ".glb")
            {
                ReadGlTfBinary(filename);
            }
            else
            {
                // A .bin file holds only buffer data, so the .gltf with the same base name is read
                // instead (plane.bin gives plane.gltf). If that file is missing, only a warning is
                // logged and an empty model is returned.
                if (Path.GetExtension(filename).ToLower() == ".bin")
                {
                    var gltfFile = Path.ChangeExtension(filename, "gltf");
                    if (File.Exists(gltfFile))
                    {
                        ReadGlTf(gltfFile);
                    }
                    else
                    {

                        RaiseLogEvent("No matching glTF file found for " + filename, EventLogLevel.Warn);
                    }
                }
                else
                {
                    ReadGlTf(filename);
                }
            }

            // Buffers are closed before post-processing, which works only on the built model.
            CloseBuffers();
            PostProcessTransformations();

            var s = new Scenery();
            s.AddItem(_obj);
            return s;
        }

        private void PostProcessTransformations()
        {
            AdjustLightDirection();
            if (ObjectReaderSettings.Default.Rotate180Degrees)
            {
                _obj.Rotate(0, 0, 180, AxisRotationOrder.XYZ);
            }
        }

        private void ProcessCollisionParts()
        {
            var matModelParts = _obj.ModelPartList;
            foreach (var mp in matModelParts)
            {
                // Only parts whose material is of collision type and also flagged as collision
                // material are converted.
                if (mp.Material.MaterialType == MaterialType.collision && mp.Material.CollisionMaterial)
                {
                    var cp = new CollisionPart(mp);
                    mp.Parent.AddChild(cp);
                    mp.Parent.RemoveChild(mp);
                }
            }
        }

        private void ProcessAttachedPlatforms()
        {
            var matModelParts = _obj.ModelPartList;
            foreach (var mp in matModelParts)
            {
                if (mp.Material.RoadMaterial && mp.Material.MaterialType == MaterialType.collision)
                {
                    // The platform takes a copy of the part's triangles and then replaces the part
                    // under the same parent.
                    var ap = new AttachedPlatform(true);
                    ap.TriangleList.AddRange(mp.GetTriangles());
                    mp.Parent.AddChild(ap);
                    mp.Parent.RemoveChild(mp);
                }
            }
        }

        private void AdjustLightDirection()
        {
            var rot = new Transformation();
            // One rotation is built, and each light gets its own clone, so no two lights share a
            // transformation instance.
            rot.SetRotation(-90, 0, 0, AxisRotationOrder.XYZ);

            var lights = _obj.AttachedObjectList.OfType<AttachedLight>();
            foreach (var lt in lights)
            {
                lt.TransformItems.Add(rot.Clone());
            }
        }

        public override bool CanRead(string filename)
        {
            // The extension is lower-cased, so ".GLB" also matches. A file is still rejected when
            // ModelXmlReader.HasModelXml finds a model XML for it.
            return (Path.GetExtension(filename).ToLower() == ".gltf" || Path.GetExtension(filename).ToLower() == ".bin" ||
                    Path.GetExtension(filename).ToLower() == ".glb") && !ModelXmlReader.HasModelXml(filename, out _);
        }
    }
}
