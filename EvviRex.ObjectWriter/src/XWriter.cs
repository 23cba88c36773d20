/*
 * Converts an ObjectModel scene graph into a text .x mesh file and, for every target but
 * FSVersion.FS2004, an optional .xanim XML animation file. Write first picks the target version
 * from the sub-writer index. It then adjusts the caller's model: it adds dummy geometry, fills
 * empty LODs and assigns a GUID when one is missing. Next it walks the node tree depth first,
 * writing one nested Frame per node with its matrix, embedded part XML, mesh, material and bone
 * data. That walk numbers each node in frameNumDict and frameNameDict, and the FS2004 AnimationSet
 * and the .xanim streams look nodes up by those numbers, so they must run after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.FSUtils;
using EvviRex.Utils;
using EvviRex.ParticleEffects;
using EvviRex.Interfaces;

namespace EvviRex.ObjectWriter
{
    /// <summary>
    /// Actual object writing is done by rewriting the X-file, the following occurs:
    ///   - all nodes are written with a fully qualified transformation, so there is no
    ///     transformation in the x-file itself.
    ///   - bones are written as empty nodes, but are backed up by the .xanim
    ///   - ikchains are written in the .x file, but not used by this FS version
    /// </summary>
    public class XWriter : IObjectWriter, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// Output stream for the .x file. Write opens it, every Write* helper writes to it, and
        /// Write closes it before the .xanim is produced, so those helpers must only run inside
        /// Write between those two points.
        /// </summary>
        private StreamWriter xFile;
        /// <summary>
        /// Stream for the .xanim XML, opened and closed entirely inside WriteXANIMFile.
        /// </summary>
        private StreamWriter xanimFile;
        /// <summary>
        /// Full path of the .x being written; light FX files are placed in its directory and the
        /// .xanim path is derived from it by changing the extension.
        /// </summary>
        private string xFileName;
        /// <summary>
        /// Target version for the current Write; it selects material names, texture block names,
        /// zbias handling, animation format and light effects. FSX is only the starting value until
        /// SetVersion replaces it.
        /// </summary>
        private FSVersion xVersion;
        /// <summary>
        /// Maps each written node to its preorder frame number, with the root at 0. The names
        /// frm_partN, PartN, nodeNN, the anim-tick18_N labels and mesh material indices all derive
        /// from this number. The map is rebuilt on every Write.
        /// </summary>
        private Dictionary<SceneGraphNode, int> frameNumDict;
        /// <summary>
        /// Maps each node to the frame name chosen by GetNodeName, so the FS2004 animation entries
        /// can reference the exact Frame they animate.
        /// </summary>
        private Dictionary<SceneGraphNode, string> frameNameDict;

        /// <summary>
        /// Log event
        /// </summary>
        public event EventLogMessage EventLogMessage;

        /// <summary>
        /// Progress event
        /// </summary>
        public event ProgressMessage ProgressMessage;

        /// <summary>
        /// Constructor, registers the module to the EventDistributor
        /// </summary>
        public XWriter()
        {
            // Every Write call sets the version again from its sub-writer index before anything is
            // written, so this value only matters before the first Write.
            xVersion = FSVersion.FSX;
            // Registration with the shared EventDistributor instance is paired with the
            // unregistration in the finalizer.
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Deconstructor, unregisters the module from the event distributor
        /// </summary>
        ~XWriter()
        {
            // A finalizer runs on the garbage collector's finalizer thread, so unregistration
            // happens at an undetermined time after the last use of the writer.
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Returns the XML code to be embedded in the file
        /// </summary>
        /// <param name="node">the node</param>
        /// <param name="index">the index</param>
        /// <returns></returns>
        private string GetXMLCode(SceneGraphNode node, int index)
        {
            // Builds one XML string without line breaks, which WriteSceneGraphNode embeds
            // character by character in a PartData block. Elements follow a fixed order:
            // visibility and mouse rectangle (skipped for FSVersion.FS2004), NoCrash, then either
            // a Platform element or one Attachpoint wrapping an effect, library object or light.
            // The index is used only to name attach points that have no name of their own.
            using (StringWriter writer = new StringWriter())
            {
                //write header
                writer.Write(
                    "<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?>"
                    + "<FSMakeMdlData version=\"9.0\">");

                //write visibility
                if (xVersion != FSVersion.FS2004 && node.VisibilityCondition != null)
                {
                    // For FSVersion.FS2004 neither Visibility nor MouseRect is written, although
                    // WriteSceneGraphNode still creates PartData for such nodes. For that version
                    // the block can therefore hold just the header and the closing tag.
                    writer.Write("<Visibility name=\"{0}\"></Visibility>",
                        node.VisibilityCondition);
                }

                //write mouse rectangle
                if (xVersion != FSVersion.FS2004 && node.MouseRectangle != null)
                {
                    writer.Write("<MouseRect name=\"{0}\"></MouseRect>",
                        node.MouseRectangle);
                }

                //write no crash
                if (node is ModelPart && (node as ModelPart).NoCrash)
                {
                    writer.Write("<NoCrash/>");
                }

                //for attached platform
                if (node is AttachedPlatform)
                {
                    // AttachedPlatform is tested before AttachedObject because it is a kind of
                    // AttachedObject (WriteAttachedObject casts to it); testing the base type
                    // first would wrap the platform in an Attachpoint instead.
                    AttachedPlatform platform = node as AttachedPlatform;
                    // The platform becomes a self-closing element followed by NoCrash, so the XML
                    // for any platform always carries NoCrash, whatever the node's own flag.
                    writer.Write("<Platform name=\"{0}\" surfaceType=\"{1}\" /><NoCrash/>",
                        platform.Name, platform.PlatformType);
                }
                //write attach point
                else if (node is AttachedObject)
                {
                    AttachedObject ao = node as AttachedObject;
                    // An unnamed attach point is named from the frame number: index 7 gives
                    // attachpoint7. This matches the mesh name that WriteAttachedObject uses for
                    // the same node.
                    if (!String.IsNullOrEmpty(ao.Name))
                    {
                        writer.Write("<Attachpoint name=\"{0}\">", ao.Name);
                    }
                    else
                    {
                        writer.Write("<Attachpoint name=\"attachpoint{0}\">", index);
                    }
                    //write AO
                    if (node is AttachedEffect)
                    {
                        AttachedEffect effect = node as AttachedEffect;
                        // Only the bare effect file name is stored, so an EffectName of
                        // C:\fx\smoke.fx becomes smoke in the attribute; EffectParameters go in as
                        // given.
                        writer.Write(
                            "<AttachedObject><Effect effectName=\"{0}\" effectParams=\"{1}\"/></AttachedObject>",
                            Path.GetFileNameWithoutExtension(effect.EffectName),
                            effect.EffectParameters);
                    }
                    else if (node is AttachedLibraryObject)
                    {
                        AttachedLibraryObject lo = node as AttachedLibraryObject;
                        string guid;
                        // FS2004 takes its GUID string from GUIDConverter; every other version
                        // uses the Guid's standard ToString text.
                        if (xVersion == FSVersion.FS2004)
                        {
                            guid = GUIDConverter.FSXtoFS2004(lo.GUID);
                        }
                        else
                        {
                            guid = lo.GUID.ToString();
                        }
                        writer.Write(
                            "<AttachedObject><LibraryObject name=\"{0}\" scale=\"{1}\"/></AttachedObject>",
                            guid,
                            lo.Scale);
                    }
                    else if (node is AttachedLight)
                    {
                        //to support Prepar3D, write special effects for lights
                        AttachedLight light = node as AttachedLight;
                        string filename;
                        // A spot FX is written only for a SPOT light when the target is
                        // FSVersion.P3Dv4 or P3Dv44. Spot lights for any other version, and every
                        // other light type, fall back to a billboard FX.
                        bool writeSpotLight = light.Type == AttachedLight.LightType.SPOT &&
                            (xVersion == FSVersion.P3Dv4 || xVersion == FSVersion.P3Dv44);
                        //write spot light filename, which is an effect
                        if (writeSpotLight)
                        {
                            // The .fx file is written to disk right now, beside the .x: if
                            // xFileName is C:\out\model.x and the returned name is N, the file is
                            // C:\out\N.fx. The XML below refers to it by N only.
                            filename = light.GetFXFilename(true);
                            FXWriter.WriteSpotLightFX(
                                string.Format("{0}\\{1}.fx",
                                    Path.GetDirectoryName(xFileName),
                                    filename),
                                light.Color, light.Strength, light.ShowDuringDay,
                                light.FlashDuration, light.InnerConeAngle, light.OuterConeAngle, 
                                light.FalloffExponent, light.Range);
                        }
                        else
                        {
                            filename = light.GetFXFilename(false);
                            // The billboard FX takes only colour and flash duration; strength, day
                            // visibility, cone angles, falloff and range are not used on this
                            // path.
                            FXWriter.WriteBillboardLightFX(
                                string.Format("{0}\\{1}.fx",
                                    Path.GetDirectoryName(xFileName),
                                    filename),
                                light.Color, light.FlashDuration);
                        }

                        // The effect name is the same base name the FX file was just written
                        // under, and its parameter string is left empty.
                        writer.Write(
                            "<AttachedObject><Effect effectName=\"{0}\" effectParams=\"\"/></AttachedObject>",
                            filename);
                    }
                    // Closes the Attachpoint opened above. An AttachedObject that is none of the
                    // three handled subtypes still produces an empty Attachpoint.
                    writer.Write("</Attachpoint>");
                }
                writer.Write("</FSMakeMdlData>");
                // The caller writes this string's length plus one, to leave room for a terminating
                // zero, and then writes the characters.
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns an array of descriptions of the file type(s)
        /// </summary>
        /// <returns></returns>
        public string[] GetDescription()
        {
            // Entries are positional: index i here matches index i in GetExtension and the
            // subWriterIndex mapping in SetVersion (0 FS2004, 1 FSX, 2 P3Dv2, 3 P3Dv4, 4 P3Dv44).
            return new string[] {
                "FS2004 object X file",
                "FSX object X file",
                "P3D v2 object X file",
                "P3D v4 object X file",
                "P3D v4.4 object X file"
            };
        }

        /// <summary>
        /// Returns the extensions for the file type(s)
        /// </summary>
        /// <returns></returns>
        public string[] GetExtension()
        {
            // There is one extension per description entry and all five versions write .x, so this
            // array's length must stay equal to GetDescription's.
            return new string[] { "x", "x", "x", "x", "x" };
        }

        /// <summary>
        /// Raises a log event
        /// </summary>
        /// <param name="message"></param>
        /// <param name="level"></param>
        private void RaiseLogEvent(string message, EventLogLevel level)
        {
            // The null check skips raising the event when nobody has subscribed; the source is
            // always reported as XWriter, stamped with the current local time.
            if (EventLogMessage != null)
                EventLogMessage(message, "XWriter", DateTime.Now, level);
        }

        /// <summary>
        /// Raises a progress event
        /// </summary>
        /// <param name="progress"></param>
        private void RaiseProgressEvent(double progress)
        {
            // Within this class, progress is reported only as 0.0 at the start and 1.0 at the end
            // of a successful Write.
            if (ProgressMessage != null)
                ProgressMessage(progress, "Writing X");
        }

        /// <summary>
        /// Checks whether options are correct for this class
        /// </summary>
        /// <param name="visualFeedback"></param>
        /// <param name="subWriterIndex"></param>
        /// <returns></returns>
        public bool CheckSettingsCorrectForUsage(bool visualFeedback, int subWriterIndex) { return true; }

        /// <summary>
        /// Returns a dummy triangle with a size of 1.5 so no dome-LOD is visible
        /// </summary>
        /// <param name="obj">The ObjectModel</param>
        private static void AddDummyBox(ObjectModel obj)
        {
            // Adds a new child of the root node built from ObjectCreator.Box(1.5, 1.5, 1.5), with
            // its ambient, diffuse, emissive and specular colours all zero, alpha included. Write
            // calls it only for FSVersion.FS2004 when the bounding radius is under 1.25, and the
            // caller's model keeps the extra part afterwards.
            ModelPart part = new ModelPart();
            Material mat = new Material();
            mat.AmbientColor = new Color(0, 0, 0, 0);
            mat.DiffuseColor = new Color(0, 0, 0, 0);
            mat.EmissiveColor = new Color(0, 0, 0, 0);
            mat.SpecularColor = new Color(0, 0, 0, 0);
            part.Material = mat;
            part.AddTriangles(ObjectCreator.Box(1.5, 1.5, 1.5));
            obj.RootNode.AddChild(part);
        }

        /// <summary>
        /// Replaces all Empty LOD parts by a dummy triangle to prevent warnings in FS9.
        /// </summary>
        /// <param name="objectModel">the obect model.</param>
        private static void ReplaceEmptyLODByTriangle(ObjectModel objectModel)
        {
            // Every part flagged EmptyLOD gets one tiny triangle with legs of 0.01 and all normals
            // pointing +Z, takes the model's first material and loses the flag. After that
            // WriteModelPart writes a real mesh for it instead of skipping it. The model passed in
            // is changed permanently.
            foreach (ModelPart part in objectModel.ModelPartList)
            {
                if (part.EmptyLOD)
                {
                    Triangle tri = new Triangle();
                    tri.Vertices[0] = new Vertex(0, 0, 0);
                    tri.Vertices[0].Normal = new Vector3d(0, 0, 1, Vector3d.VectorType.Vertex);
                    tri.Vertices[1] = new Vertex(0.01, 0, 0);
                    tri.Vertices[1].Normal = new Vector3d(0, 0, 1, Vector3d.VectorType.Vertex);
                    tri.Vertices[2] = new Vertex(0.01, 0.01, 0);
                    tri.Vertices[2].Normal = new Vector3d(0, 0, 1, Vector3d.VectorType.Vertex);
                    part.AddTriangles(new List<Triangle> { tri });
                    // Taking MaterialList[0] requires the model to have at least one material;
                    // with an empty list this index fails.
                    part.Material = objectModel.MaterialList[0];
                    // Clearing the flag is what makes WriteModelPart emit the part; without it the
                    // triangle would be added to the part but never written.
                    part.EmptyLOD = false;
                }
            }
        }

        /// <summary>
        /// Sets the correct version to write from the options dialog
        /// </summary>
        /// <param name="subWriterIndex"></param>
        private void SetVersion(int subWriterIndex)
        {
            // Any index other than 0, 2, 3 or 4, including 1 and negative values, selects
            // FSVersion.FSX.
            if (subWriterIndex == 0)
                xVersion = FSVersion.FS2004;
            else if (subWriterIndex == 2)
                xVersion = FSVersion.P3Dv2;
            else if (subWriterIndex == 3)
                xVersion = FSVersion.P3Dv4;
            else if (subWriterIndex == 4)
                xVersion = FSVersion.P3Dv44;
            else
                xVersion = FSVersion.FSX;
        }

        /// <summary>
        /// Writes a ObjectModel to a X file.
        /// </summary>
        /// <param name="fileName">The name of the file to write</param>
        /// <param name="objectModel">The ObjectModel</param>
        /// <param name="subWriterIndex">from options</param>
        public void Write(string fileName, ObjectModel objectModel, int subWriterIndex)
        {
            // This must come first: every later step, including the empty-LOD and dummy-box
            // adjustments and every material and header choice, branches on xVersion.
            SetVersion(subWriterIndex);

            // A locked target aborts the whole write with only an error log. No progress events
            // are raised and the model is left unchanged.
            if (FileLocked.IsFileLocked(fileName, FileAccess.ReadWrite))
            {
                RaiseLogEvent("The file is in use by another process and can't be written now: " + fileName, EventLogLevel.error);
                return;
            }

            RaiseLogEvent(
                "Starting writing of file " + fileName,
                EventLogLevel.info);
            RaiseProgressEvent(0.0);
            // The output is always a .x next to the requested name, whatever extension was passed:
            // C:\m\obj.mdl becomes C:\m\obj.x. The separator is a hard-coded backslash.
            xFileName = String.Format(@"{0}\{1}.x",
                Path.GetDirectoryName(fileName),
                Path.GetFileNameWithoutExtension(fileName));
            // Overwrites any existing file, because append is false, and writes with
            // Encoding.Default.
            xFile = new StreamWriter(xFileName, false, System.Text.Encoding.Default);
            // Both maps are recreated on each call, so frame numbering restarts at 0 for every
            // file.
            frameNumDict = new Dictionary<SceneGraphNode, int>();
            frameNameDict = new Dictionary<SceneGraphNode, string>();

            //replace Empty LOD with dummy triangle for FSX and later
            if (xVersion != FSVersion.FS2004)
            {
                // This must run before the tree is written so that the filled parts come out as
                // meshes.
                ReplaceEmptyLODByTriangle(objectModel);
            }

            //add dummy triangle for FS2004 if the object is too small
            if (xVersion == FSVersion.FS2004 && objectModel.GetBoundingBox(false).Radius < 1.25)
            {
                // The box is added before the tree is written, so it is emitted as an extra child
                // frame of the root and takes a frame number like any other node.
                AddDummyBox(objectModel);
            }

            // File order: the header with templates, GuidToName, then the MasterScale_1 frame that
            // wraps every node frame and IK chain.
            WriteHeader();
            WriteGUIDandFriendlyName(objectModel);
            // The MasterScale_1 matrix exchanges its second and third rows, swapping the Y and Z
            // axes, and every node frame below is nested inside it.
            xFile.WriteLine("Frame MasterScale_1 {");
            xFile.WriteLine("FrameTransformMatrix {");
            xFile.WriteLine("   1.0, 0.0, 0.0, 0.0,");
            xFile.WriteLine("   0.0, 0.0, 1.0, 0.0,");
            xFile.WriteLine("   0.0, 1.0, 0.0, 0.0,");
            xFile.WriteLine("   0.0, 0.0, 0.0, 1.0;");
            xFile.WriteLine("}");
            xFile.WriteLine("");

            //write dummy triangle, without this the scenery will disappear in FS9
            if (objectModel.ModelPartList.Count == 0)
            {
                // Runs only when the model has no ModelPart at all; the dummy mesh sits directly
                // inside MasterScale_1, ahead of the root node's frame.
                WriteDummyTriangle();
            }

            //write scenegraphnodes
            WriteSceneGraphNode(
                objectModel.RootNode, 
                objectModel.GetNumberOfLODs());

            //write IK chains
            foreach (IKChain ikChain in objectModel.IKChainList)
            {
                // IK chains come after the whole node tree but still inside MasterScale_1. They
                // refer to bones by the same Bone-plus-number names that WriteBone emits.
                WriteIKChain(ikChain);
            }
            // Closes MasterScale_1; the FS2004 AnimationSet below must follow this brace, outside
            // every frame.
            xFile.WriteLine("}");

            //if animation, we write animationset
            if (xVersion == FSVersion.FS2004 &&
                objectModel.HasAnimation(AnimationType.ANY, false))
            {
                // Only FS2004 keeps animation inside the .x; other versions route it to the
                // .xanim. WriteAnimation reads frameNumDict and frameNameDict, so it depends on
                // the tree having been written above.
                xFile.WriteLine("AnimationSet {");
                WriteAnimation(objectModel.RootNode);
                xFile.WriteLine("}");
            }

            // The .x is complete and closed here, before any .xanim work starts; nothing writes to
            // xFile after this point.
            xFile.Close();

            //finally write the xanim if needed
            if (xVersion != FSVersion.FS2004)
            {
                // A .xanim is written when any of these holds: the model has animation, visibility
                // conditions or mouse rectangles; drawcall batching is off; the model has more
                // than one LOD with both batching and its working-LOD option on; or some part has
                // more than 43000 triangles. Otherwise no .xanim is produced.
                if (objectModel.HasAnimation(AnimationType.ANY, false) ||
                    objectModel.HasVisibilityConditions() ||
                    objectModel.HasMouseRectangles() ||
                    !ObjectWriterSettings.Default.DrawcallBatching ||
                    ((objectModel.GetNumberOfLODs() > 1) &&
                     ObjectWriterSettings.Default.DrawcallBatching &&
                     ObjectWriterSettings.Default.DrawcallBatchingWorkingLOD) ||
                     objectModel.HighestTriangleCountPart() > 43000)
                {
                    // The .xanim keeps the .x path with only the extension changed: C:\m\obj.x
                    // gives C:\m\obj.xanim.
                    WriteXANIMFile(Path.ChangeExtension(xFileName, "xanim"), objectModel);
                }
            }

            // This is reached even when WriteXANIMFile returned early because ModelDef.xml was
            // missing, so this finish message can follow that error.
            RaiseLogEvent(
                "Finished writing of file " + fileName,
                EventLogLevel.info);
            RaiseProgressEvent(1.0);
        }

        /// <summary>
        /// Writes animation, only used for FS2004, discarded for FSX,
        /// </summary>
        /// <param name="node">The SceneGraphNode that is animated</param>
        private void WriteAnimation(SceneGraphNode node)
        {
            // Walks the tree in the same depth-first order as WriteSceneGraphNode and writes one
            // Animation block per animation on each animated node. Every node must already be in
            // both frame maps. The translation of GetTransformation(0, true) is passed along and
            // added to each position key.
            if (node.HasAnimation(AnimationType.ANY))
            {
                Transformation transformation = node.GetTransformation(0, true);
                foreach (Animation anim in node.GetAnimations())
                {
                    // Frame number 5 gives the line Animation anim-tick18_5 {.
                    xFile.WriteLine("Animation anim-{1}_{0} {{", frameNumDict[node].ToString(), "tick18");
                    // References the frame by its name in braces, for example {frm_part5}. That
                    // name must match the Frame written for the node exactly, including any _LOD_
                    // suffix, which is why it is read from frameNameDict.
                    xFile.WriteLine("{{{0}}}", frameNameDict[node]);
                    WriteAnimationKeys(anim, transformation.GetTranslation());
                    xFile.WriteLine("}");
                }
            }
            foreach (SceneGraphNode childNode in node.Children)
            {
                WriteAnimation(childNode);
            }
        }

        /// <summary>
        /// Writes animation keys, only used for FS2004
        /// </summary>
        /// <param name="an">The animation itself</param>
        /// <param name="offset">The offset of the node, needed for writing</param>
        private void WriteAnimationKeys(Animation an, Vector3d offset)
        {
            // Writes one AnimationKey block whose type code comes from the first key only: 0 for a
            // quaternion rotation, 2 otherwise, which are the .x codes for rotation and position.
            // The key list must therefore not be empty. Times are truncated to integers by the
            // cast.
            xFile.WriteLine("AnimationKey {");
            xFile.WriteLine("{0};", an.Keys[0].Type == AnimationKey.AnimationKeyType.QUATERNION ? "0" : "2");
            xFile.WriteLine("{0};", an.Keys.Count);
            foreach (AnimationKey key in an.Keys)
            {
                if (key.Type == AnimationKey.AnimationKeyType.QUATERNION)
                {
                    // The last key ends with a closing semicolon to terminate the list; every
                    // earlier key ends with a comma separator.
                    if (key == an.Keys[an.Keys.Count - 1])
                    {
                        // Quaternions are written w first with w negated: w 0.7, x 0.1, y 0, z 0
                        // becomes 4; -0.70000; 0.10000; 0.00000; 0.00000.
                        xFile.WriteLine("{0}; 4; {1}; {2}; {3}; {4};;", 
                            (int)key.Time, (-key.qw).ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            key.qx.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            key.qy.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            key.qz.ToString("0.00000", NumberFormatInfo.InvariantInfo));
                    }
                    else
                    {
                        xFile.WriteLine("{0}; 4; {1}; {2}; {3}; {4};,", 
                            (int)key.Time, (-key.qw).ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            key.qx.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            key.qy.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            key.qz.ToString("0.00000", NumberFormatInfo.InvariantInfo));
                    }
                }
                else
                {
                    // The node offset is added to each translation key, so tx 1.0 with offset.x
                    // 2.5 is written as 3.50000.
                    double tx = key.tx + offset.x;
                    double ty = key.ty + offset.y;
                    double tz = key.tz + offset.z;
                    if (key == an.Keys[an.Keys.Count - 1])
                    {
                        xFile.WriteLine("{0}; 3; {1}; {2}; {3};;;", 
                            (int)key.Time, tx.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            ty.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            tz.ToString("0.00000", NumberFormatInfo.InvariantInfo));
                    }
                    else
                    {
                        xFile.WriteLine("{0}; 3; {1}; {2}; {3};;,", 
                            (int)key.Time, tx.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            ty.ToString("0.00000", NumberFormatInfo.InvariantInfo), 
                            tz.ToString("0.00000", NumberFormatInfo.InvariantInfo));
                    }
                }
            }
            xFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the XANIM file
        /// </summary>
        /// <param name="fileName">The name of the file to write</param>
        /// <param name="obj">The ObjectModel</param>
        private void WriteXANIMFile(string fileName, ObjectModel obj)
        {
            // Lists only the animation names that ModelDef knows and that are not literally
            // unknown, each as one Anim element. Each Anim element holds one AnimStream per
            // matching animation on any node in obj.NodeList. Stream part names use the same
            // nodeNN form as the AnimLinkName in the .x, so the frame numbers from
            // WriteSceneGraphNode must already exist. Without ModelDef.xml the method logs an
            // error and creates no file.
            bool modelDefFound = ModelDef.XMLFound();
            if (!modelDefFound)
            {
                RaiseLogEvent(
                    "Failed to locate ModelDef.xml file, please update the path in the options",
                    EventLogLevel.error);
                return;
            }

            // Overwrites any existing .xanim at this path.
            xanimFile = new StreamWriter(fileName, false);
            xanimFile.WriteLine(
                "<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?>");
            xanimFile.WriteLine("<AnimLib version=\"9.1\">");

            foreach (string animName in obj.GetAnimationNames())
            {
                // In debug mode every animation name is logged, including the names that the
                // ModelDef check below skips.
                if (ObjectWriterSettings.Default.DebugMode)
                {
                    RaiseLogEvent("Processing animation: " + animName, EventLogLevel.info);
                }
                //check whether animation is in ModelDef, if not don't write it!
                if (ModelDef.Instance.FindGUID(animName) != null && animName != "unknown")
                {
                    // The GUID, the type and both type parameters come from ModelDef by name; the
                    // length is the model-wide length of the animation, written with three
                    // decimals in invariant culture.
                    xanimFile.WriteLine(
                        "  <Anim name=\"{0}\" guid=\"{1}\" length=\"{2}\" type=\"{3}\" typeParam=\"{4}\" typeParam2=\"{5}\">",
                        animName,
                        ModelDef.Instance.FindGUID(animName),
                        obj.GetAnimationLength(animName).ToString("0.000", NumberFormatInfo.InvariantInfo),
                        ModelDef.Instance.FindType(animName),
                        ModelDef.Instance.FindTypeParam(animName),
                        ModelDef.Instance.FindTypeParam2(animName));
                    //loop over nodes
                    foreach (SceneGraphNode node in obj.NodeList)
                    {
                        //loop over animations
                        foreach (Animation anim in node.GetAnimations())
                        {
                            //check whether animation is the same type as required
                            if (anim.Name == animName)
                            {
                                // Name and id are the animation type as text and as its integer
                                // value. partName pads the frame number to two digits, so frame 7
                                // gives node07 and frame 123 gives node123.
                                xanimFile.WriteLine(
                                    "    <AnimStream name=\"{0}\" id=\"{1}\" partName=\"{2}\" length=\"{3}\">",
                                        anim.Type,
                                        (int)anim.Type,
                                        "node" + frameNumDict[node].ToString("00"),
                                        anim.Length.ToString("0.000", NumberFormatInfo.InvariantInfo));
                                //write keyframes
                                foreach (AnimationKey key in anim.Keys)
                                {
                                    // Every key writes exactly four data values regardless of its
                                    // type, so key.Data must hold at least four entries.
                                    xanimFile.WriteLine(
                                        "      <Keyframe time=\"{0}\" type=\"{1}\" data=\"{2};{3};{4};{5}\"/>",
                                        key.Time.ToString("0.000", NumberFormatInfo.InvariantInfo),
                                        key.Type,
                                        key.Data[0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                        key.Data[1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                        key.Data[2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                                        key.Data[3].ToString("0.000000", NumberFormatInfo.InvariantInfo)
                                        );
                                }
                                xanimFile.WriteLine("    </AnimStream>");
                            }
                        }
                    }
                    xanimFile.WriteLine("  </Anim>");
                }
            }
            xanimFile.WriteLine("</AnimLib>");
            xanimFile.Close();
        }

        /// <summary>
        /// Returns the name of a node
        /// </summary>
        /// <param name="node">The node to get name from</param>
        /// <param name="numberOfLOD">The number of LODs</param>
        private string GetNodeName(SceneGraphNode node, int numberOfLOD)
        {
            // Frame 4 in a model with three LODs and node.LOD 100 gives frm_part4_LOD_100; with
            // one LOD, or with LOD -1, the name is just frm_part4. The node must already be
            // numbered in frameNumDict.
            string name = "frm_part" + frameNumDict[node].ToString();
            if (numberOfLOD > 1 && node.LOD != -1)
            {
                name += "_LOD_" + node.LOD.ToString();
            }
            return name;
        }

        /// <summary>
        /// Recursive method that writes all nodes of the tree
        /// </summary>
        /// <param name="node">The node to write</param>
        /// <param name="numberOfLOD">The number of LODs</param>
        private void WriteSceneGraphNode(SceneGraphNode node, int numberOfLOD)
        {
            //save number for bone/skinmeshes/animation later
            frameNumDict.Add(node, frameNumDict.Count);

            // The Add above hands out consecutive preorder numbers (root 0, its first child 1, and
            // so on) and throws if the same node object appears twice in the tree. The name is
            // stored here because FS2004 animation looks it up after the whole tree has been
            // written.
            string nodename = GetNodeName(node, numberOfLOD);
            frameNameDict.Add(node, nodename);

            // This Frame's closing brace is written only after all children, so the frame nesting
            // in the .x mirrors the scene graph.
            xFile.WriteLine("Frame {0} {{", nodename);

            //write XML code for visibility, mouse rectangles, attach points and tethers
            if (node.VisibilityCondition != null || node.MouseRectangle != null ||
                node is AttachedObject || (node is ModelPart) && (node as ModelPart).NoCrash)
            {
                // Entered for a node with a visibility condition or mouse rectangle, for any
                // attached object, and for a ModelPart with NoCrash set.
                xFile.WriteLine("PartData {");
                string xmlCode = GetXMLCode(node, frameNumDict[node]);
                // PartData holds a count, the XML's character codes and a terminating 0: a
                // 40-character string writes 41; then 40 byte values and a final 0.
                xFile.WriteLine("{0};", xmlCode.ToCharArray().Length + 1);
                foreach (char c in xmlCode)
                {
                    xFile.Write("{0}, ", (byte)c);
                }
                xFile.Write(" 0;");
                xFile.WriteLine("");
                xFile.WriteLine("}");
            }

            //write the fully qualified transformation
            Matrix matrix = node.GetTransformation(0, true).Matrix;
            // Each output line is one column of matrix.Data (Data[0..3, c]), so the file receives
            // Data transposed.
            xFile.WriteLine("FrameTransformMatrix {");

            //certain nodes need unity matrices because they need to be mapped 1:1
            if (node is AttachedObject &&
                !(node is AttachedPlatform))
            {
                // For attach points other than platforms the second and third lines are swapped
                // (column 2, then column 1), exchanging the Y and Z axes of the written matrix.
                // Platforms and all other nodes use the plain column order below.
                xFile.WriteLine("   {0}, {1}, {2}, {3},",
                    matrix.Data[0, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                xFile.WriteLine("   {0}, {1}, {2}, {3},",
                    matrix.Data[0, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                xFile.WriteLine("   {0}, {1}, {2}, {3},",
                    matrix.Data[0, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                xFile.WriteLine("   {0}, {1}, {2}, {3};",
                    matrix.Data[0, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo));
            }
            else
            {
                xFile.WriteLine("   {0}, {1}, {2}, {3},",
                    matrix.Data[0, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 0].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                xFile.WriteLine("   {0}, {1}, {2}, {3},",
                    matrix.Data[0, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 1].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                xFile.WriteLine("   {0}, {1}, {2}, {3},",
                    matrix.Data[0, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 2].ToString("0.000000", NumberFormatInfo.InvariantInfo));
                xFile.WriteLine("   {0}, {1}, {2}, {3};",
                    matrix.Data[0, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[1, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[2, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    matrix.Data[3, 3].ToString("0.000000", NumberFormatInfo.InvariantInfo));
            }

            xFile.WriteLine("}");
            xFile.WriteLine("");

            // if node is to be animated, we use the animation link element
            if (node.HasAnimation(AnimationType.ANY))
            {
                // Frame 3 gives node03; the .xanim AnimStream partName uses the same string to
                // bind its keys to this frame.
                string linkName = "node" + frameNumDict[node].ToString("00");
                xFile.WriteLine("AnimLinkName {");
                xFile.WriteLine("\"{0}\";", linkName);
                xFile.WriteLine("}");
                xFile.WriteLine("");
            }

            // These tests are independent; each matching one writes its own block inside this
            // frame, before any child frames.
            if (node is ModelPart)
            {
                // The frame number doubles as the mesh and material index, for example Mesh Part3
                // using material mat3.
                WriteModelPart(node as ModelPart, frameNumDict[node]);
            }
            if (node is AttachedObject)
            {
                WriteAttachedObject(node as AttachedObject, frameNumDict[node]);
            }
            if (node is Bone)
            {
                WriteBone(node as Bone);
            }
            foreach (SceneGraphNode childNode in node.Children)
            {
                WriteSceneGraphNode(childNode, numberOfLOD);
            }
            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes a bone and its joint constraints
        /// </summary>
        /// <param name="bone"></param>
        private void WriteBone(Bone bone)
        {
            // The BoneInfo name, Bone plus the bone's index, is the key that skin weights and IK
            // chains use to refer to this bone. Joint constraints are optional and follow a fixed
            // order: X, Y and Z rotation, then X, Y and Z translation.
            xFile.WriteLine("BoneInfo {");
            xFile.WriteLine("   \"Bone{0}\" ;", bone.Index);
            xFile.WriteLine("}");
            xFile.WriteLine("");
            if (bone.IKConstraints != null)
            {
                xFile.WriteLine("JointConstraint {");
                WriteJointConstraintLine(bone.IKConstraints.XRot);
                WriteJointConstraintLine(bone.IKConstraints.YRot);
                WriteJointConstraintLine(bone.IKConstraints.ZRot);
                WriteJointConstraintLine(bone.IKConstraints.XTrans);
                WriteJointConstraintLine(bone.IKConstraints.YTrans);
                WriteJointConstraintLine(bone.IKConstraints.ZTrans);
                xFile.WriteLine("}");
                xFile.WriteLine("");
            }
        }

        /// <summary>
        /// Writes a joint constraint
        /// </summary>
        /// <param name="constraint"></param>
        private void WriteJointConstraintLine(IKJointConstraint constraint)
        {
            // Each line holds the active flag, the limited flag, the upper limit and the lower
            // limit; flags are 1 or 0 and limits have five decimals, for example 1, 1, 45.00000,
            // -45.00000;.
            xFile.WriteLine("   {0}, {1}, {2}, {3};",
                (constraint.Active ? 1 : 0),
                (constraint.Limited ? 1 : 0),
                constraint.UpperLimit.ToString("0.00000", NumberFormatInfo.InvariantInfo),
                constraint.LowerLimit.ToString("0.00000", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Writes an IK chain, which is not used by FS but allows reproduction of
        /// the chain inside the scenegraph
        /// </summary>
        /// <param name="chain"></param>
        private void WriteIKChain(IKChain chain)
        {
            // The chain name serves both as the block identifier and as its first string; the
            // start and end bones become Bone plus their numbers, matching the BoneInfo names.
            xFile.WriteLine("IKChain {0} {{", chain.Name);
            xFile.WriteLine("   \"{0}\";", chain.Name);
            xFile.WriteLine("   \"Bone{0}\";", chain.StartBone);
            xFile.WriteLine("   \"Bone{0}\";", chain.EndBone);
            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes a dummy triangle with transparent material.
        /// </summary>
        private void WriteDummyTriangle()
        {
            // Builds a throwaway part from ObjectCreator.SimpleTriangle with zero diffuse and
            // ONE/ZERO blending, and writes it as Mesh dummy. Its material index 20480 gives the
            // material name mat20480. WriteMaterial also closes the MeshMaterialList that
            // WriteMaterialList leaves open.
            ModelPart p = new ModelPart();
            p.AddTriangles(new List<Triangle> { ObjectCreator.SimpleTriangle() });
            Material m = new Material();
            m.DiffuseColor = new Color(0, 0, 0, 0);
            m.SourceBlend = Material.EBlend.ONE;
            m.DestinationBlend = Material.EBlend.ZERO;

            xFile.WriteLine("Mesh dummy {");
            WriteVertices(p);
            WriteFaces(p);
            WriteMaterialList(p);
            WriteMaterial(m, 20480);
            WriteNormals(p);
            xFile.WriteLine("");
            xFile.WriteLine("}");
        }

        /// <summary>
        /// Writes a simple triangle for an attached object.
        /// </summary>
        private void WriteAttachedObject(AttachedObject ao, int index)
        {
            // Every attached object gets a placeholder mesh inside its frame: platforms use their
            // own TriangleList, and all others one simple triangle. The material is a default
            // Material whose index is the frame number plus 10240, so frame 4 is named mat10244.
            bool attachedPlatform = ao is AttachedPlatform;
            ModelPart part = new ModelPart();
            Material material;
            if (attachedPlatform)
            {
                AttachedPlatform platform = ao as AttachedPlatform;
                part.AddTriangles(platform.TriangleList);
            }
            else
            {
                part.AddTriangles(new List<Triangle> { ObjectCreator.SimpleTriangle() });
            }

            material = new Material();

            string name = !String.IsNullOrEmpty(ao.Name) ? ao.Name : "attachpoint" + index;
            // Backquotes and single quotes are replaced with "_" in the mesh name. A null or
            // empty ao.Name falls back to "attachpoint" plus the frame number.
            name = name.Replace('`', '_');
            name = name.Replace('\'', '_');

            xFile.WriteLine("Mesh {0} {{", name);
            WriteVertices(part);
            WriteFaces(part);
            WriteMaterialList(part);
            WriteMaterial(material, index + 10240);
            WriteNormals(part);
            xFile.WriteLine("");
            xFile.WriteLine("}");
        }

        /// <summary>
        /// Writes the faces of a ModelPart, always uses 3 vertices/triangle
        /// </summary>
        /// <param name="p"></param>
        private void WriteFaces(ModelPart p)
        {
            // Each triangle is written with its indices reversed (third, second, first), which
            // flips the winding. Indices [0,1,2,3,4,5] give 3; 2, 1, 0;, and then 3; 5, 4, 3;;
            // with the extra semicolon ending the list. An empty index array writes only 0;.
            uint[] indexArray = ((MeshPart)p).IndexArray;
            int numberOfTris = indexArray.Length / 3;
            xFile.WriteLine("{0};", numberOfTris);
            for (int i = 0; i < numberOfTris; i++)
            {
                xFile.WriteLine("3; {0}, {1}, {2};{3}",
                    indexArray[3 * i + 2],
                    indexArray[3 * i + 1],
                    indexArray[3 * i],
                    i == numberOfTris - 1 ? ";" : ",");
            }
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the GUID and the friendly name
        /// </summary>
        /// <param name="objectModel"></param>
        private void WriteGUIDandFriendlyName(ObjectModel objectModel)
        {
            xFile.WriteLine("GuidToName {");
            // An empty GUID is replaced by a new random one and stored back on the model, so the
            // caller's model keeps it after Write.
            if (objectModel.GUID == Guid.Empty)
            {
                objectModel.GUID = Guid.NewGuid();
            }
            // The GUID is written in its hyphenated form wrapped in braces, inside quotes.
            xFile.WriteLine("   \"{{{0}}}\";", objectModel.GUID.ToString());
            xFile.WriteLine(String.Format("   \"{0}\";", objectModel.Name));
            xFile.WriteLine("}");
            xFile.Write("");
        }

        /// <summary>
        /// Writes the X header
        /// </summary>
        private void WriteHeader()
        {
            // xof 0302txt 0032 is the .x signature: format version 3.2, text encoding, 32-bit
            // floats.
            xFile.WriteLine("xof 0302txt 0032");
            xFile.WriteLine("");
            xFile.WriteLine("// Direct3D X file written by ModelConverterX");
            // The date and time use the current culture's short formats.
            xFile.WriteLine("// {0} {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
            xFile.WriteLine("");

            // The template text comes from a resource. For P3Dv4 and P3Dv44 every FS10Material in
            // it is renamed P3DMaterial, which must match the block name WriteMaterial picks under
            // the same condition.
            string xHeader = FSUtilsResource.XHeaderTemplate;
            if (xVersion == FSVersion.P3Dv4 || xVersion == FSVersion.P3Dv44)
            {
                xHeader = xHeader.Replace("FS10Material", "P3DMaterial");
            }
            xFile.WriteLine(xHeader);
        }

        /// <summary>
        /// Writes a Material
        /// </summary>
        /// <param name="mat">The Material</param>
        /// <param name="index">index used for FS2004</param>
        private void WriteMaterial(Material mat, int index)
        {
            // Writes a standard Material block (face colour, power, specular, emissive and texture
            // names) and nests inside it an extended block, FS10Material or P3DMaterial, holding
            // the full set of settings. Its closing braces also end the MeshMaterialList, so it
            // must follow WriteMaterialList directly.
            bool onlyWriteTextureName = ObjectWriterSettings.Default.OnlyWriteTextureName;
            Color diffuseColor = mat.DiffuseColor;
            Color specularColor = mat.SpecularColor;
            Color emissiveColor = mat.EmissiveColor;
            string materialNameModifier = String.Empty;

            // FS2004 encodes double-siding and zbias in the material name instead: a double-sided
            // material with ZBias 2 at index 5 becomes Material ds_zbias_2_mat5.
            if (xVersion == FSVersion.FS2004 && mat.DoubleSided)
            {
                materialNameModifier += "ds_";
            }
            if (xVersion == FSVersion.FS2004 && mat.ZBias > 0)
            {
                materialNameModifier += string.Format("zbias_{0}_", mat.ZBias);
            }
            xFile.WriteLine("Material {1}mat{0} {{", index, materialNameModifier);
            xFile.WriteLine("  {0}; {1}; {2}; {3};;", 
                diffuseColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            // The specular power in the standard block is fixed at 0; the real SpecularPower goes
            // in the extended block.
            xFile.WriteLine("  0.000000;");
            xFile.WriteLine("  {0}; {1}; {2};;", 
                specularColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                specularColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                specularColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            // A null emissive colour is written as black.
            if (emissiveColor != null)
            {
                xFile.WriteLine("  {0}; {1}; {2};;", 
                    emissiveColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    emissiveColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                    emissiveColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            }
            else
            {
                xFile.WriteLine("  0.000; 0.000; 0.000;;");
            }

            // The diffuse texture is written twice here, as TextureFileName and as
            // DiffuseTextureFileName, and a third time inside the extended block.
            if (mat.DiffuseTexture != string.Empty)
            {
                xFile.WriteLine("  TextureFileName {");
                xFile.WriteLine("     \"{0}\";",
                    ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                xFile.WriteLine("  }");
                xFile.WriteLine("  DiffuseTextureFileName  {");
                xFile.WriteLine("     \"{0}\";",
                    ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                xFile.WriteLine("  }");
            }
            if (mat.EmissiveTexture != string.Empty)
            {
                // FS2004 takes the emissive map under the name AmbientTextureFileName.
                if (xVersion == FSVersion.FS2004)
                {
                    xFile.WriteLine("  AmbientTextureFileName  {");
                }
                else
                {
                    xFile.WriteLine("  EmissiveTextureFileName  {");
                }
                xFile.WriteLine("     \"{0}\";",
                    ProcessTextureName(mat.EmissiveTexture, onlyWriteTextureName));
                xFile.WriteLine("  }");
            }
            if (mat.EnvironmentTexture != string.Empty)
            {
                xFile.WriteLine("  ReflectionTextureFileName  {");
                xFile.WriteLine("     \"{0}\";",
                    ProcessTextureName(mat.EnvironmentTexture, onlyWriteTextureName));
                xFile.WriteLine("  }");
            }

            //write ASOBO_material
            bool p3d = xVersion == FSVersion.P3Dv4 || xVersion == FSVersion.P3Dv44;
            // This must agree with the header template: P3Dv4 and P3Dv44 use P3DMaterial, and
            // every other version uses FS10Material.
            xFile.WriteLine("  {0} {{", p3d ? "P3DMaterial" : "FS10Material");
            xFile.WriteLine("    {0}; {1}; {2}; {3};;", 
                diffuseColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    {0}; {1}; {2};;", 
                specularColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                specularColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                specularColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    {0};", mat.SpecularPower.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    {0}; {1};", mat.DetailMapScale.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo),
                mat.BumpMapScale.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    {0};", mat.ReflectionScale.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    {0};", mat.UseGlobalEnvironmentMap ? 1 : 0);
            xFile.WriteLine("    {0};", mat.BlendEnvironmentByInverseDiffuseAlpha ? 1 : 0);
            xFile.WriteLine("    {0};", mat.BlendEnvironmentBySpecularAlpha ? 1 : 0);
            xFile.WriteLine("    {0}; {1}; {2};", mat.FresnelDiffuse ? 1 : 0,
                mat.FresnelSpecular ? 1 : 0, mat.FresnelReflection ? 1 : 0);
            xFile.WriteLine("    {0}; {1}; {2};", mat.Precipitation ? 1 : 0,
                mat.ApplyPrecipitationOffset ? 1 : 0, 
                mat.PrecipitationOffset.ToString("0.000",
                    NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    {0};", mat.SpecularMapPowerScale.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            // Blend modes are written as their enum names in quotes, for example "ONE"; "ZERO";.
            xFile.WriteLine("    \"{0}\"; \"{1}\";", mat.SourceBlend, mat.DestinationBlend);

            xFile.WriteLine("    BlendDiffuseByBaseAlpha  {");
            xFile.WriteLine("      {0};", mat.BlendDiffuseByDiffuseAlpha ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    BlendDiffuseByInverseSpecularMapAlpha  {");
            xFile.WriteLine("      {0};", mat.BlendDiffuseByInverseSpecularAlpha ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    AllowBloom  {");
            xFile.WriteLine("      {0};", mat.AllowBloom ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    BloomData {");
            xFile.WriteLine("      {0};", mat.BloomMaterialByCopying ? 1 : 0);
            xFile.WriteLine("      {0};", mat.BloomMaterialModulatingByAlpha ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    SpecularBloomFloor  {");
            xFile.WriteLine("      {0};", mat.SpecularBloomFloor.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    EmissiveData  {");
            xFile.WriteLine("      \"{0}\";", mat.EmissiveMode);
            xFile.WriteLine("    }");
            xFile.WriteLine("    AlphaData  {");
            xFile.WriteLine("      {0};", mat.ZTestAlpha ? 1 : 0);
            xFile.WriteLine("      {0};", mat.AlphaTestThreshold.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("      \"{0}\";", mat.AlphaTestFunction);
            xFile.WriteLine("      {0};", mat.SetFinalAlphaRender ? 1 : 0);
            xFile.WriteLine("      {0};", mat.AlphaFinalMultiply.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    ZBiasOverride  {");
            // ZBias is written here and again in ZBiasValue below, both with six decimals.
            xFile.WriteLine("      {0};", mat.ZBias.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    EnhancedParameters  {");
            xFile.WriteLine("      {0};", mat.AssumeVerticalNormal ? 1 : 0);
            xFile.WriteLine("      {0};", mat.ZWriteAlpha ? 1 : 0);
            xFile.WriteLine("      {0};", mat.NoZWrite ? 1 : 0);
            xFile.WriteLine("      {0};", mat.VolumeShadow ? 1 : 0);
            xFile.WriteLine("      {0};", mat.NoShadow ? 1 : 0);
            xFile.WriteLine("      {0};", mat.PrelitVertices ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    BaseMaterialSkin {");
            xFile.WriteLine("      {0};", mat.SkinnedMesh ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    DoubleSidedMaterial {");
            xFile.WriteLine("      {0};", mat.DoubleSided ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    BlendConstantSetting {");
            xFile.WriteLine("      {0};", mat.BlendConstant ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    ForceTextureAddressWrapSetting {");
            xFile.WriteLine("      {0};", mat.ForceTextureWrap ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    ForceTextureAddressClampSetting {");
            xFile.WriteLine("      {0};", mat.ForceTextureClamp ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    ZBiasValue {");
            xFile.WriteLine("      {0};", mat.ZBias.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    BaseMaterialSpecular {");
            // This flag is inverted: NoBaseMaterialSpecular true writes 0, and false writes 1.
            xFile.WriteLine("      {0};", (mat.NoBaseMaterialSpecular ? 0 : 1));
            xFile.WriteLine("    }");
            xFile.WriteLine("    NoSpecularBloom {");
            xFile.WriteLine("      {0};", mat.NoSpecularBloom ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    EmissiveBloom {");
            xFile.WriteLine("      {0};", mat.AllowEmissiveBloom ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    AmbientLightScale  {");
            xFile.WriteLine("      {0};", mat.AmbientLightScale.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");

            // The texture names are repeated inside the extended block, together with the bump,
            // detail, specular and fresnel maps, which appear only here.
            if (mat.DiffuseTexture != string.Empty)
            {
                xFile.WriteLine("    DiffuseTextureFileName  {");
                xFile.WriteLine("     \"{0}\";",
                    ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                xFile.WriteLine("    }");
            }
            if (mat.EmissiveTexture != string.Empty)
            {
                xFile.WriteLine("     EmissiveTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.EmissiveTexture, onlyWriteTextureName));
                xFile.WriteLine("    }");
            }
            if (mat.EnvironmentTexture != string.Empty)
            {
                xFile.WriteLine("     ReflectionTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.EnvironmentTexture, onlyWriteTextureName));
                xFile.WriteLine("     }");
            }
            if (mat.BumpTexture != string.Empty)
            {
                xFile.WriteLine("     BumpTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.BumpTexture, onlyWriteTextureName));
                xFile.WriteLine("     }");
            }
            if (mat.DetailTexture != string.Empty)
            {
                xFile.WriteLine("     DetailTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.DetailTexture, onlyWriteTextureName));
                xFile.WriteLine("     }");
            }
            if (mat.SpecularTexture != string.Empty)
            {
                xFile.WriteLine("     SpecularTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.SpecularTexture, onlyWriteTextureName));
                xFile.WriteLine("     }");
            }
            if (mat.FresnelTexture != string.Empty)
            {
                xFile.WriteLine("     FresnelTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.FresnelTexture, onlyWriteTextureName));
                xFile.WriteLine("     }");
            }
            // The script text goes inside quotes exactly as stored.
            if (mat.Script.Length > 0)
            {
                xFile.WriteLine("    MaterialScript  {");
                xFile.WriteLine("      \"{0}\";", mat.Script);
                xFile.WriteLine("    }");
            }
            xFile.WriteLine("    TemperatureScale  {");
            xFile.WriteLine("       {0};", mat.TemperatureScale.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            Color detailColor = mat.DetailColor;
            xFile.WriteLine("    DetailColor  {");
            xFile.WriteLine("       {0}; {1}; {2}; {3};;",
                detailColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                detailColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                detailColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                detailColor.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    DetailTextureParameters  {");
            xFile.WriteLine("       {0};", mat.DetailOffsetU.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       {0};", mat.DetailOffsetV.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       {0};", mat.DetailRotation.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       {0};", mat.DetailScaleV.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       \"{0}\";", mat.DetailBlendMode);
            xFile.WriteLine("       {0};", mat.DetailBlendWeight.ToString(
                "0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       {0};", mat.UseDetailAlphaAsBlendMask ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    MaskDiffuseBlendsByDetailBlendMask  {");
            xFile.WriteLine("      {0};", mat.MaskDiffuseBlendsByDetailBlendMask ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    MaskFinalAlphaBlendByDetailBlendMask  {");
            xFile.WriteLine("      {0};", mat.MaskByDetailBlendMask ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    UseEmissiveAlphaAsHeatMap {");
            xFile.WriteLine("      {0};", mat.UseEmissiveMapAlphaAsHeatMap ? 1 : 0);
            xFile.WriteLine("    }");
            xFile.WriteLine("    DiffuseTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.DiffuseUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    SpecularTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.SpecularUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    BumpTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.BumpUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    DetailTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.DetailUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    EmissiveTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.EmissiveUVChannel);
            xFile.WriteLine("    }");

            // These three braces close, in order, the extended block, the Material, and the
            // MeshMaterialList opened by WriteMaterialList.
            xFile.WriteLine("  }");
            xFile.WriteLine("}");

            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes an material for a PBR node
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="index"></param>
        private void WritePBRMaterial(Material mat, int index)
        {
            // Used only for PBR materials when the target is FSVersion.P3Dv44. Writes a
            // PBRMaterial block whose leading values are positional (colour, metallic, smoothness,
            // render mode and so on), followed by optional texture blocks and the UV channels and
            // scales. Like WriteMaterial, it ends by closing the MeshMaterialList that
            // WriteMaterialList left open.
            bool onlyWriteTextureName = ObjectWriterSettings.Default.OnlyWriteTextureName;
            Color diffuseColor = mat.DiffuseColor;
            Color detailColor = mat.DetailColor;
            xFile.WriteLine("PBRMaterial mat{0} {{", index);
            xFile.WriteLine("  {0}; {1}; {2}; {3};;",
                diffuseColor.r.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.g.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.b.ToString("0.000000", NumberFormatInfo.InvariantInfo),
                diffuseColor.a.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("  {0};", mat.Metallic.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("  {0};", mat.Smoothness.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("  \"{0}\";", mat.RenderMode);
            xFile.WriteLine("  {0};", mat.MaskedThreshold.ToString("0.000000",
                NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("  {0};", mat.AlphaToCoverage ? 1 : 0);
            xFile.WriteLine("  {0};", mat.MetallicHasOcclusion ? 1 : 0);
            xFile.WriteLine("  \"{0}\";", mat.SmoothnessSource);
            xFile.WriteLine("  \"{0}\";", mat.EmissiveModePbr);
            xFile.WriteLine("  {0};", mat.AssumeVerticalNormal ? 1 : 0);
            xFile.WriteLine("  {0};", mat.PrelitVertices ? 1 : 0);
            xFile.WriteLine("  {0};", mat.DoubleSided ? 1 : 0);
            xFile.WriteLine("  {0};", mat.ZBias);

            // The diffuse texture is written as the albedo map, BumpTexture as the normal map, and
            // MetalSmoothAOTexture as the metallic map.
            if (mat.DiffuseTexture != string.Empty)
            {
                xFile.WriteLine("    AlbedoTextureFileName  {");
                xFile.WriteLine("     \"{0}\";",
                    ProcessTextureName(mat.DiffuseTexture, onlyWriteTextureName));
                xFile.WriteLine("    }");
            }
            if (mat.MetalSmoothAOTexture != string.Empty)
            {
                xFile.WriteLine("     MetallicTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.MetalSmoothAOTexture, onlyWriteTextureName));
                xFile.WriteLine("    }");
            }
            if (mat.BumpTexture != string.Empty)
            {
                xFile.WriteLine("     NormalTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.BumpTexture, onlyWriteTextureName));
                xFile.WriteLine("     }");
            }
            if (mat.EmissiveTexture != string.Empty)
            {
                xFile.WriteLine("     EmissiveTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.EmissiveTexture, onlyWriteTextureName));
                xFile.WriteLine("    }");
            }
            if (mat.DetailTexture != string.Empty)
            {
                xFile.WriteLine("     DetailTextureFileName  {");
                xFile.WriteLine("      \"{0}\";",
                    ProcessTextureName(mat.DetailTexture, onlyWriteTextureName));
                xFile.WriteLine("    }");
            }
            if (mat.Script.Length > 0)
            {
                xFile.WriteLine("    MaterialScript  {");
                xFile.WriteLine("      \"{0}\";", mat.Script);
                xFile.WriteLine("    }");
            }

            // UV channels are written even when the matching texture block above was left out.
            xFile.WriteLine("    AlbedoTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.DiffuseUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    MetallicTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.MetallicUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    NormalTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.BumpUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    EmissiveTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.EmissiveUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    DetailTextureUVChannel  {");
            xFile.WriteLine("       {0};", mat.DetailUVChannel);
            xFile.WriteLine("    }");
            xFile.WriteLine("    NormalTextureScale  {");
            xFile.WriteLine("       {0};", mat.NormalScaleX.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       {0};", mat.NormalScaleY.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    DetailTextureScale  {");
            xFile.WriteLine("       {0};", mat.DetailScaleX.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("       {0};", mat.DetailScaleY.ToString("0.000000", NumberFormatInfo.InvariantInfo));
            xFile.WriteLine("    }");
            xFile.WriteLine("    MetallicHasReflectance {");
            xFile.WriteLine("       {0};", mat.MetallicHasReflectance ? 1 : 0);
            xFile.WriteLine("    }");

            // The first brace closes PBRMaterial and the second closes the MeshMaterialList.
            xFile.WriteLine("}");
            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Only writes the texturename of a texture if the appropriate option was set
        /// </summary>
        /// <param name="tex"></param>
        /// <param name="onlyWriteName"></param>
        /// <returns></returns>
        private static string ProcessTextureName(string tex, bool onlyWriteName)
        {
            // With onlyWriteName the directory is dropped; backslashes are then doubled for the
            // quoted .x string. C:\tex\a.dds gives C:\\tex\\a.dds, or just a.dds when
            // onlyWriteName is set.
            if (onlyWriteName)
            {
                tex = Path.GetFileName(tex);
            }
            return tex.Replace("\\", "\\\\");
        }

        /// <summary>
        /// Writes the materiallist, with each triangle having the same material.
        /// </summary>
        /// <param name="p"></param>
        private void WriteMaterialList(ModelPart p)
        {
            // Declares one material and gives every face index 0, so two triangles write 1;, 2;,
            // 0, and 0;. The block is left open, and the WriteMaterial or WritePBRMaterial call
            // that follows closes it.
            uint[] indexArray = ((MeshPart)p).IndexArray;
            int numberOfTris = indexArray.Length / 3;
            xFile.WriteLine("MeshMaterialList {");
            xFile.WriteLine("1;");
            xFile.WriteLine("{0};", numberOfTris);
            for (int i = 0; i < numberOfTris; i++)
            {
                if (i == numberOfTris - 1)
                    xFile.WriteLine("0;");
                else
                    xFile.WriteLine("0,");
            }
        }

        /// <summary>
        /// Writes a ModelPart
        /// </summary>
        /// <param name="p"></param>
        /// <param name="index"></param>
        private void WriteModelPart(ModelPart p, int index)
        {
            // A part still flagged EmptyLOD gets no Mesh block, though its Frame is still written;
            // for versions other than FS2004, Write fills such parts before this point.
            if (!p.EmptyLOD)
            {
                // Order inside the mesh: vertices and faces, normals, then the material list and
                // material, texture coordinates, the second coordinate set and skin weights.
                xFile.WriteLine("Mesh Part{0} {{", index);
                WriteVertices(p);
                WriteFaces(p);
                WriteNormals(p);
                // Without a material, none of the material, texture coordinate or skin blocks are
                // written.
                if (p.Material != null)
                {
                    WriteMaterialList(p);
                    // A PBR material gets a PBRMaterial block only for P3Dv44; for any other
                    // version a warning is logged and the material is written as a standard one.
                    if (p.Material.IsPBRMaterial && xVersion == FSVersion.P3Dv44)
                    {
                        WritePBRMaterial(p.Material, index);
                    }
                    else
                    {
                        if (p.Material.IsPBRMaterial)
                        {
                            RaiseLogEvent(string.Format("Material {0} is a PBR material, this is only supported for P3D v4.4", p.Material.DisplayName), EventLogLevel.warning);
                        }
                        WriteMaterial(p.Material, index);
                    }
                    // Texture coordinates are written only when the material has textures, and the
                    // second set also needs HasTexCoor2.
                    if (p.Material.HasTextures())
                    {
                        WriteTextureCoordinates(p);
                        if (p.HasTexCoor2)
                        {
                            WriteTextureCoordinates2(p);
                        }
                    }
                    // Skin weights need a skinned or PBR material and bone weights on the part.
                    if (p.Material.SkinnedMesh || p.Material.IsPBRMaterial)
                    {
                        if (p.HasBoneWeights)
                        {
                            WriteSkinWeights(p);
                        }
                    }
                }
                xFile.WriteLine("}");
                xFile.WriteLine("");
            }
        }

        /// <summary>
        /// Writes per vertex normals and triangles, assume vertical normals are taken into account.
        /// </summary>
        /// <param name="p"></param>
        private void WriteNormals(ModelPart p)
        {
            // Writes one normal per entry in NormalArray, then repeats the face list in the same
            // reversed order as WriteFaces, so each face corner points to the normal with its
            // vertex's index. For FS2004 with AssumeVerticalNormal every normal becomes (0, 0, 1).
            // For FSVersion.FS2004 this reads p.Material, so the material must not be null.
            float[] normalArray = ((MeshPart)p).NormalArray;
            uint[] indexArray = ((MeshPart)p).IndexArray;
            int numberOfNormals = normalArray.Length / 3;
            int numberOfTris = indexArray.Length / 3;
            xFile.WriteLine("MeshNormals {");
            xFile.WriteLine("{0};", numberOfNormals);
            for (int i = 0; i < numberOfNormals; i++)
            {
                if (xVersion == FSVersion.FS2004 && p.Material.AssumeVerticalNormal)
                {
                    xFile.WriteLine("{0}; {1}; {2};{3}",
                        Converter.ToString(0f, false),
                        Converter.ToString(0f, false),
                        Converter.ToString(1f, false),
                        i == numberOfNormals - 1 ? ";" : ",");
                }
                else
                {
                    xFile.WriteLine("{0}; {1}; {2};{3}",
                        Converter.ToString(normalArray[3 * i], false),
                        Converter.ToString(normalArray[3 * i + 1], false),
                        Converter.ToString(normalArray[3 * i + 2], false),
                        i == numberOfNormals - 1 ? ";" : ",");
                }
            }
            xFile.WriteLine("");
            xFile.WriteLine("{0};", numberOfTris);
            for (int i = 0; i < numberOfTris; i++)
            {
                xFile.WriteLine("3; {0}, {1}, {2};{3}",
                    indexArray[3 * i + 2],
                    indexArray[3 * i + 1],
                    indexArray[3 * i],
                    i == numberOfTris - 1 ? ";" : ",");
            }
            xFile.WriteLine("}");
        }

        /// <summary>
        /// Writes skin weights
        /// </summary>
        /// <param name="p"></param>
        private void WriteSkinWeights(ModelPart p)
        {
            // The vertex count is the WeightArray length divided by 4, since each vertex has four
            // weight slots. Each vertex then writes its real weight count and that many bone-name
            // and weight pairs, for example 2; "Bone0", 0.75; "Bone3", 0.25;. The names must match
            // the BoneInfo entries.
            int numberOfVertices = ((MeshPart)p).WeightArray.Length / 4;
            xFile.WriteLine("MeshSkinWeights {");
            xFile.WriteLine("{0};", numberOfVertices);
            for (int vertex = 0; vertex < numberOfVertices; vertex++)
            {
                // The per-vertex count and the bone indices and weights come from the part; only
                // the first numberOfWeights entries of each returned array are written.
                int numberOfWeights = p.NumberOfVertexWeights(vertex);
                xFile.WriteLine("{0};", numberOfWeights);
                int[] indices;
                float[] weights;
                p.GetBoneIndicesWeights(vertex, out indices, out weights);
                for (int i = 0; i < numberOfWeights; i++)
                {
                    xFile.WriteLine("\"Bone{0}\", {1};", indices[i],
                        Converter.ToString(weights[i], false));
                }
            }
            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the texture coordinates
        /// </summary>
        /// <param name="p"></param>
        private void WriteTextureCoordinates(ModelPart p)
        {
            // V is flipped and U passes through unchanged: a stored (0.25, 0.2) is written as
            // 0.25; 0.8.
            float[] texOrdArray = ((MeshPart)p).TextureCoordinateArray;
            int numberOfTexOrds = texOrdArray.Length / 2;
            xFile.WriteLine("MeshTextureCoords {");
            xFile.WriteLine("{0};", numberOfTexOrds);
            for (int i = 0; i < numberOfTexOrds; i++)
            {
                xFile.WriteLine("{0}; {1};{2}",
                    Converter.ToString(texOrdArray[2 * i], false),
                    Converter.ToString(1.0 - texOrdArray[2 * i + 1], false),
                    i == numberOfTexOrds - 1 ? ";" : ",");
            }
            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the 2nd set of texture coordinates
        /// </summary>
        /// <param name="p"></param>
        private void WriteTextureCoordinates2(ModelPart p)
        {
            // Same layout and V flip as the first set, written to a MeshTextureCoords2 block.
            float[] texOrdArray = ((MeshPart)p).TextureCoordinate2Array;
            int numberOfTexOrds = texOrdArray.Length / 2;
            xFile.WriteLine("MeshTextureCoords2 {");
            xFile.WriteLine("{0};", numberOfTexOrds);
            for (int i = 0; i < numberOfTexOrds; i++)
            {
                xFile.WriteLine("{0}; {1};{2}",
                    Converter.ToString(texOrdArray[2 * i], false),
                    Converter.ToString(1.0 - texOrdArray[2 * i + 1], false),
                    i == numberOfTexOrds - 1 ? ";" : ",");
            }
            xFile.WriteLine("}");
            xFile.WriteLine("");
        }

        /// <summary>
        /// Writes the vertices, assumes zbias is taken into account for the vertices
        /// </summary>
        /// <param name="p"></param>
        private void WriteVertices(ModelPart p)
        {
            // Writes only the count and the positions; the caller writes the Mesh header. For
            // FSVersion.FSX only, a material with ZBias above 0 and no VC texture moves each
            // vertex along its normal by ZBias times the ZBiasOffset setting. For example, ZBias
            // 2, offset 0.01 and normal (0, 1, 0) move y from 5 to 5.02. NormalArray must have an
            // entry for every position.
            double zBiasOffset = ObjectWriterSettings.Default.ZBiasOffset;
            float[] vertexArray = ((MeshPart)p).PositionArray;
            float[] normalArray = ((MeshPart)p).NormalArray;
            int numberOfVertices = vertexArray.Length / 3;
            xFile.WriteLine("{0};", numberOfVertices);
            for (int i = 0; i < numberOfVertices; i++)
            {
                double x = vertexArray[3 * i];
                double y = vertexArray[3 * i + 1];
                double z = vertexArray[3 * i + 2];
                if (p.Material != null && p.Material.ZBias > 0.0 &&
                    xVersion == FSVersion.FSX && !p.Material.IsVCTexture())
                {
                    x += p.Material.ZBias * zBiasOffset * normalArray[3 * i];
                    y += p.Material.ZBias * zBiasOffset * normalArray[3 * i + 1];
                    z += p.Material.ZBias * zBiasOffset * normalArray[3 * i + 2];
                }
                xFile.WriteLine("{0}; {1}; {2};{3}",
                    Converter.ToString(x, false),
                    Converter.ToString(y, false),
                    Converter.ToString(z, false),
                    i == numberOfVertices - 1 ? ";" : ",");
            }
            xFile.WriteLine("");
        }
    }
}
