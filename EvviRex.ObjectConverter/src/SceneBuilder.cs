using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Object.Reader;
using System;
using System.Collections.Generic;
using System.IO;

namespace EvviRex.ObjectConverter
{
    /// <summary>
    /// Merges the placed models of several sceneries into one ObjectModel positioned at the mean
    /// location of its placements.
    /// </summary>
    public class SceneBuilder : ITransmitProgressMessage
    {
        private readonly List<string> bglFiles;          //!< BGL files
        private readonly List<Scenery> sceneries;        //!< Sceneries

        /// <summary>
        /// x holds longitude and y latitude; altitude stays 0 because only lon/lat are averaged.
        /// </summary>
        private Vector3D origin;                          //!< Origin of combined scene in lat,long,alt
        private Scenery combinedScenery;                  //!< Holds the combined scene
        private readonly CoordinateConverter coorConv;    //!< Converter from lat,long to position
        private BoundingBox limitBoundingBox;            //!< Bounding box in latitude and longitude
        private bool limitArea;                          //!< True if the objects' placements are filtered by boundingbox in lat and long

        private int placedObjects;                       // Amount of found objects
        private int missingObjects;                      // Amount of missing objects
        private List<Guid> missingGuids;                 // Missing GUID's

        private readonly ObjectReader _allReader;

        // Events
        public event ProgressMessage ProgressMessage;     //!< Fires the ProgeressMessage event with a 0-1 progress and a message in case of something happened

        //! Raises the ProgressMessage event
        private void RaiseProgressEvent(double progress, string message)
        {
            if (ProgressMessage != null)
                ProgressMessage(progress, message);
        }

        public SceneBuilder(ObjectReader allReader)
        {
            _allReader = allReader;
            bglFiles = new List<string>();
            sceneries = new List<Scenery>();
            coorConv = new CoordinateConverter();
            limitArea = false;

            missingGuids = new List<Guid>();
            EventDistributor.Instance.RegisterComponent(this);
        }

        /// <summary>
        /// Unregistration runs only in the finalizer, so the instance stays registered with
        /// EventDistributor until it is garbage collected.
        /// </summary>
        ~SceneBuilder()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public void AddBGLFile(string filename)
        {
            bglFiles.Add(filename);
        }

        public void AddScenery(Scenery scen)
        {
            sceneries.Add(scen);
        }

        /// <summary>
        /// Once set, the limit stays active for every later GenerateScene call.
        /// </summary>
        public void LimitArea(BoundingBox bbox)
        {
            limitArea = true;
            limitBoundingBox = bbox;
        }

        public int PlacedObjects()
        {
            return placedObjects;
        }

        public int MissingObjects()
        {
            return missingObjects;
        }

        public List<Guid> MissingGuids()
        {
            return missingGuids;
        }

        //! Generates the combined scene
        /*!
         * The files read in reverse order, so file first in the list has priority over the other files. This
         * means that the priority is in reverse order of the inserting (AddScenery, AddBGLFile).
         */
        public Scenery GenerateScene(bool roundEarthInput = false, bool roundEarthOutput = false, bool onlyHighestLOD = false)
        {
            // With no BGL files n is 0, but the loop below never runs, so no division by zero
            // occurs.
            double n = Convert.ToDouble(bglFiles.Count);

            RaiseProgressEvent(0.0, "Reading BGL files");
            Scenery allScenery = new Scenery();

            int sceneCount;

            sceneCount = 0;
            // Sceneries added in memory are inserted before the BGL files.
            foreach (Scenery scen in sceneries)
            {
                allScenery.InsertScenery(scen);
            }
            foreach (string bglFile in bglFiles)
            {
                RaiseProgressEvent(sceneCount / n, "Reading BGL files");
                sceneCount++;
                Scenery scen = _allReader.Read(bglFile, null);
                allScenery.InsertScenery(scen);
            }

            // DetermineOrigin calls IncludePlacement, which increments the counters; they are
            // reset below before the real pass.
            DetermineOrigin(allScenery);              // Determine the latitude, longitude and altitude of the world origin
            // Needs the origin, since the combined placement is created at it.
            ConstructCombinedScenery();               // Construct the scenery for the combined scene

            RaiseProgressEvent(0.0, "Constructing scene");
            n = allScenery.PlacementList.Count;          // Determine amount of placements
            sceneCount = 0;                              // Determine progress
            missingObjects = 0;
            placedObjects = 0;
            missingGuids = new List<Guid>();
            ProjectionCorrection pc = new ProjectionCorrection();

            foreach (ObjectPlacement place in allScenery.PlacementList)       // Insert every placement
            {
                RaiseProgressEvent(sceneCount / n, "Constructing scene");
                sceneCount++;

                if (IncludePlacement(allScenery, place))
                {
                    // Cloned because the same model can be placed many times and is altered per
                    // placement.
                    ObjectModel obj = allScenery.GetObjectModel(place).Clone();         // Clone the object to insert it saveral times.
                    if (onlyHighestLOD)
                    {
                        int maxLod = obj.GetHighestLOD();               // Find highest LOD
                        foreach (int lod in obj.GetLods(true))             // Delete every other LOD
                        {
                            if (lod != maxLod)
                            {
                                obj.RemoveLod(lod);
                            }
                        }
                        // After removing the other LODs the one remaining is renumbered to 100.
                        obj.MoveLod(maxLod, 100);                       // Move LOD node to level 1
                    }


                    // A single-item scenery lets ProjectObjectToGeoCentric bend this one model
                    // using its own placement.
                    if (roundEarthInput)           // Round earth procedure: replace flat earth objectModel by an equal round earth one
                    {
                        Scenery rScene = new Scenery();

                        rScene.AddItem(place as ISceneryItem);
                        rScene.AddItem(obj.Clone());

                        pc.ProjectObjectToGeoCentric(rScene, true);
                        obj = rScene.ActiveObjectModel;
                    }

                    AddToCombinedScenery(obj, place);
                }
            }
            // Optimize: remove double joints/bones/locators.
            combinedScenery.ActiveObjectModel.OptimizeSceneGraph(true, false);

            if (roundEarthOutput)     // Round earth output procedure: convert ObjectModel to be georeferenced
            {
                pc.ProjectObjectToGeoCentric(combinedScenery, false);
            }

            // An empty result loses both its placement and its model, so callers must handle a
            // scenery without active items.
            if (combinedScenery.ActiveObjectModel.ModelPartList.Count == 0)     // Remove scenery item if no item is added.
            {
                combinedScenery.RemoveItem(combinedScenery.ActiveObjectPlacement);	// Remove the scenery's placement if there is no objectModel in the combined scenery.
                combinedScenery.RemoveItem(combinedScenery.ActiveObjectModel);		// Remove the scenery's model if resultant ObjectModel has no ModelParts
            }

            RaiseProgressEvent(1.0, "");
            return combinedScenery;
        }

        //! Returns true if the object is placed within limits and is found in one of the BGL files
        private bool IncludePlacement(Scenery scen, ObjectPlacement place)
        {
            if (scen.ContainsObjectModel(place))
            {
                if (limitArea)
                {
                    Vector3D posLL = new Vector3D(place.Longitude, place.Latitude, 0.0);
                    // Coordinates are in longitude/latitude order, matching the bounding box.
                    if (limitBoundingBox.IsInside(posLL))
                    {
                        // Only included placements increase placedObjects; those outside the limit
                        // are counted nowhere.
                        placedObjects++;
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    placedObjects++;
                    return true;
                }
            }
            else
            {
                missingObjects++;
                // Each missing guid is listed once, while missingObjects counts every missing
                // placement.
                if (!missingGuids.Contains(place.GUID))
                    missingGuids.Add(place.GUID);
                return false;
            }
        }

        //! Determine the origin of the scene: latitude, longitude and Altitude
        private void DetermineOrigin(Scenery scen)
        {
            int n = 0;
            Vector3D sum_pos = new Vector3D();

            foreach (ObjectPlacement place in scen.PlacementList)
            {
                if (IncludePlacement(scen, place))
                {
                    Vector3D posLL = new Vector3D(place.Longitude, place.Latitude, 0.0);
                    sum_pos += posLL;
                    n++;
                }
            }
            // If no placement qualifies, n is 0 and the origin comes from dividing by zero.
            origin = sum_pos / n;
        }

        //! Add an 3Dmodel to the combined scenery
        private void AddToCombinedScenery(ObjectModel obj, ObjectPlacement place)
        {
            // Make the attachment points unique
            if (obj.AttachedObjectList.Count > 0)
                obj.MakeAttachpointNamesUnique(combinedScenery.ActiveObjectModel.AttachedObjectList, place);

            // Find the position (x,y,z) of the placement in the combined scenery
            Vector3D srcPosition = new Vector3D(place.Longitude, place.Latitude, place.Altitude);
            // Positions are made relative to the origin, so the combined model's local coordinates
            // stay small near the scene.
            Vector3D dstPosition = coorConv.LatLongWGS84toFlatEarthXYZ(srcPosition, origin);

            // Construct the scenegraphnode to hold the transformation
            Transformation transPos = new Transformation();                // Translation
            // Added first, followed by rotation and scale; the order of TransformItems defines the
            // node transform.
            transPos.SetTranslation(dstPosition);

            Transformation transRot = new Transformation();                // Rotation
            // The heading is negated about Z, since the heading and the model's rotation about Z
            // turn in opposite directions.
            transRot.SetRotation(0, 0, -place.Heading, AxisRotationOrder.ZYX);

            Transformation transScale = new Transformation();              // Scale
            transScale.SetScale(place.Scale);

            SceneGraphNode combinedNode = new SceneGraphNode();
            combinedNode.TransformItems.Add(transPos);
            combinedNode.TransformItems.Add(transRot);
            combinedNode.TransformItems.Add(transScale);

            // The root is cloned so the source model's graph is not reparented or renumbered.
            SceneGraphNode objNode = obj.RootNode.Clone();
            // Renumber the bones of the added model after the bones of the combined scenery.
            if (obj.BoneList.Count > 0 && combinedScenery.ActiveObjectModel.BoneList.Count > 0)
                objNode.ReNumberBones(combinedScenery.ActiveObjectModel.BoneList.Count);

            // The model hangs under the transform node so the placement's transform is applied to
            // it.
            combinedNode.AddChild(objNode);

            combinedScenery.ActiveObjectModel.RootNode.AddChild(combinedNode);    // Add the trans node to root node of combined scenery

            // Attachments move onto the single combined placement because the individual
            // placements are not kept.
            foreach (BglXAttachedObject att in place.AttachedObjects)           // Insert Attachments in combinedPlacement
                combinedScenery.ActiveObjectPlacement.AttachedObjects.Add(att);
        }

        private void ConstructCombinedScenery()
        {
            // The combined model uses Z as its up axis.
            ObjectModel objectModel = new ObjectModel(UpAxis.Z, -999);
            objectModel.Name = "Combined Scene";      // Call it combined_scene
            if (bglFiles.Count > 0)
            {
                // Stored beside the first BGL file; when only in-memory sceneries are used,
                // FilePath is not set.
                objectModel.FilePath = Path.Combine(Path.GetDirectoryName(bglFiles[0]), "combined_scene");
            }
            // ObjectPlacement takes latitude first, so origin.y (latitude) precedes origin.x
            // (longitude).
            ObjectPlacement objectPlacement = new ObjectPlacement(origin.y, origin.x);            // Create placement located at origin (lat,lon)
            // The shared guid links the placement to the combined model.
            objectPlacement.GUID = objectModel.GUID;                                              // Set placement's guid to be the same as the guid of the combined objectmodel.

            combinedScenery = new Scenery();                                            // Construct the combined scenery
            combinedScenery.AddItem(objectModel as ISceneryItem);
            combinedScenery.AddItem(objectPlacement as ISceneryItem);
        }
    }
}
