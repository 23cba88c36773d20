/*
 * Writes an ObjectModel as one or more X-Plane OBJ text files, one for each material, because each
 * output file carries a single material. PrepareObject first builds the per-material copies in
 * splitObjs, and WriteFormat then writes each copy to its own file, sharing the current copy and
 * writer through the obj and outFile fields. For each file the order is fixed: header, material,
 * vertices and indices, then model parts and lights. WriteVerticesAndIndices must run before
 * WriteModelParts, because it fills the dictionaries that ProcessModelPart reads to find each
 * part's start in the shared index list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;

namespace EvviRex.Object.Writer
{
    public class XObjWriter : ObjectWriter
    {
        /// <summary>
        /// Writer and model for the split currently being written; both are replaced on every pass
        /// of the loop in WriteFormat.
        /// </summary>
        private StreamWriter outFile;
        List<ObjectModel> splitObjs;
        private ObjectModel obj;

        //we need these dicts to convert the meshpart indices back to absolute indices
        private Dictionary<ModelPart, int> lodStartIndexDict;
        /// <summary>
        /// Maps each part to the position of its first VT line; it is only used to offset that
        /// part's local indices.
        /// </summary>
        private Dictionary<ModelPart, int> lodstartVertexDict;

        /// <summary>
        /// Registers the "obj" extension under the X-Plane OBJ name and ShortFormat.XOBJ, with a
        /// one-element representation-support array left at default values.
        /// </summary>
        public XObjWriter() : base(["obj"], ["X-Plane OBJ"], [ShortFormat.XOBJ], new MultipleRepresentationSupport[1])
        {
        }

        protected override void WriteFormat(String fileName, ObjectModel objectModel, ShortFormat format)
        {
            //setup
            if (objectModel.MaterialList.Count > 1)
                RaiseLogEvent("This file uses more than 1 material, it will be split in multiple X-Plane OBJ files", EventLogLevel.Warning);
            // Fills splitObjs with one model per material; if MaterialList is empty the loop below
            // writes no file.
            PrepareObject(objectModel);
            foreach (ObjectModel objectModel1 in splitObjs)
            {
                obj = objectModel1;
                // Passing false overwrites any existing file of that name instead of appending to
                // it.
                outFile = new StreamWriter(GetFileName(fileName, objectModel1), false);
                WriteHeader();
                WriteMaterial();
                WriteVerticesAndIndices(obj.MaterialList[0].AssumeVerticalNormal);
                WriteModelParts();
                WriteLights();
                // Each file is closed before the next split reuses outFile.
                outFile.Close();
            }
        }

        private string GetFileName(string fileName, ObjectModel objectModel)
        {
            //if there are no split files, return the normal filename
            if (splitObjs.Count == 1)
            {
                // A single material keeps the caller's name unchanged, so only models with several
                // materials get numbered files.
                return fileName;
            }
            //change the filename
            string path = Path.GetDirectoryName(fileName);
            string nwFileName = Path.GetFileNameWithoutExtension(fileName);
            // Example: "C:\a\house.obj" with the second split becomes "C:\a\house_001.obj" (the
            // name DsfWriter lists). The index comes from the position in splitObjs.
            return string.Format("{0}_{1}.obj", Path.Combine(path, nwFileName), splitObjs.IndexOf(objectModel).ToString("000"));
        }

        private void PrepareObject(ObjectModel objectModel)
        {
            //xplane objects only accept 1 material in an object, 
            //so we need to split it up
            splitObjs = new List<ObjectModel>();
            foreach (Material material in objectModel.MaterialList)
            {
                // Each split starts from a full clone, so all geometry is present until the other
                // materials are removed below.
                var nwObjectModel = objectModel.Clone();
                //calculate the animated (uv) coordinates and ignore all animations
                AnimationFixer fixer = new AnimationFixer(null);
                fixer.AnimationFrame = 0;
                // Evaluating animations at frame 0 bakes the animated texture coordinates into the
                // clone, because animations are not written.
                fixer.Perform(nwObjectModel, null);

                //xplane uses a different axix orientation
                SceneGraphNode root = new SceneGraphNode();
                Transformation transformation = new Transformation();
                transformation.SetRotation(1, 0, 0, 0, 0, 1, 0, -1, 0);
                root.TransformItems.Add(transformation);
                root.AddChild(nwObjectModel.RootNode);
                // The rotated clone becomes a child of the new root, so its geometry passes
                // through the rotation when the scene graph is optimized.
                var nwObj1 = new ObjectModel(UpAxis.RightHandedZUp, -999);
                nwObj1.RootNode = root;

                //delete all materials except the one we need from the new model class
                foreach (var currentMat in objectModel.MaterialList)
                {
                    if (currentMat != material)
                    {
                        // Materials are compared by reference against the source model's list,
                        // leaving exactly the one material of this pass.
                        nwObj1.RemoveMaterial(currentMat);
                    }
                }

                //and optimize it
                nwObj1.OptimizeSceneGraph();
                //add the new object to the list
                splitObjs.Add(nwObj1);
            }
        }

        private void WriteLights()
        {
            foreach (AttachedObject attachedObject in obj.AttachedObjectList)
            {

                if (attachedObject is AttachedLight)
                {
                    AttachedLight light = attachedObject as AttachedLight;
                    // Only spot lights are written; every other light type is skipped.
                    if (light.Type != LightType.Spot)
                        continue;
                    Transformation trans = light.GetTransformation();
                    // The direction is read from the second column of the light's transformation
                    // matrix.
                    var dir = new Vector3D(trans.Matrix.Data[0, 1], trans.Matrix.Data[1, 1], trans.Matrix.Data[2, 1]);
                    // The halo name is argument {12} so it comes first on the line. The outer cone
                    // angle is in degrees and is written as its cosine: 60 degrees gives 0.5.
                    outFile.WriteLine("LIGHT_PARAM {12} {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11}", light.Position.X, light.Position.Y, light.Position.Z,
                                    light.Color.r, light.Color.g, light.Color.b, light.Color.a,
                                    light.Range, dir.X, dir.Y, dir.Z,
                                    Math.Cos(light.OuterConeAngle * Math.PI / 180), light.ShowDuringDay ? "full_custom_halo" : "full_custom_halo_night");
                }
            }
        }

        private void WriteModelParts()
        {
            //write the modelparts grouped by lod level
            List<ModelPart> parts = obj.ModelPartList;
            var lods = obj.GetLods(true);
            // Sorting and then reversing writes the highest lod value first; within one lod, parts
            // keep their list order.
            lods.Sort();
            lods.Reverse();
            foreach (int lod in lods)
            {
                foreach (ModelPart modelPart in parts)
                {
                    if (modelPart.Lod != lod) continue;
                    ProcessModelPart(modelPart);
                }
            }
        }

        private void ProcessModelPart(ModelPart part)
        {
            //first do attributes
            outFile.WriteLine("ATTR_shiny_rat {0}", part.Material.SpecularPower / 255.0);
            if (part.Material.NoShadow)
                outFile.WriteLine("ATTR_no_shadow");
            
            

            // The no-blend cutoff is written only for masked alpha with ZTestAlpha set, and its
            // threshold is scaled by 255 in the same way.
            if (part.Material.ZTestAlpha && part.Material.AlphaMode == Material.EAlphaMode.Mask)
                outFile.WriteLine("ATTR_no_blend {0}", part.Material.AlphaTestThreshold / 255.0);
            if (part.Material.Draped)
            {
                outFile.WriteLine("ATTR_draped");
                // Draped parts use ZBias as their layer-group offset. Other parts use it as a
                // polygon offset, but only when it is nonzero.
                outFile.WriteLine("ATTR_layer_group_draped objects {0}", part.Material.ZBias);
            }
            else
            {
                if (part.Material.ZBias != 0)
                    outFile.WriteLine("ATTR_poly_os {0}", part.Material.ZBias);
            }
            if (part.Material.DoubleSided)
            {
                outFile.WriteLine("ATTR_no_cull");
            }
            
            // The check counts entries in lodStartIndexDict, which holds one entry per model part.
            if (lodStartIndexDict.Count > 1)
            {
                //xplane can handle a single lod, so only add these attributes if needed,
                //so the object will still be valid in xplane 9
                LodCalculator lodCalc = new LodCalculator(obj);
                outFile.WriteLine("ATTR_LOD {0} {1}", lodCalc.GetSwitchOutDistance(part.Lod), lodCalc.GetSwitchInDistance(part.Lod));
            }
            int start = lodStartIndexDict[part];
            int numIndices = part.NumberOfTriangles * 3;
            // The start and count refer to positions in the IDX list written by
            // WriteVerticesAndIndices, not to vertex numbers.
            outFile.WriteLine("TRIS {0} {1}", start, numIndices);
        }

        private void WriteVerticesAndIndices(bool verticalNormal)
        {
            //first count the total number of vertices and indicis
            int totalVerticis = 0;
            int totalIndicis = 0;
            foreach (ModelPart modelPart in obj.ModelPartList)
            {
                totalVerticis += modelPart.NumberOfVertices;
                totalIndicis += modelPart.NumberOfTriangles * 3;
            }
            // In OBJ8 the two zeros are the line-vertex and light-vertex counts; only triangle
            // vertices and indices are written here.
            outFile.WriteLine("POINT_COUNTS {0} 0 0 {1}", totalVerticis, totalIndicis);
            outFile.WriteLine("");
            //then write all the verticies
            //we also need to keep track of the indicis needed
            //make a dictionary like lodStartIndexDict
            lodstartVertexDict = new Dictionary<ModelPart, int>();
            int currentStartVertex = 0;
            foreach (ModelPart modelPart in obj.ModelPartList)
            {
                lodstartVertexDict.Add(modelPart, currentStartVertex);
                currentStartVertex += modelPart.NumberOfVertices;
                float[] positions = modelPart.PositionArray;
                float[] normals = modelPart.NormalArray;
                float[] texCoords = modelPart.TextureCoordinateArray;
                // Each VT line holds position, normal and texture coordinate. For example, vertex
                // i reads positions 3i to 3i+2 and texCoords 2i and 2i+1.
                for (int i = 0; i < positions.Length / 3; i++)
                {
                    // With verticalNormal every normal is replaced by (0, 1, 0), and the part's
                    // own normals are ignored.
                    if (verticalNormal)
                    {
                        outFile.WriteLine("VT {0} {1} {2} {3} {4} {5} {6} {7}", Converter.ToString(positions[3 * i], false),
                        Converter.ToString(positions[3 * i + 1], false),
                        Converter.ToString(positions[3 * i + 2], false),
                        Converter.ToString(0.0, false),
                        Converter.ToString(1.0, false),
                        Converter.ToString(0.0, false),
                        Converter.ToString(texCoords[2 * i], false),
                        Converter.ToString(texCoords[2 * i + 1], false));
                    }
                    else
                    {
                        outFile.WriteLine("VT {0} {1} {2} {3} {4} {5} {6} {7}", Converter.ToString(positions[3 * i], false),
                            Converter.ToString(positions[3 * i + 1], false),
                            Converter.ToString(positions[3 * i + 2], false),
                            Converter.ToString(normals[3 * i], false),
                            Converter.ToString(normals[3 * i + 1], false),
                            Converter.ToString(normals[3 * i + 2], false),
                            Converter.ToString(texCoords[2 * i], false),
                            Converter.ToString(texCoords[2 * i + 1], false));
                    }                    
                }
            }
            outFile.WriteLine("");

            //now fill the indicis list
            List<int> indices = new List<int>();
            lodStartIndexDict = new Dictionary<ModelPart, int>();
            int totalIndicisPart =0;
            foreach (ModelPart modelPart in obj.ModelPartList)
            {
                lodStartIndexDict.Add(modelPart, totalIndicisPart);
                // Parts share one vertex list, so local indices are shifted by the part's first
                // vertex. With parts of 4 and 6 vertices, local index 2 in the second part becomes
                // 6.
                int vertexStart = lodstartVertexDict[modelPart];
                uint[] parti = modelPart.IndexArray;
                for (int j = 0; j < parti.Length / 3; j++)
                {
                    //reverse the winding order & add to indicis list
                    indices.Add(Convert.ToInt32(vertexStart + parti[3 * j + 2]));
                    indices.Add(Convert.ToInt32(vertexStart + parti[3 * j + 1]));
                    indices.Add(Convert.ToInt32(vertexStart + parti[3 * j]));
                }
                // This advances by the part's full index count, so each start stored in
                // lodStartIndexDict matches that part's first position in indices.
                totalIndicisPart += parti.Length;
            }

            //write the indicis
            int count = indices.Count;
            for (int i = 0; i < count; i += 10)
            {
                int numberwritten = count - i;
                // IDX10 lines are used only while more than ten indices remain, and the last one
                // to ten are written one by one. For example, 23 indices give two IDX10 lines and
                // then three IDX lines.
                if (indices.Count - i > 10)
                {
                    outFile.WriteLine("IDX10 {0} {1} {2} {3} {4} {5} {6} {7} {8} {9}", indices[i], indices[i + 1], indices[i + 2], indices[i + 3], indices[i + 4],
                        indices[i + 5], indices[i + 6], indices[i + 7], indices[i + 8], indices[i + 9]);
                }
                else
                {
                    //write the remaining indices one by one
                    for (int j = 0; j < numberwritten; j++)
                    {
                        outFile.WriteLine("IDX {0}", indices[i + j]);
                    }
                }
            }
            outFile.WriteLine("");
        }

        private void WriteMaterial()
        {
            // After splitting, each model has one material, so the first entry is the only one.
            Material material = obj.MaterialList[0];
            // Empty texture names write no texture line, so a material without a diffuse texture
            // gets no TEXTURE entry.
            if (material.DiffuseTexture.Length > 0)
                outFile.WriteLine("TEXTURE {0}", material.DiffuseTexture);
            if (material.EmissiveTexture.Length > 0)
                outFile.WriteLine("TEXTURE_LIT {0}", material.EmissiveTexture);
            if (material.BumpTexture.Length > 0)
                outFile.WriteLine("TEXTURE_NORMAL {0}", material.BumpTexture);
            if (material.IsPbrMaterial)
                outFile.WriteLine("NORMAL_METALNESS");
            outFile.WriteLine("");
        }

        private void WriteHeader()
        {
            // These three lines are the OBJ8 file header, and 800 is the format version.
            outFile.WriteLine("I");
            outFile.WriteLine("800");
            outFile.WriteLine("OBJ");
            outFile.WriteLine("");
        }
    }


}
