/*
 * Exports an ObjectModel as an ASCII FBX text file. The sections are written in a fixed order: a
 * header with global settings, a Definitions block of per-type counts and property templates, an
 * Objects block, and a Connections block that links the objects. The Objects block holds geometry,
 * models, materials, textures and videos. Each of these objects gets an integer id from AssignUid,
 * keyed by a string built from its list position, such as "part0", "node3", "mat1", "vid2" or
 * "mat1_tex2". The ids live in a dictionary shared by the write methods, and the connections pass
 * looks the same keys up again, so objects must be written first. All output goes through one
 * StreamWriter field that WriteFormat opens and closes around the whole sequence.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// Writer for a single format, registered with the ObjectWriter base through the arrays passed
    /// in the constructor; the export itself runs through the WriteFormat override.
    /// </summary>
    public class FbxWriter : ObjectWriter
    {
        /// <summary>
        /// Output stream shared by every Write method; it is only open between its creation and the
        /// Close call inside WriteFormat, so the helpers must not be called outside that window.
        /// </summary>
        private StreamWriter _outFile;

        /// <summary>
        /// Maps an object key such as "node3" or "mat0_tex2" to the numeric id written for it, so
        /// that a later reference to the same key gets the same id.
        /// </summary>
        private Dictionary<string, int> _uidDict;

        /// <summary>
        /// Registers the "fbx" extension, its description and the FBX_ASCII short format, plus a
        /// one-element MultipleRepresentationSupport array left at its default value.
        /// </summary>
        public FbxWriter() : base(new[] { "fbx" }, new[] { "Autodesk FBX (ASCII)" }, new[] { ShortFormat.FBX_ASCII }, new MultipleRepresentationSupport[1])
        {
        }

        /// <summary>
        /// Runs the four sections in order. The header and definitions need only counts from the
        /// model, the objects pass fills _uidDict, and the connections pass reads _uidDict.
        /// Swapping the last two would make every lookup fail.
        /// </summary>
        protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
        {
            // A fresh dictionary per export, so ids and keys from an earlier file never leak into
            // this one.
            _uidDict = new Dictionary<string, int>();
            // The false argument makes the StreamWriter overwrite an existing file rather than
            // append to it.
            _outFile = new StreamWriter(filename, false);
            WriteHeader();
            WriteDefinitions(objectModel);
            WriteObject(objectModel);
            // Must follow WriteObject: it reads ids through the dictionary indexer, which throws
            // KeyNotFoundException for any key AssignUid has not yet stored.
            WriteConnections(objectModel);
            _outFile.Close();
        }

        /// <summary>
        /// Writes a comment banner, the header extension with a creation timestamp, and a
        /// GlobalSettings block whose axis, unit and time values are constants that do not depend
        /// on the model being exported.
        /// </summary>
        private void WriteHeader()
        {
            _outFile.WriteLine("; FBX 7.5.0 project file");
            _outFile.WriteLine("; Written by ModelConverterX");
            _outFile.WriteLine("; ----------------------------------------------------");
            _outFile.WriteLine("FBXHeaderExtension:  {");
            _outFile.WriteLine("      FBXHeaderVersion: 1003");
            _outFile.WriteLine("      FBXVersion: 7500");
            // Read once so that every timestamp field below comes from the same instant of the
            // local clock.
            DateTime now = DateTime.Now;
            _outFile.WriteLine("      CreationTimeStamp:  {");
            _outFile.WriteLine("         Version: 1000");
            _outFile.WriteLine("         Year: {0}", now.Year);
            _outFile.WriteLine("         Month: {0}", now.Month);
            _outFile.WriteLine("         Day: {0}", now.Day);
            _outFile.WriteLine("         Hour: {0}", now.Hour);
            _outFile.WriteLine("         Minute: {0}", now.Minute);
            _outFile.WriteLine("         Second: {0}", now.Second);
            _outFile.WriteLine("         Millisecond: {0}", now.Millisecond);
            _outFile.WriteLine("      }");
            _outFile.WriteLine("      Creator: \"ModelConverterX\"");
            _outFile.WriteLine("}");

            // All property values in this block are literal constants. Changing them changes how
            // importers orient and scale every exported file, not just one model.
            _outFile.WriteLine("GlobalSettings:  {");
            _outFile.WriteLine("    Version: 1000");
            _outFile.WriteLine("    Properties70:  {");
            _outFile.WriteLine("        P: \"UpAxis\", \"int\", \"Integer\", \"\",2");
            _outFile.WriteLine("        P: \"UpAxisSign\", \"int\", \"Integer\", \"\",1");
            _outFile.WriteLine("        P: \"FrontAxis\", \"int\", \"Integer\", \"\",1");
            _outFile.WriteLine("        P: \"FrontAxisSign\", \"int\", \"Integer\", \"\",-1");
            _outFile.WriteLine("        P: \"CoordAxis\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("        P: \"CoordAxisSign\", \"int\", \"Integer\", \"\",1");
            _outFile.WriteLine("        P: \"OriginalUpAxis\", \"int\", \"Integer\", \"\",-1");
            _outFile.WriteLine("        P: \"OriginalUpAxisSign\", \"int\", \"Integer\", \"\",1");
            _outFile.WriteLine("        P: \"UnitScaleFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("        P: \"OriginalUnitScaleFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("        P: \"AmbientColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
            _outFile.WriteLine("        P: \"DefaultCamera\", \"KString\", \"\", \"\", \"Producer Perspective\"");
            _outFile.WriteLine("        P: \"TimeMode\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("        P: \"TimeSpanStart\", \"KTime\", \"Time\", \"\",0");
            _outFile.WriteLine("        P: \"TimeSpanStop\", \"KTime\", \"Time\", \"\",46186158000");
            _outFile.WriteLine("        P: \"CustomFrameRate\", \"double\", \"Number\", \"\",-1");
            _outFile.WriteLine("    }");
            _outFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the Definitions block. It gives a total object count, then for each object type a
        /// per-type count and a property template whose values act as defaults for objects of that
        /// type.
        /// </summary>
        private void WriteDefinitions(ObjectModel obj)
        {
            _outFile.WriteLine("; Object definitions");
            _outFile.WriteLine(";------------------------------------------------------------------");
            _outFile.WriteLine("Definitions:  {");
            _outFile.WriteLine("    Version: 100");
            // The total is one GlobalSettings, plus one Model per node, one Material per material,
            // one Geometry per model part, and two per texture path (a Texture and a Video). For
            // example, 3 nodes, 2 materials, 2 parts and 1 texture give 1+3+2+2+2 = 10.
            _outFile.WriteLine("    Count: {0}", 1 + obj.NodeList.Count + obj.MaterialList.Count + obj.ModelPartList.Count + 2 * obj.TextureList.Count);

            // The per-type counts below must add up to the total written above: 1 here, plus the
            // Model, Material, Geometry, Texture and Video counts.
            _outFile.WriteLine("    ObjectType: \"GlobalSettings\" {");
            _outFile.WriteLine("        Count: 1");
            _outFile.WriteLine("    }");
            _outFile.WriteLine("    ObjectType: \"Model\" {");
            _outFile.WriteLine("        Count: {0}", obj.NodeList.Count);
            _outFile.WriteLine("        PropertyTemplate: \"FbxNode\" {");
            _outFile.WriteLine("            Properties70:  {");
            _outFile.WriteLine("                P: \"QuaternionInterpolate\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationOffset\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"RotationPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"ScalingOffset\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"ScalingPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"TranslationActive\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"TranslationMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"TranslationMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"TranslationMinX\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"TranslationMinY\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"TranslationMinZ\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"TranslationMaxX\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"TranslationMaxY\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"TranslationMaxZ\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationOrder\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationSpaceForLimitOnly\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationStiffnessX\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"RotationStiffnessY\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"RotationStiffnessZ\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"AxisLen\", \"double\", \"Number\", \"\",10");
            _outFile.WriteLine("                P: \"PreRotation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"PostRotation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"RotationActive\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"RotationMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"RotationMinX\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationMinY\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationMinZ\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationMaxX\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationMaxY\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"RotationMaxZ\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"InheritType\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingActive\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"ScalingMax\", \"Vector3D\", \"Vector\", \"\",1,1,1");
            _outFile.WriteLine("                P: \"ScalingMinX\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingMinY\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingMinZ\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingMaxX\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingMaxY\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"ScalingMaxZ\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"GeometricTranslation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"GeometricRotation\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"GeometricScaling\", \"Vector3D\", \"Vector\", \"\",1,1,1");
            _outFile.WriteLine("                P: \"MinDampRangeX\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MinDampRangeY\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MinDampRangeZ\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MaxDampRangeX\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MaxDampRangeY\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MaxDampRangeZ\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MinDampStrengthX\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MinDampStrengthY\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MinDampStrengthZ\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MaxDampStrengthX\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MaxDampStrengthY\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"MaxDampStrengthZ\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"PreferedAngleX\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"PreferedAngleY\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"PreferedAngleZ\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"LookAtProperty\", \"object\", \"\", \"\"");
            _outFile.WriteLine("                P: \"UpVectorProperty\", \"object\", \"\", \"\"");
            _outFile.WriteLine("                P: \"Show\", \"bool\", \"\", \"\",1");
            _outFile.WriteLine("                P: \"NegativePercentShapeSupport\", \"bool\", \"\", \"\",1");
            _outFile.WriteLine("                P: \"DefaultAttributeIndex\", \"int\", \"Integer\", \"\",-1");
            _outFile.WriteLine("                P: \"Freeze\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"LODBox\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"Lcl Translation\", \"Lcl Translation\", \"\", \"A\",0,0,0");
            _outFile.WriteLine("                P: \"Lcl Rotation\", \"Lcl Rotation\", \"\", \"A\",0,0,0");
            _outFile.WriteLine("                P: \"Lcl Scaling\", \"Lcl Scaling\", \"\", \"A\",1,1,1");
            _outFile.WriteLine("                P: \"Visibility\", \"Visibility\", \"\", \"A\",1");
            _outFile.WriteLine("                P: \"Visibility Inheritance\", \"Visibility Inheritance\", \"\", \"\",1");
            _outFile.WriteLine("            }");
            _outFile.WriteLine("        }");
            _outFile.WriteLine("    }");
            _outFile.WriteLine("    ObjectType: \"Material\" {");
            _outFile.WriteLine("        Count: {0}", obj.MaterialList.Count);
            _outFile.WriteLine("        PropertyTemplate: \"FbxSurfacePhong\" {");
            _outFile.WriteLine("            Properties70:  {");
            _outFile.WriteLine("                P: \"ShadingModel\", \"KString\", \"\", \"\", \"Phong\"");
            _outFile.WriteLine("                P: \"MultiLayer\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("                P: \"EmissiveColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"EmissiveFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"AmbientColor\", \"ColorRGB\", \"Color\", \"\",0.2,0.2,0.2");
            _outFile.WriteLine("                P: \"AmbientFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"DiffuseColor\", \"ColorRGB\", \"Color\", \"\",0.8,0.8,0.8");
            _outFile.WriteLine("                P: \"DiffuseFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"Bump\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"NormalMap\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"BumpFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"TransparentColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"TransparencyFactor\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("                P: \"DisplacementColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"DisplacementFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"VectorDisplacementColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"VectorDisplacementFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"SpecularColor\", \"ColorRGB\", \"Color\", \"\",0.2,0.2,0.2");
            _outFile.WriteLine("                P: \"SpecularFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("                P: \"ShininessExponent\", \"double\", \"Number\", \"\",20");
            _outFile.WriteLine("                P: \"ReflectionColor\", \"ColorRGB\", \"Color\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"ReflectionFactor\", \"double\", \"Number\", \"\",1");
            _outFile.WriteLine("            }");
            _outFile.WriteLine("        }");
            _outFile.WriteLine("    }");
            _outFile.WriteLine("    ObjectType: \"Geometry\" {");
            _outFile.WriteLine("        Count: {0}", obj.ModelPartList.Count);
            _outFile.WriteLine("        PropertyTemplate: \"FbxMesh\" {");
            _outFile.WriteLine("            Properties70:  {");
            _outFile.WriteLine("                P: \"Color\", \"ColorRGB\", \"Color\", \"\",0.8,0.8,0.8");
            _outFile.WriteLine("                P: \"BBoxMin\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"BBoxMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("                P: \"Primary Visibility\", \"bool\", \"\", \"\",1");
            _outFile.WriteLine("                P: \"Casts Shadows\", \"bool\", \"\", \"\",1");
            _outFile.WriteLine("                P: \"Receive Shadows\", \"bool\", \"\", \"\",1");
            _outFile.WriteLine("            }");
            _outFile.WriteLine("        }");
            _outFile.WriteLine("    }");
            // Texture and Video definitions both use TextureList.Count, which is why the total
            // above counts each texture path twice.
            _outFile.WriteLine("   ObjectType: \"Texture\" {");
            _outFile.WriteLine("      Count: {0}", obj.TextureList.Count);
            _outFile.WriteLine("      PropertyTemplate: \"FbxFileTexture\" {");
            _outFile.WriteLine("         Properties70:  {");
            _outFile.WriteLine("            P: \"TextureTypeUse\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"Texture alpha\", \"Number\", \"\", \"A\",1");
            _outFile.WriteLine("            P: \"CurrentMappingType\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"WrapModeU\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"WrapModeV\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"UVSwap\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"PremultiplyAlpha\", \"bool\", \"\", \"\",1");
            _outFile.WriteLine("            P: \"Translation\", \"Vector\", \"\", \"A\",0,0,0");
            _outFile.WriteLine("            P: \"Rotation\", \"Vector\", \"\", \"A\",0,0,0");
            _outFile.WriteLine("            P: \"Scaling\", \"Vector\", \"\", \"A\",1,1,1");
            _outFile.WriteLine("            P: \"TextureRotationPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("            P: \"TextureScalingPivot\", \"Vector3D\", \"Vector\", \"\",0,0,0");
            _outFile.WriteLine("            P: \"CurrentTextureBlendMode\", \"enum\", \"\", \"\",1");
            _outFile.WriteLine("            P: \"UVSet\", \"KString\", \"\", \"\", \"default\"");
            _outFile.WriteLine("            P: \"UseMaterial\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"UseMipMap\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("         }");
            _outFile.WriteLine("      }");
            _outFile.WriteLine("   }");
            // One Video per distinct entry of TextureList, matching what WriteVideos emits.
            _outFile.WriteLine("   ObjectType: \"Video\" {");
            _outFile.WriteLine("      Count: {0}", obj.TextureList.Count);
            _outFile.WriteLine("      PropertyTemplate: \"FbxVideo\" {");
            _outFile.WriteLine("         Properties70:  {");
            _outFile.WriteLine("            P: \"ImageSequence\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"ImageSequenceOffset\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("            P: \"FrameRate\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("            P: \"LastFrame\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("            P: \"Width\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("            P: \"Height\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("            P: \"Path\", \"KString\", \"XRefUrl\", \"\", \"\"");
            _outFile.WriteLine("            P: \"StartFrame\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("            P: \"StopFrame\", \"int\", \"Integer\", \"\",0");
            _outFile.WriteLine("            P: \"PlaySpeed\", \"double\", \"Number\", \"\",0");
            _outFile.WriteLine("            P: \"Offset\", \"KTime\", \"Time\", \"\",0");
            _outFile.WriteLine("            P: \"InterlaceMode\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"FreeRunning\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"Loop\", \"bool\", \"\", \"\",0");
            _outFile.WriteLine("            P: \"AccessMode\", \"enum\", \"\", \"\",0");
            _outFile.WriteLine("         }");
            _outFile.WriteLine("      }");
            _outFile.WriteLine("   }");
            _outFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the Objects block in the following order: one Geometry per model part, then every
        /// model node, then materials with their textures, and finally videos. Each object's id is
        /// created here through AssignUid.
        /// </summary>
        private void WriteObject(ObjectModel obj)
        {
            _outFile.WriteLine("; Object properties");
            _outFile.WriteLine(";------------------------------------------------------------------");
            _outFile.WriteLine("");
            _outFile.WriteLine("Objects:  {");
            // Geometry is emitted for every part in ModelPartList; NeedToExport is only consulted
            // later, when connections are written.
            foreach (ModelPart part in obj.ModelPartList)
            {
                // The key comes from the part's list position, so part 0 becomes "part0". IndexOf
                // returns the first match, so a part listed twice would reuse the first key and
                // id.
                string key = $"part{obj.ModelPartList.IndexOf(part)}";
                // The display name joins the model name and key, e.g. model "plane" and key
                // "part0" give "Geometry::plane_part0".
                _outFile.WriteLine("   Geometry: {0}, \"Geometry::{1}_{2}\", \"Mesh\" {{", AssignUid(key), obj.Name, key);
                _outFile.WriteLine("      GeometryVersion: 124");
                // The order of these calls matters: the layer elements must exist before
                // WriteLayers references them, and WriteLayers also writes the closing brace of
                // the Geometry block opened above.
                WriteVertices(part);
                WriteNormals(part);
                WriteTextureCoordinates(part);
                // Writes the same fixed material layer for every part; which material a part
                // actually uses is expressed by the connection to its model node in
                // WriteConnections.
                WriteMaterialAssignment();
                // Ends the Geometry block as well, so nothing for this part may be written after
                // this call.
                WriteLayers();
            }
            // Models, materials and videos come after all geometry, inside the same Objects block
            // closed below.
            WriteModels(obj);
            WriteMaterials(obj);
            WriteVideos(obj);
            _outFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the Vertices array and the PolygonVertexIndex array for a part. It treats the
        /// part as a MeshPart and reads its flat position and index arrays as triangles.
        /// </summary>
        private void WriteVertices(ModelPart part)
        {
            // The cast throws InvalidCastException if a ModelPart in the list is not a MeshPart.
            var positions = ((MeshPart)part).PositionArray;
            var indices = ((MeshPart)part).IndexArray;
            // The count after the asterisk is the number of scalars, not points, e.g. 4 points
            // give 12.
            _outFile.WriteLine("      Vertices: *{0} {{", positions.Length);
            _outFile.Write("         a: ");
            // Steps three values at a time as x,y,z. A length that is not a multiple of three
            // would read past the end and throw IndexOutOfRangeException.
            for (int i = 0; i < positions.Length; i += 3)
            {
                if (i != 0)
                {
                    _outFile.Write(",");
                }
                _outFile.Write("{0},{1},{2}", Converter.ToString(positions[i], false), Converter.ToString(positions[i + 1], false), Converter.ToString(positions[i + 2], false));
            }
            _outFile.Write(Environment.NewLine);
            _outFile.WriteLine("      }");
            // One entry per index, so a mesh of two triangles writes *6.
            _outFile.WriteLine("      PolygonVertexIndex: *{0} {{", indices.Length);
            _outFile.Write("         a: ");
            // Assumes the index array holds whole triangles, three indices per face.
            for (int j = 0; j < indices.Length; j += 3)
            {
                if (j != 0)
                {
                    _outFile.Write(",");
                }
                // The last index of each triangle is written as minus the index minus one, which
                // marks the end of a polygon. Indices 4,5,6 become "4,5,-7", and index 0 in that
                // slot becomes -1. The cast to long keeps the negation from overflowing for large
                // index values.
                _outFile.Write("{0},{1},{2}", indices[j], indices[j + 1], -(long)indices[j + 2] - 1);
            }
            _outFile.Write(Environment.NewLine);
            _outFile.WriteLine("      }");
        }

        /// <summary>
        /// Writes the normal layer element. The raw normals are listed as x,y,z triples, and
        /// NormalsIndex maps each polygon corner to one of them.
        /// </summary>
        private void WriteNormals(ModelPart part)
        {
            var normals = ((MeshPart)part).NormalArray;
            var indices = ((MeshPart)part).IndexArray;
            _outFile.WriteLine("      LayerElementNormal: 0 {");
            _outFile.WriteLine("          Version: 101");
            _outFile.WriteLine("          Name: \"\"");
            // ByPolygonVertex with IndexToDirect means each corner in PolygonVertexIndex has one
            // entry in NormalsIndex, which picks a normal by position in the Normals array.
            _outFile.WriteLine("          MappingInformationType: \"ByPolygonVertex\"");
            _outFile.WriteLine("          ReferenceInformationType: \"IndexToDirect\"");
            // Like the vertex count, this is the number of scalars, three per normal.
            _outFile.WriteLine("          Normals: *{0} {{", normals.Length);
            _outFile.Write("            a: ");
            for (int i = 0; i < normals.Length; i += 3)
            {
                if (i != 0)
                {
                    _outFile.Write(",");
                }
                _outFile.Write("{0},{1},{2}", Converter.ToString(normals[i], false), Converter.ToString(normals[i + 1], false), Converter.ToString(normals[i + 2], false));
            }
            _outFile.Write(Environment.NewLine);
            _outFile.WriteLine("         }");
            // Reuses the mesh's IndexArray unchanged, so normal i belongs to position i. Unlike
            // PolygonVertexIndex, no end-of-polygon negation is applied here.
            _outFile.WriteLine("         NormalsIndex: *{0} {{", indices.Length);
            _outFile.Write("            a: ");
            for (int j = 0; j < indices.Length; j += 3)
            {
                if (j != 0)
                {
                    _outFile.Write(",");
                }
                _outFile.Write("{0},{1},{2}", indices[j], indices[j + 1], indices[j + 2]);
            }
            _outFile.Write(Environment.NewLine);
            _outFile.WriteLine("         }");
            _outFile.WriteLine("      }");
        }

        /// <summary>
        /// Writes the UV layer element in the same form as the normals: a flat UV array plus a
        /// UVIndex array built from the mesh's index array.
        /// </summary>
        private void WriteTextureCoordinates(ModelPart part)
        {
            var textureCoordinates = ((MeshPart)part).TextureCoordinateArray;
            var indices = ((MeshPart)part).IndexArray;
            _outFile.WriteLine("      LayerElementUV: 0 {");
            _outFile.WriteLine("          Version: 101");
            _outFile.WriteLine("          Name: \"\"");
            _outFile.WriteLine("          MappingInformationType: \"ByPolygonVertex\"");
            _outFile.WriteLine("          ReferenceInformationType: \"IndexToDirect\"");
            // Counts scalars, two per coordinate pair, so 5 UVs give *10.
            _outFile.WriteLine("          UV: *{0} {{", textureCoordinates.Length);
            _outFile.Write("            a: ");
            // Steps two values at a time as u,v; an odd-length array would throw
            // IndexOutOfRangeException on the last pair.
            for (int i = 0; i < textureCoordinates.Length; i += 2)
            {
                if (i != 0)
                {
                    _outFile.Write(",");
                }
                _outFile.Write("{0},{1}", Converter.ToString(textureCoordinates[i], false), Converter.ToString(textureCoordinates[i + 1], false));
            }
            _outFile.Write(Environment.NewLine);
            _outFile.WriteLine("         }");
            // The UV index is the position index again, so each vertex carries exactly one UV.
            _outFile.WriteLine("         UVIndex: *{0} {{", indices.Length);
            _outFile.Write("            a: ");
            for (int j = 0; j < indices.Length; j += 3)
            {
                if (j != 0)
                {
                    _outFile.Write(",");
                }
                _outFile.Write("{0},{1},{2}", indices[j], indices[j + 1], indices[j + 2]);
            }
            _outFile.Write(Environment.NewLine);
            _outFile.WriteLine("         }");
            _outFile.WriteLine("      }");
        }

        /// <summary>
        /// Writes a material layer element that is identical for every part and takes no arguments.
        /// </summary>
        private void WriteMaterialAssignment()
        {
            _outFile.WriteLine("      LayerElementMaterial: 0 {");
            _outFile.WriteLine("            Version: 101");
            _outFile.WriteLine("            Name: \"\"");
            // AllSame with the single entry 0 assigns every polygon of the geometry to the first
            // material connected to its model.
            _outFile.WriteLine("            MappingInformationType: \"AllSame\"");
            _outFile.WriteLine("            ReferenceInformationType: \"IndexToDirect\"");
            _outFile.WriteLine("            Materials: *1 {");
            _outFile.WriteLine("                a: 0");
            _outFile.WriteLine("            }");
            _outFile.WriteLine("        }");
        }

        /// <summary>
        /// Declares layer 0 as the combination of the normal, UV and material elements written
        /// above, all at index 0, then closes the Geometry block.
        /// </summary>
        private void WriteLayers()
        {
            _outFile.WriteLine("      Layer: 0 {");
            _outFile.WriteLine("         Version: 100");
            _outFile.WriteLine("         LayerElement:  {");
            _outFile.WriteLine("            Type: \"LayerElementNormal\"");
            _outFile.WriteLine("            TypedIndex: 0");
            _outFile.WriteLine("         }");
            _outFile.WriteLine("         LayerElement:  {");
            _outFile.WriteLine("            Type: \"LayerElementUV\"");
            _outFile.WriteLine("            TypedIndex: 0");
            _outFile.WriteLine("         }");
            _outFile.WriteLine("         LayerElement:  {");
            _outFile.WriteLine("            Type: \"LayerElementMaterial\"");
            _outFile.WriteLine("            TypedIndex: 0");
            _outFile.WriteLine("         }");
            _outFile.WriteLine("      }");
            // Closes the Geometry block opened in WriteObject, not the Layer block.
            _outFile.WriteLine("   }");
        }

        /// <summary>
        /// Writes one Model per scene graph node, with its local translation, rotation and scaling
        /// taken from the node's transformation.
        /// </summary>
        private void WriteModels(ObjectModel obj)
        {
            foreach (SceneGraphNode node in obj.NodeList)
            {
                // Nodes that are model parts become "Mesh" models, and every other node becomes
                // "Null", which only carries a transform.
                string type = "Null";
                if (node is ModelPart)
                {
                    type = "Mesh";
                }
                // The id key depends only on list position, so geometry "part0" and model "node0"
                // are separate entries even for the same object.
                string key = $"node{obj.NodeList.IndexOf(node)}";
                string uidName = obj.Name + "_" + key;
                // The LOD suffix is added only when the model has more than one LOD and the node
                // has a LOD other than -1. For example, model "plane", node 3 and LOD 2 give
                // "plane_node3_lod_2". The suffix changes only the display name, not the id key.
                if (obj.GetNumberOfLods() > 1 && node.Lod != -1)
                {
                    uidName = uidName + "_lod_" + node.Lod;
                }
                // The transformation is sampled at time 0.0, so only the pose at that time is
                // exported.
                Transformation transformation = node.GetTransformation(0.0, false, null);
                Vector3D translation = transformation.GetTranslation();
                // Rotation is decomposed as intrinsic X-Y-Z Euler angles, which is what the Lcl
                // Rotation property below receives.
                Vector3D rotation = transformation.GetRotation(AxisRotationOrder.XYZ_Intrinsic);
                Vector3D scale = transformation.GetScales();
                // AssignUid creates the id here; WriteConnections looks it up again with the same
                // "nodeN" key.
                _outFile.WriteLine("   Model: {0}, \"Model::{1}\", \"{2}\" {{", AssignUid(key), uidName, type);
                _outFile.WriteLine("      Version: 232");
                _outFile.WriteLine("      Properties70:  {");
                // These three values override the FbxNode template defaults written in
                // WriteDefinitions for this model only.
                _outFile.WriteLine("         P: \"InheritType\", \"enum\", \"\", \"\",1");
                _outFile.WriteLine("         P: \"ScalingMax\", \"Vector3D\", \"Vector\", \"\",0,0,0");
                _outFile.WriteLine("         P: \"DefaultAttributeIndex\", \"int\", \"Integer\", \"\",0");
                _outFile.WriteLine("         P: \"Lcl Translation\", \"Lcl Translation\", \"\", \"A\",{0},{1},{2}", Converter.ToString(translation.X, false), Converter.ToString(translation.Y, false), Converter.ToString(translation.Z, false));
                _outFile.WriteLine("         P: \"Lcl Rotation\", \"Lcl Rotation\", \"\", \"A\",{0},{1},{2}", Converter.ToString(rotation.X, false), Converter.ToString(rotation.Y, false), Converter.ToString(rotation.Z, false));
                _outFile.WriteLine("         P: \"Lcl Scaling\", \"Lcl Scaling\", \"\", \"A\",{0},{1},{2}", Converter.ToString(scale.X, false), Converter.ToString(scale.Y, false), Converter.ToString(scale.Z, false));
                _outFile.WriteLine("      }");

                _outFile.WriteLine("      Shading: Y");
                _outFile.WriteLine("      Culling: \"CullingOff\"");
                _outFile.WriteLine("   }");
            }
        }

        /// <summary>
        /// Writes one Material per entry of MaterialList. Right after each material it writes a
        /// Texture object for every texture path that material reports, so textures are scoped per
        /// material.
        /// </summary>
        private void WriteMaterials(ObjectModel obj)
        {
            foreach (Material mat in obj.MaterialList)
            {
                // Keys follow list position, e.g. the third material is "mat2"; the same key is
                // rebuilt from part.Material in WriteConnections.
                string key = $"mat{obj.MaterialList.IndexOf(mat)}";

                _outFile.WriteLine("   Material: {0}, \"Material::{1}_{2}\", \"\" {{", AssignUid(key), obj.Name, key);
                _outFile.WriteLine("           Version: 102");
                _outFile.WriteLine("           ShadingModel: \"phong\"");
                _outFile.WriteLine("           MultiLayer: 0");
                _outFile.WriteLine("           Properties70:  {");
                // Colour channels are bytes divided by 255.0 into the 0–1 range, e.g. 204 becomes
                // 0.8 and 51 becomes 0.2.
                _outFile.WriteLine("               P: \"AmbientColor\", \"ColorRGB\", \"Color\", \"\",{0},{1},{2}", Converter.ToString(mat.AmbientColor.R / 255.0, false), Converter.ToString(mat.AmbientColor.G / 255.0, false), Converter.ToString(mat.AmbientColor.B / 255.0, false));
                _outFile.WriteLine("               P: \"DiffuseColor\", \"ColorRGB\", \"Color\", \"\",{0},{1},{2}", Converter.ToString(mat.DiffuseColor.R / 255.0, false), Converter.ToString(mat.DiffuseColor.G / 255.0, false), Converter.ToString(mat.DiffuseColor.B / 255.0, false));
                // TransparencyFactor and, further down, Opacity are both taken from the alpha of
                // the ambient colour: Opacity is the alpha itself and TransparencyFactor is its
                // complement.
                _outFile.WriteLine("               P: \"TransparencyFactor\", \"double\", \"Number\", \"\",{0}", Converter.ToString(1.0 - mat.AmbientColor.A / 255.0, false));
                _outFile.WriteLine("               P: \"SpecularColor\", \"ColorRGB\", \"Color\", \"\",{0},{1},{2}", Converter.ToString(mat.SpecularColor.R / 255.0, false), Converter.ToString(mat.SpecularColor.G / 255.0, false), Converter.ToString(mat.SpecularColor.B / 255.0, false));
                // SpecularPower is passed through unscaled, and the same value is written again as
                // Shininess below.
                _outFile.WriteLine("               P: \"ShininessExponent\", \"double\", \"Number\", \"\",{0}", Converter.ToString(mat.SpecularPower, false));
                _outFile.WriteLine("               P: \"Emissive\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.EmissiveColor.R / 255.0, false), Converter.ToString(mat.EmissiveColor.G / 255.0, false), Converter.ToString(mat.EmissiveColor.B / 255.0, false));
                _outFile.WriteLine("               P: \"Ambient\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.AmbientColor.R / 255.0, false), Converter.ToString(mat.AmbientColor.G / 255.0, false), Converter.ToString(mat.AmbientColor.B / 255.0, false));
                _outFile.WriteLine("               P: \"Diffuse\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.DiffuseColor.R / 255.0, false), Converter.ToString(mat.DiffuseColor.G / 255.0, false), Converter.ToString(mat.DiffuseColor.B / 255.0, false));
                _outFile.WriteLine("               P: \"Specular\", \"Vector3D\", \"Vector\", \"\",{0},{1},{2}", Converter.ToString(mat.SpecularColor.R / 255.0, false), Converter.ToString(mat.SpecularColor.G / 255.0, false), Converter.ToString(mat.SpecularColor.B / 255.0, false));
                _outFile.WriteLine("               P: \"Shininess\", \"double\", \"Number\", \"\",{0}", Converter.ToString(mat.SpecularPower, false));
                // With alpha 255 this gives Opacity 1 and TransparencyFactor 0; with alpha 0 it
                // gives Opacity 0 and TransparencyFactor 1.
                _outFile.WriteLine("               P: \"Opacity\", \"double\", \"Number\", \"\",{0}", Converter.ToString(mat.AmbientColor.A / 255.0, false));
                _outFile.WriteLine("               P: \"Reflectivity\", \"double\", \"Number\", \"\",0");
                _outFile.WriteLine("        }");
                _outFile.WriteLine("    }");

                // A material without textures writes only its Material block.
                if (mat.HasTextures())
                {
                    foreach (string texture in mat.GetTextures())
                    {
                        // The Video key is shared by every material that uses the same path,
                        // because it depends only on the path's position in TextureList.
                        string key2 = $"vid{obj.TextureList.IndexOf(texture)}";
                        // The arguments are swapped in the format string, so material key "mat1"
                        // and texture index 2 give "mat1_tex2". The same path in two materials
                        // thus gets two Texture objects that point to one Video.
                        string key3 = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(texture), key);
                        _outFile.WriteLine("       Texture: {0}, \"Texture::{1}\", \"\" {{", AssignUid(key3), key3);
                        _outFile.WriteLine("           Type: \"TextureVideoClip\"");
                        _outFile.WriteLine("           Version: 202");
                        _outFile.WriteLine("           TextureName: \"Texture::{0}\"", key3);
                        _outFile.WriteLine("           Media: \"Video::{0}\"", key2);
                        // The path is written as given, for both the absolute and relative file
                        // name fields.
                        _outFile.WriteLine("           FileName: \"{0}\"", texture);
                        _outFile.WriteLine("           RelativeFilename: \"{0}\"", texture);
                        _outFile.WriteLine("           ModelUVTranslation: 0,0");
                        _outFile.WriteLine("           ModelUVScaling: 1,1");
                        _outFile.WriteLine("           Texture_Alpha_Source: \"None\"");
                        _outFile.WriteLine("           Cropping: 0,0,0,0");
                        _outFile.WriteLine("       }");
                    }
                }
            }
        }

        /// <summary>
        /// Writes one Video per entry of TextureList. Its key, "vid" plus the list position, is the
        /// one the Texture objects name in their Media field.
        /// </summary>
        private void WriteVideos(ObjectModel obj)
        {
            foreach (string tex in obj.TextureList)
            {
                // A path listed twice would map both entries to the first index and so reuse one
                // key and id.
                string key = $"vid{obj.TextureList.IndexOf(tex)}";
                _outFile.WriteLine("   Video: {0}, \"Video::{1}\", \"Clip\" {{", AssignUid(key), key);
                _outFile.WriteLine("           Type: \"Clip\"");
                _outFile.WriteLine("           Properties70:  {");
                // The same path string goes into the Path property and into both filename fields
                // below.
                _outFile.WriteLine("               P: \"Path\", \"KString\", \"XRefUrl\", \"\", \"{0}\"", tex);
                _outFile.WriteLine("           }");
                _outFile.WriteLine("           UseMipMap: 0");
                _outFile.WriteLine("           Filename: \"{0}\"", tex);
                _outFile.WriteLine("           RelativeFilename: \"{0}\"", tex);
                _outFile.WriteLine("       }");
            }
        }

        /// <summary>
        /// Decides whether a part with LOD lod gets its connections written. With ExportHighestLOD
        /// off, every part qualifies. With it on, only parts with LOD -1 or the highest LOD
        /// qualify; for example, with highest LOD 2, a part at LOD 1 is skipped.
        /// </summary>
        private static bool NeedToExport(int lod, int highestLod)
        {
            // A LOD of -1 always passes, so parts that have no LOD are never filtered out.
            return !ObjectWriterSettings.Default.ExportHighestLOD || (lod == -1 || lod == highestLod);
        }

        /// <summary>
        /// Writes the Connections block. Node-to-parent links come first, then, for each exported
        /// part, the geometry, material, texture and video links. Every id is read back from
        /// _uidDict using the keys built in the objects pass.
        /// </summary>
        private void WriteConnections(ObjectModel obj)
        {
            _outFile.WriteLine("; Object connections");
            _outFile.WriteLine(";------------------------------------------------------------------");
            _outFile.WriteLine("");
            _outFile.WriteLine("Connections:  {");
            // Nodes are visited in list order; for each one, its children are linked to it below.
            foreach (SceneGraphNode node in obj.NodeList)
            {
                string key = $"node{obj.NodeList.IndexOf(node)}";
                // The root model is connected to id 0, which is the scene root in an FBX file
                // rather than any object written here.
                if (node == obj.RootNode)
                {
                    _outFile.WriteLine("   C: \"OO\",{0},0", _uidDict[key]);
                }
                // Each child is connected with the child id first and the parent id second. A
                // child not found in NodeList would give the key "node-1", which has no id, and
                // the indexer would throw.
                foreach (SceneGraphNode child in node.Children)
                {
                    string key2 = $"node{obj.NodeList.IndexOf(child)}";
                    _outFile.WriteLine("   C: \"OO\",{0},{1}", _uidDict[key2], _uidDict[key]);
                }
            }
            // Geometry and material links are written per part, and only for parts that pass
            // NeedToExport.
            foreach (ModelPart part in obj.ModelPartList)
            {
                // Filtered parts still have their Geometry and Model objects in the file; only
                // these connections are left out for them.
                if (NeedToExport(part.Lod, obj.GetHighestLod(-1)))
                {
                    string key3 = $"part{obj.ModelPartList.IndexOf(part)}";
                    // A model part is also a scene graph node, so its position in NodeList finds
                    // the Model that the geometry and material attach to.
                    string key4 = $"node{obj.NodeList.IndexOf(part)}";
                    // The material's list position rebuilds the same "matN" key that
                    // WriteMaterials used when it assigned the id.
                    string key5 = $"mat{obj.MaterialList.IndexOf(part.Material)}";
                    _outFile.WriteLine("   C: \"OO\",{0},{1}", _uidDict[key3], _uidDict[key4]);
                    _outFile.WriteLine("   C: \"OO\",{0},{1}", _uidDict[key5], _uidDict[key4]);
                    // Texture links hang off the material key, so they are written once for each
                    // exported part that uses the material.
                    if (part.Material.HasTextures())
                    {
                        // An empty path means that texture slot is unused; each slot that is used
                        // is linked to the material property named in the connection.
                        if (part.Material.DiffuseTexture.Length > 0)
                        {
                            string key6 = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.DiffuseTexture), key5);
                            _outFile.WriteLine("   C: \"OP\",{0},{1}, \"DiffuseColor\"", _uidDict[key6], _uidDict[key5]);
                        }
                        if (part.Material.SpecularTexture.Length > 0)
                        {
                            string key7 = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.SpecularTexture), key5);
                            _outFile.WriteLine("   C: \"OP\",{0},{1}, \"SpecularColor\"", _uidDict[key7], _uidDict[key5]);
                        }
                        if (part.Material.BumpTexture.Length > 0)
                        {
                            string key8 = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.BumpTexture), key5);
                            _outFile.WriteLine("   C: \"OP\",{0},{1}, \"NormalMap\"", _uidDict[key8], _uidDict[key5]);
                        }
                        if (part.Material.EmissiveTexture.Length > 0)
                        {
                            string key9 = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(part.Material.EmissiveTexture), key5);
                            // The emissive texture is linked object-to-object, with no property
                            // name, unlike the three slots above.
                            _outFile.WriteLine("   C: \"OO\",{0},{1}", _uidDict[key9], _uidDict[key5]);
                        }
                        // Every texture the material reports gets its Video linked to its
                        // material-scoped Texture, e.g. "vid2" to "mat1_tex2".
                        foreach (string texture in part.Material.GetTextures())
                        {
                            string key10 = $"vid{obj.TextureList.IndexOf(texture)}";
                            string key11 = string.Format("{1}_tex{0}", obj.TextureList.IndexOf(texture), key5);
                            _outFile.WriteLine("   C: \"OO\",{0},{1}", _uidDict[key10], _uidDict[key11]);
                        }
                    }
                }
            }
            _outFile.WriteLine("}");
        }

        /// <summary>
        /// Returns the id already stored for key, or creates one and remembers it, so repeated
        /// calls with the same key always agree.
        /// </summary>
        private int AssignUid(string key)
        {
            int value;
            // Hitting an existing entry here is what lets a repeated list entry or a shared
            // texture reuse one id rather than adding a duplicate key, which Dictionary.Add would
            // reject.
            if (_uidDict.TryGetValue(key, out value))
            {
                return value;
            }
            // New ids are drawn from RandomHelper in the range starting at 1, so id 0, which the
            // root connection uses for the scene, is never produced.
            int val = RandomHelper.Instance.Next(1, 99999999);
            _uidDict.Add(key, val);
            return val;
        }
    }
}
