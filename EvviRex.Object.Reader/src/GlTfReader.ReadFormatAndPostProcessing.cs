/*
 * Reads a glTF model (text .gltf, binary .glb, or a .bin buffer whose sibling .gltf exists) into a
 * fresh object model and returns it as the only item of a new Scenery. After parsing, buffers are
 * closed, lights get an extra rotation, and then the whole model may be turned 180 degrees.
 * Extension checking records whether the asset carries the optimized-asset marker and which
 * simulator version its extensions point to. The skin step reads that optimized flag, so extension
 * checking must run before it. Further steps turn fake-terrain parts flagged for collision, road
 * or ground collision into collision parts or attached platforms.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.Reader.Mdl_Bgl;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.Utils.glTf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        /// <summary>
        /// glTF files from MSFS2020 and MSFS2024 contain many optimization
        /// extensions
        /// This checks these
        /// </summary>
        private void CheckExtensions()
        {
            // Both values are reset on each call, so a reader reused for several files keeps
            // nothing from an earlier file.
            _msfsVersion = FsVersion.Unknown;
            _isAsoboOptimized = false;
            // The optimized-asset marker also switches the texture layout style and turns on a
            // vertical flip for DDS images.
            if (_glTf.asset.extensions?.ASOBO_asset_optimized != null)
            {
                _isAsoboOptimized = true;
                _obj.TextureLayoutStyle = TextureLayoutStyle.MSFS;
                _obj.PerformDdsVerticalFlip = true;
            }

            if (_glTf.extensionsUsed != null)
            {
                foreach (var extensionUsed in _glTf.extensionsUsed)
                {
                    string extensionName = extensionUsed.ToString();
                    //check if this is an ASOBO asset
                    if (extensionName == "ASOBO_unique_id" ||
                        extensionName == "ASOBO_street_light" ||
                        extensionName == "ASOBO_advanced_light")
                    {
                        // If used extensions list a prefix-matching name and then one of these
                        // three, the loop sets MSFS2020, then MSFS2024, and stops. In the reverse
                        // order it stops at MSFS2024 at once, so these three names win wherever
                        // they appear.
                        _msfsVersion = FsVersion.MSFS2024;
                        break;
                    }

                    // Any other name with this prefix only sets MSFS2020. Once MSFS2024 is set the
                    // loop has already exited, so it is never lowered again.
                    if (extensionName.StartsWith("ASOBO_"))
                    {
                        _msfsVersion = FsVersion.MSFS2020;
                    }
                }
            }

            // Required extensions in this list produce no warning. Every other required extension
            // logs one warning each.
            List<string> ignore = new List<string>
            {
                "MSFT_texture_dds",
                "EXT_meshopt_compression",
                "KHR_draco_mesh_compression"
            };
            // Without a required list the method ends here, after the version and optimized flags
            // are already set.
            if (_glTf.extensionsRequired == null)
            {
                return;
            }

            foreach (var required in _glTf.extensionsRequired)
            {
                if (!ignore.Contains(required.ToString()))
                {
                    RaiseLogEvent(
                        $"Extension {required.ToString()} is required by this object but not supported by MCX. This could result in issues.",
                        EventLogLevel.Warning);
                }
            }
        }
        
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            // Each read starts from a new model, embedded image counter and buffer list.
            _obj = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultY);
            _embeddedImageCount = 0;
            _buffers = new List<BinaryReader>();
            if (string.Equals(Path.GetExtension(filename), ".glb", StringComparison.OrdinalIgnoreCase))
            {
                ReadGlTfBinary(filename);
            }
            else if(string.Equals(Path.GetExtension(filename), ".bin", StringComparison.OrdinalIgnoreCase))
            {
                // For example data.bin maps to data.gltf. If that file is absent, only a warning
                // is logged and the returned scenery holds the new model with nothing read into
                // it.
                var gltfTest = Path.ChangeExtension(filename, "gltf");
                if (File.Exists(gltfTest))
                {
                    ReadGlTf(gltfTest);
                }
                else
                {
                    RaiseLogEvent("No matching glTF file found for " + filename, EventLogLevel.Warning);
                }
            }
            else
            {
                // Any other extension, including .gltf, is parsed as text glTF.
                ReadGlTf(filename);
            }

            // Buffers are closed before post-processing, which works only on the built model.
            CloseBuffers();
            PostProcessTransformations();
            var scenery = new Scenery();
            scenery.AddItem(_obj);
            return scenery;
        }

        private void PostProcessTransformations()
        {
            // Lights receive their correction before the optional whole-model rotation, so that
            // rotation applies on top of it.
            AdjustLightDirection();
            if (ObjectReaderSettings.Default.Rotate180Degrees)
            {
                _obj.Rotate(0, 0, 180, AxisRotationOrder.XYZ_Intrinsic);
            }
        }

        /// <summary>
        /// When turning an object 180 degrees the lights are incorrectly rotated as well.
        /// This basically undoes the Z 180 degree.
        /// </summary>
        private void AdjustLightDirection()
        {
            // Each light gets its own clone of a -90 degree rotation about X, appended to its
            // transform list, so no two lights share one instance.
            var transform = new Transformation();
            transform.SetRotation(-90, 0, 0, AxisRotationOrder.XYZ_Intrinsic);
            foreach (var attachedObject in _obj.AttachedObjectList.OfType<AttachedLight>())
            {
                attachedObject.TransformItems.Add(transform.Clone());
            }
        }

        private void PostProcessCollisionParts()
        {
            foreach (var part in _obj.ModelPartList)
            {
                // Only parts whose material is both fake terrain and marked for collision are
                // replaced. The new collision part is added under the same parent and the original
                // is removed.
                if (part.Material.MaterialType == MaterialType.FakeTerrain
                    && part.Material.CollisionMaterial)
                {
                    var collisionPart = new CollisionPart(part);
                    part.Parent.AddChild(collisionPart);
                    part.Parent.RemoveChild(part);
                }
            }
        }

        private void PostProcessSkins()
        {
            // Bone poses are changed only for assets with the optimized marker.
            if (!_isAsoboOptimized)
            {
                return;
            }

            foreach (var meshPart in _obj.ModelPartList.Where(p => p.HasBoneWeight))
            {
                //Handling optimized animations requires using the d3dXmath function
                //D3DXMatrixExtractTranslation to work around a known bug where a bone is not
                //transformed with any other bone. These extracted translation values need to be
                //post-multiplied with any other parent transformations.
                //We basically need to store the inverse of the parent transformation
                //with every bone pose. That basically puts the mesh back to Matrix.Identity
                var inverseParent = meshPart.Parent.GetTransformation().Inverse();
                // Each bone pose of a weighted mesh is multiplied by the inverse of that mesh's
                // parent transformation and stored back under the same index.
                foreach (var index in meshPart.GetBonePoseIndices())
                {
                    var currentPose = meshPart.GetBonePoseTransformation(index);
                    meshPart.SetBonePoseTransformation(index, currentPose.Multiply(inverseParent));
                }
            }
        }

        
        private void PostProcessAttachedPlatforms()
        {
            foreach (var part in _obj.ModelPartList)
            {
                // A part qualifies when it is road or ground collision material and also fake
                // terrain. Its triangles are copied into a new platform built with true, which
                // replaces the part under its parent.
                if(part.Material.RoadMaterial ||
                   part.Material.GroundCollisionMaterial)
                {
                    if (part.Material.MaterialType == MaterialType.FakeTerrain)
                    {
                        var platform = new AttachedPlatform(true);
                        platform.TriangleList.AddRange(part.GetTriangles());
                        part.Parent.AddChild(platform);
                        part.Parent.RemoveChild(part);
                    }
                }              
            }
        }
        
        public override bool CanRead(string filename)
        {
            string unused;
            // Extensions are compared case-insensitively. A file is declined when the model XML
            // check reports a companion file, and only that boolean is used.
            return (string.Equals(Path.GetExtension(filename), ".gltf", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetExtension(filename), ".bin", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetExtension(filename), ".glb", StringComparison.OrdinalIgnoreCase)) 
                   && !ModelXmlReader.HasModelXml(filename, out unused);
        }
    }
}
