/*
 * Exports an object model as an AC3D text file. WriteFormat first has PrepareObject build a new
 * model: a clone of the input is set to animation frame 0 and placed under a new root node. That
 * root carries an axis rotation picked from ObjectWriterSettings, and the graph is then optimized.
 * WriteAcFile writes the header, then one MATERIAL line per material, then an OBJECT WORLD holding
 * one OBJECT POLY per part that is not an empty LOD. All write methods share the _outFile stream,
 * so they only work between its creation and Close inside WriteAcFile.
 */
using System;
using System.Linq;
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;
using System.Globalization;

namespace EvviRex.Object.Writer
{
    public class Ac3DWriter : ObjectWriter
    {
        #region public enums 
        /// <summary>
        /// Read from ObjectWriterSettings.Default.Ac3dAxes in PrepareObject; only SUW and NUE set a
        /// rotation there.
        /// </summary>
        public enum Ac3dAxes
        {
            ENU = 0,
            NUE = 1,
            SUW = 2
        }
      #endregion
      #region private member variables
      private System.IO.StreamWriter _outFile;
      #endregion

      /// <summary>
      /// Registers the single extension "ac" with its description; the ShortFormat and
      /// MultipleRepresentationSupport arrays have one element each, left at its default value.
      /// </summary>
      public Ac3DWriter() : base(new string[] { "ac" }, new string[] { "AC3D object" }, new ShortFormat[1], new MultipleRepresentationSupport[1]) { }

      protected override void WriteFormat(string filename, EvviRex.Object.DataModel.ObjectModel objectModel, ShortFormat format)
      {
         ObjectModel objectModelToExport = PrepareObject(objectModel);
         WriteAcFile(filename, objectModelToExport);
      }

      private static ObjectModel PrepareObject(ObjectModel objectModel)
      {
         var objectModelClone = objectModel.Clone();
         // Fixes the clone's animation at frame 0.0 before it is wrapped, so the written geometry
         // is a single pose.
         new AnimationFixer(null) { AnimationFrame = 0.0 }.Perform(objectModelClone, null);
         
         SceneGraphNode rootNode = new SceneGraphNode();

         var transformation = new Transformation();


         // The SUW and NUE matrices differ only in the sign of the two entries outside the middle
         // row; with ENU neither branch runs and the transformation is added as constructed.
         if (ObjectWriterSettings.Default.Ac3dAxes == Ac3dAxes.SUW)
         {
            transformation.SetRotation(
               0, -1, 0,
               0, 0, 1,
               -1, 0, 0
               );
         }
         else if (ObjectWriterSettings.Default.Ac3dAxes == Ac3dAxes.NUE)
         {
            transformation.SetRotation(
              0, 1, 0,
                0, 0, 1,
                1, 0, 0
                );
         }
               rootNode.TransformItems.Add(transformation);

               rootNode.AddChild(objectModelClone.RootNode);

               ObjectModel output = new ObjectModel(UpAxis.RightHandedZUp, -999);
               output.RootNode = rootNode;

               // WriteAcFile reads ModelPartList, MaterialList and GetLods from this output model,
               // so those come from the wrapped and optimized graph.
               output.OptimizeSceneGraph();

         return output;
      }
      #region private member functions
      private void WriteAcFile(string filename, ObjectModel obj)
      {
         _outFile = new System.IO.StreamWriter(filename, false);

         _outFile.WriteLine("AC3Db");


         // Materials are written in list order as "mat0", "mat1", …; each surface later names its
         // material by this same list index.
         WriteMaterials(obj.MaterialList);

         _outFile.WriteLine("OBJECT WORLD");
         // The kid count leaves out parts skipped below as empty LODs, so it matches the number
         // of POLY objects written.
         _outFile.WriteLine("kids {0}", obj.ModelPartList.Count(x => !x.EmptyLod));

         foreach(var p in obj.ModelPartList)
         {
            if (!p.EmptyLod)
            {
               // The index counts skipped parts too, so names and progress follow the full list:
               // with 4 parts, the third reports 2/4 = 0.5.
               var partIndex = obj.ModelPartList.IndexOf(p);
               var matIndex = obj.MaterialList.IndexOf(p.Material);

               // The result is the same for every part; only when there is more than one LOD do
               // part names get a LOD suffix.
               var hasMoreLODs = obj.GetLods(true) .Count > 1;

               RaiseProgressEvent((double)partIndex / obj.ModelPartList.Count);

               WriteModelPart(p, partIndex, matIndex, p.Material.DiffuseTexture, hasMoreLODs);
            }
         }
         _outFile.Close();
      }

      private void WriteMaterials(System.Collections.Generic.List<Material> materialList)
      {
         foreach(var m in materialList)
         {
            var dc = m.DiffuseColor;
            var ac = m.AmbientColor;
            var ec = m.EmissiveColor;
            var sc = m.SpecularColor;
                // Invariant culture keeps '.' as the decimal point. shi is always 0 and trans is 1
                // minus diffuse alpha, so alpha 0.25 gives trans 0.75.
                _outFile.WriteLine(string.Format(CultureInfo.InvariantCulture, "MATERIAL \"mat{0}\" rgb {1} {2} {3} amb {4} {5} {6} emis {7} {8} {9} spec {10} {11} {12} shi {13} trans {14}"
                                   , materialList.IndexOf(m)
                                   , dc.r, dc.g, dc.b
                                   , ac.r, ac.g, ac.b
                                   , ec.r, ec.g, ec.b
                                   , sc.r, sc.g, sc.b
                                   , 0
                                   , (1.0 - dc.a)
                                   ));
         }
      }

      private void WriteModelPart(ModelPart p, int partIndex, int matIndex, string texture, bool hasLOD)
      {
         var id = $"part{partIndex}";
            // With several LODs, part 2 at Lod 1 becomes "part2_lod_1"; a part with Lod -1 keeps
            // "part2".
            if (hasLOD && p.Lod != -1)
            {
               id += "_lod_" + p.Lod;
            }
            _outFile.WriteLine("OBJECT POLY");
                _outFile.WriteLine("name part{0}", id);

                // A part whose texture is the empty string gets no texture line.
                if (texture != string.Empty)
                {
                    _outFile.WriteLine("texture \"{0}\"", texture);
                }

                var vertexArray = p.PositionArray;
      var textureArray = p.TextureCoordinateArray;
      var indexArray = p.IndexArray;

                // Positions are flat x,y,z triples, so 12 values give numvert 4.
                _outFile.WriteLine("numvert {0}", vertexArray.Length / 3);

                for(var i = 0; i < vertexArray.Length; i += 3)
                {
                    _outFile.WriteLine("{0} {1} {2}",
                                       vertexArray[i].ToString("0.00000", NumberFormatInfo.InvariantInfo),
                                       vertexArray[i + 1].ToString("0.00000", NumberFormatInfo.InvariantInfo),
                                       vertexArray[i + 2].ToString("0.00000", NumberFormatInfo.InvariantInfo));
                }

                _outFile.WriteLine("numsurf {0}", indexArray.Length/3);

                // Every three indices form one triangle, written as one SURF with refs 3.
                for(var k = 0; k < indexArray.Length/3; k++)
                {
                    // 0x10 is the AC3D smooth-shading flag and 0x00 flat, chosen per triangle.
                    _outFile.WriteLine(p.IsTriangleSmoothShaded(k)?"SURF 0x10":"SURF 0x00");
                    _outFile.WriteLine("mat {0}", matIndex);
                    _outFile.WriteLine("refs 3");

                    for (var j = 0; j < 3; j++)
                    {
                        // The same index selects the vertex and its UV pair: vertex 5 reads its
                        // texture coordinates from positions 10 and 11.
                        var value = indexArray[k * 3 + j];

                        _outFile.WriteLine("{0} {1} {2}",
                                           value,
                                           textureArray[value * 2].ToString("0.00000",NumberFormatInfo.InvariantInfo),
                                           textureArray[value * 2 + 1].ToString("0.00000", NumberFormatInfo.InvariantInfo));
                    }
                }

         

         // Each POLY object has no children, so the written hierarchy stays one level under WORLD.
         _outFile.WriteLine("kids 0");
      }
      #endregion
   }
}
