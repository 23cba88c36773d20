/*
 * Writes an object model to a binary FSC file through a BinaryWriter that encodes strings as
 * ASCII. Write clones the model, runs the animation fixer, wraps the scene graph under a Y-axis-up
 * transform node, optimizes it and may split smooth-shaded polygons; WriteObjectModel then emits
 * the header, material list, texture list, one object per scenery LOD and four backdrop records,
 * in that order. Every private writer appends to the shared fscFile and reads the shared
 * currentObject, so they only work after Write has set both and before it closes the file. Log and
 * progress events mark the start, each part and the end.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectEditor;
using EvviRex.ObjectModel3D;
using System;
using System.IO;

namespace EvviRex.ObjectWriter
{
    public class FSCWriter : IObjectWriter, TransmitEventLogMessage, TransmitProgressMessage
    {
        #region fields

        /// <summary>
        /// Output stream shared by every private write method; it is opened and closed within a
        /// single Write call.
        /// </summary>
        BinaryWriter fscFile;

        /// <summary>
        /// Clone of the model being written, prepared by Write and read by all private writers.
        /// </summary>
        ObjectModel currentObject;

        public event EventLogMessage EventLogMessage;

        public event ProgressMessage ProgressMessage;

        //actual version of fsc format
        const int majorVersion = 2;
        const int minorVersion = 1;
        #endregion

        #region constructor

        /// <summary>
        /// Registers with the event distributor so that its log and progress events can be passed
        /// on; the finalizer unregisters it.
        /// </summary>
        public FSCWriter()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~FSCWriter() 
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }
        
        #endregion

        #region public methods

        public string[] GetDescription()
        {
            return new string[] { "FSDS object" };
        }

        public string[] GetExtension()
        {
            return new string[] { "fsc" }; ;
        }

        #endregion

        #region private methods

        void RaiseLogEvent(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "FSCWriter", DateTime.Now, level);
            }
        }

        void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Writing FSC");
            }
        }

        /// <summary>
        /// The writer has no settings to check, so it always reports that it is ready to use.
        /// </summary>
        public bool CheckSettingsCorrectForUsage(bool visualFeedback, int subWriterIndex)
        {
            return true;
        }

        public void Write(string fileName, ObjectModel objectModel, int subWriterIndex)
        {
            RaiseLogEvent("Starting writing of file " + fileName, EventLogLevel.FunctionIO);
            RaiseProgressEvent(0);

            // FileMode.Create overwrites an existing file, and ASCII encoding applies to every
            // length-prefixed string written below.
            fscFile = new BinaryWriter(new FileInfo(fileName).Open(FileMode.Create), System.Text.Encoding.ASCII);

            // The fixer, the scene-graph wrap, the optimization and the smoothing split all run on
            // the clone rather than on the model passed in.
            currentObject = (ObjectModel)objectModel.Clone();

            AnimationFixer animationFixer = new AnimationFixer();
            animationFixer.Perform(currentObject, null);

            // The new root carries the Y-axis-up transform and takes the old root as its child, so
            // the whole scene is rotated before it is optimized and written.
            SceneGraphNode node = new SceneGraphNode();
            node.AddTransformForYAxisUp();
            node.AddChild(currentObject.RootNode);

            currentObject.RootNode = node;
            currentObject.OptimizeSceneGraph();

            ObjectWriterSettingsWrapper settingsWrapper = new ObjectWriterSettingsWrapper();

            // Smoothing split is applied only when the writer settings ask for it; WritePart and
            // WritePolygon later write each part's SmoothShaded flag as 1 or 0.
            if (settingsWrapper.SetSmoothing)
            {
                currentObject.SplitSmoothShadedPolygons();
            }

            WriteObjectModel();

            fscFile.Close();

            RaiseLogEvent("Finished writing of file " + fileName, EventLogLevel.FunctionIO);
            RaiseProgressEvent(1);
        }

        /// <summary>
        /// The section order matters because the file has no offsets; a reader has to consume the
        /// sections in exactly this sequence.
        /// </summary>
        void WriteObjectModel()
        {
            WriteHeader();

            WriteMaterialList();
            WriteTextureList();

            WriteObjectList();

            WriteBackdrops();
        }

        void WriteBackdrops()
        {
            // Four backdrop records are always written, each empty: a zero int, a zero-vector
            // vertex, an empty string and a scale of 1.0.
            for (int i = 0; i < 4; ++i)
            {
                fscFile.Write(0);
                WriteVertex(new Vector3d());
                fscFile.Write(String.Empty);
                fscFile.Write(1.0d);
            }
        }

        void WriteObjectList()
        {
            // GetLODs is called once for the count and once for the loop, so both calls must yield
            // the same LODs for the count prefix to match the objects that follow.
            fscFile.Write(currentObject.GetLODs(scenery: true).Count);
            foreach (int lod in currentObject.GetLODs(scenery: true))
            {
                WriteObject(lod);
            }
        }

        void WriteObject(int lod)
        {
            WriteObjectHeader(lod);

            // The count has to be written before the parts and must use the same filter as the
            // loop below, or a reader would expect a different number of parts.
            int partCount = CountNumberOfParts(lod);

            fscFile.Write(partCount);

            // i gives parts of this LOD consecutive IDs from 0, skipping parts with no triangles.
            // Progress is i/partCount, for example 0, 0.5 with two parts; with zero parts the loop
            // body never runs, so no division by zero occurs.
            int i = 0;
            
            foreach (ModelPart part in currentObject.ModelPartList)
            {
                if (part.LOD == lod)
                {
                    if (part.NumberOfTriangles > 0)
                    {
                        RaiseProgressEvent((Convert.ToDouble(i)) / Convert.ToDouble(partCount));
                        WritePart(part, i);
                        i++;
                    }
                }
            }
        }

        void WritePart(ModelPart part, int ID)
        {
            fscFile.Write(ID);

            // Vertices are stored relative to the centre of the part's bounding box, and the
            // centre itself is written as the part's position, so the absolute positions can be
            // recovered by adding the two.
            Vector3d offset = part.GetBoundingBox(false, true).Center;

            WriteVector(offset);

            //rotation
            WriteVector(new Vector3d());

            //rotsomething
            fscFile.Write(0);

            //scale
            WriteVector(new Vector3d());

            WriteVector(new Vector3d());

            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);

            fscFile.Write(0.000000d);

            // Part names follow the ID, for example "part0", "part1".
            fscFile.Write(String.Format("part{0}", ID));
            fscFile.Write(String.Empty);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(part.SmoothShaded ? 1 : 0);

            fscFile.Write(0);

            fscFile.Write((Int16)0);

            fscFile.Write(0);

            fscFile.Write(0);

            fscFile.Write(part.Material.DisplayName);

            fscFile.Write(0);

            fscFile.Write(0);
            
            WriteVertexList(part, offset);

            WritePolygonList(part);

            //textures
            for (int i = 0; i < 7; ++i)
            {
                WriteTexture(part.Material.DiffuseTexture);
            }
            

            // Four zero ints close each part record.
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
        }

        void WritePolygonList(ModelPart part)
        {
            fscFile.Write(part.NumberOfTriangles);

            for (int i = 0; i < part.NumberOfTriangles; ++i)
            {
                WritePolygon(i, part);
            }
        }

        /// <summary>
        /// Each triangle is written as a three-vertex polygon: centre, material, flags, vertex
        /// indices, normal, texture and texture coordinates.
        /// </summary>
        void WritePolygon(int index, ModelPart p)
        {
            // The polygon's reference point is the centre of the triangle's bounding box.
            WriteVertex(p.GetTriangle(index).GetBoundingBox().Center);
            WriteMaterial(p.Material);
            fscFile.Write(0);
            fscFile.Write(0.0d);
            fscFile.Write(0);
            fscFile.Write(0);

            fscFile.Write(p.SmoothShaded ? 1 : 0);


            fscFile.Write(0);
            //n-Gon Vertices
            fscFile.Write(3);

            for (int i = 0; i < 3; ++i)
            {
                // IndexArray holds three vertex indices per triangle, so triangle 2 uses entries
                // 6, 7 and 8.
                fscFile.Write((int)p.IndexArray[3 * index + i]);
            }

            fscFile.Write(0);

            Vector3d normal = p.GetTriangleNormal(index);
            // The normal is flipped before writing, so the file stores the negated triangle
            // normal.
            normal.Flip();
            WriteVectorObject(normal);

            WriteTexture(p.Material.DiffuseTexture);
            //drawing passes
            fscFile.Write(1);

            //texture vertex indices
            fscFile.Write(3);

            for (int i = 0; i < 3; ++i)
            {
                // TextureCoordinateArray holds a u,v pair per vertex, at 2*vertex and 2*vertex+1.
                // Each value is clamped to ±(2^17−1) = ±131071 and then scaled by 16384, so u =
                // 0.5 becomes 8192; the largest clamped value, 131071 × 16384 = 2147467264, still
                // fits in an Int32.
                Double u = Math.Max(-(Math.Pow(2,17)-1), Math.Min(p.TextureCoordinateArray[2 * (int)p.IndexArray[3 * index + i]], (Math.Pow(2, 17) - 1)));
                Double v = Math.Max(-(Math.Pow(2,17)-1), Math.Min(p.TextureCoordinateArray[2 * (int)p.IndexArray[3 * index + i] + 1], (Math.Pow(2, 17) - 1)));

                fscFile.Write(Convert.ToInt32(u * 16384));
                fscFile.Write(Convert.ToInt32(v * 16384));
            }

            
            fscFile.Write(0);
        }

        /// <summary>
        /// Writes the vector's length first, then three zero doubles, then its x, y and z
        /// components.
        /// </summary>
        void WriteVectorObject(Vector3d vec)
        {
            fscFile.Write(vec.Length());
            fscFile.Write(0.0d);
            fscFile.Write(0.0d);
            fscFile.Write(0.0d);

            fscFile.Write(vec.x);
            fscFile.Write(vec.y);
            fscFile.Write(vec.z);
        }

        /// <summary>
        /// Vertices are offset by the part's bounding-box centre, so a vertex at (5,0,0) in a part
        /// centred at (2,0,0) is written as (3,0,0).
        /// </summary>
        void WriteVertexList(ModelPart part, Vector3d offset)
        {
            fscFile.Write(part.NumberOfVertices);
            long indexsize = part.NumberOfVertices;
            for (uint i = 0; i < indexsize; ++i)
            {
                Vector3d vert = part.GetPosition(i);
                WriteVertex(vert - offset);
            }
        }

        /// <summary>
        /// A vertex record is a zero int, the three coordinates as doubles and another zero int.
        /// </summary>
        void WriteVertex(Vector3d vertex)
        {
            fscFile.Write(0);
            WriteVector(vertex);
            fscFile.Write(0);
        }

        void WriteVector(Vector3d vertex)
        {
            fscFile.Write(vertex.x);
            fscFile.Write(vertex.y);
            fscFile.Write(vertex.z);
        }

        /// <summary>
        /// Counts only parts of the given LOD that have triangles, matching the filter in
        /// WriteObject.
        /// </summary>
        int CountNumberOfParts(int lod)
        {
            int count = 0;

            foreach (ModelPart part in currentObject.ModelPartList)
            {
                if (part.LOD == lod)
                {
                    if (part.NumberOfTriangles > 0)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Each object starts with a fixed set of normal-map, wrapping and blending fields,
        /// followed by its name, animation flag, switch distance and lighting flag.
        /// </summary>
        void WriteObjectHeader(int lod)
        {

            fscFile.Write((Int16)7);

            //normal map types
            fscFile.Write("N0");
            fscFile.Write("N0");

            //wrapping types
            fscFile.Write("W0");
            fscFile.Write("W0");

            //enum transparency blending mode
            fscFile.Write(5);

            //normal map 2
            fscFile.Write("N0");

            //Wrapping mode 2
            fscFile.Write("W0");

            //blend percentage
            fscFile.Write(0.0d);

            //scenegraph detail
            fscFile.Write((Int16)10000);

            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            
            //Lod Name
            fscFile.Write(String.Format("{0}_LOD{1}", currentObject.Name,lod));
            
            //animation
            fscFile.Write(0);

            //switch distance
            fscFile.Write(1000000/Math.Max(lod, 1));

            //ligthning on
            fscFile.Write(1);
        }

        void WriteTextureList()
        {

            System.Collections.Generic.List<string> textureList = currentObject.DiffuseTextureList;

            fscFile.Write(textureList.Count);

            foreach (string tex in textureList)
            {
                WriteTexture(tex);
            }
        }

        /// <summary>
        /// Width and height stay zero when the texture name is empty or no image is found for it;
        /// each dimension is written twice in the record.
        /// </summary>
        void WriteTexture(string tex)
        {
            int Width = 0;
            int Height = 0;
            if (tex != string.Empty)
            {
                var texture = currentObject.GetTextureImage(tex);
                if (texture != null)
                {
                    Width = texture.Size.Width;
                    Height = texture.Size.Height;
                }
                
            }
            

            fscFile.Write(0);
            fscFile.Write(0);
            
            //width and height
            fscFile.Write(Width);
            fscFile.Write(Height);

            //filename
            fscFile.Write(tex);
            

            //width;
            fscFile.Write(Width);

            //height;
            fscFile.Write(Height);

            //texture name
            fscFile.Write(Path.GetFileNameWithoutExtension(tex));

            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);
            fscFile.Write(0);

            fscFile.Write(10.0f);

            // 0xFFFFFFFF is a uint literal, so it is written as four bytes.
            fscFile.Write(0xFFFFFFFF);

            fscFile.Write(0);
            fscFile.Write(0);
        }

        void WriteMaterialList()
        {

            var matList = currentObject.MaterialList;

            fscFile.Write(matList.Count);

            foreach (Material mat in matList)
            {
                WriteMaterial(mat);
            }
        }

        /// <summary>
        /// Material records are used both in the material list and inline in every polygon; the
        /// colours are written as packed values and the specular power follows them.
        /// </summary>
        void WriteMaterial(Material mat)
        {
            fscFile.Write(2);

            fscFile.Write(1);
            fscFile.Write(mat.DisplayName);
            fscFile.Write(mat.DiffuseColor.PackedColor());
            fscFile.Write(mat.AmbientColor.PackedColor());
            fscFile.Write(mat.SpecularColor.PackedColor());
            fscFile.Write(mat.EmissiveColor.PackedColor());
            fscFile.Write(mat.SpecularPower);
        }

        /// <summary>
        /// The file opens with a magic string, the version numbers 2 and 1 from the constants and
        /// the model name, followed by fixed text, empty strings and a 0.001 double.
        /// </summary>
        void WriteHeader()
        {
            fscFile.Write("FSCAD");
            fscFile.Write(majorVersion);
            fscFile.Write(minorVersion);
            fscFile.Write(currentObject.Name);
            fscFile.Write("Created with ModelConverterX");
            fscFile.Write(String.Empty);
            fscFile.Write(String.Empty);
            fscFile.Write(0.001);
            fscFile.Write(0);
            fscFile.Write(String.Empty);
        }
        #endregion
    }
}
