/*
 * Moves an object's geometry between flat-earth and round-earth positions around the active
 * object's first placement, and records the applied modes as tags on the object. ApplyCorrection
 * first requires a placement. SetObjectAndTransformations then caches the model, placement, origin
 * and heading rotations in fields that CalculateDelta reads. Each Correct method walks one kind of
 * content, sets _transformation to the node's total transformation before every CalculateDelta
 * call, and adds the returned offset. Flat to round passes reverse false, and round to flat passes
 * true.
 */
using EvviRex.Coordinates;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using System.Linq;
using System.Windows.Forms;

namespace EvviRex.Object.Processor
{
    public class ProjectionCorrection
    {
        /// <summary>
        /// Convert from flat-earth to round-earth or vice-versa
        /// </summary>
        public void ApplyCorrection(Scenery scenery, ProjectionCorrectionMode geometryMode, ProjectionCorrectionModeAttachedObject attachedObjectMode)
        {
            // Without a placement there is no origin for the conversions, so nothing is changed
            // and no tag is written.
            if (!IsPositionSet(scenery))
                return;

            // Must run before any Correct method, since CalculateDelta reads the origin, placement
            // and heading rotations stored here.
            SetObjectAndTransformations(scenery);

            switch (geometryMode)
            {
                case ProjectionCorrectionMode.FlatToRound:
                    // Model parts, animations and platforms all take the same direction; animated
                    // parts are skipped by CorrectModelParts and moved through their keys in
                    // CorrectAnimations.
                    CorrectModelParts(false);
                    CorrectAnimations(false);
                    CorrectAttachedPlatforms(false);
                    break;
                case ProjectionCorrectionMode.RoundToFlat:
                    CorrectModelParts(true);
                    CorrectAnimations(true);
                    CorrectAttachedPlatforms(true);
                    break;
                case ProjectionCorrectionMode.None:
                    break;
                default:
                    break;
            }

            // Attached objects take their own mode, and the Xy variants move them only
            // horizontally.
            switch (attachedObjectMode)
            {
                case ProjectionCorrectionModeAttachedObject.FlatToRound:
                    CorrectAttachedObjects(false, false);
                    break;
                case ProjectionCorrectionModeAttachedObject.FlatToRoundXy:
                    CorrectAttachedObjects(false, true);
                    break;
                case ProjectionCorrectionModeAttachedObject.RoundToFlat:
                    CorrectAttachedObjects(true, false);
                    break;
                case ProjectionCorrectionModeAttachedObject.RoundToFlatXy:
                    CorrectAttachedObjects(true, true);
                    break;
                case ProjectionCorrectionModeAttachedObject.None:
                    break;
            }

            // Tags are updated even when both modes are None, but a None mode leaves its tag as it
            // is.
            AddCorrectionTag(geometryMode, attachedObjectMode);
        }

        private void AddCorrectionTag(ProjectionCorrectionMode geometryMode, ProjectionCorrectionModeAttachedObject attachedObjectMode)
        {
            AddGeometryModeTag(geometryMode);
            AddAttachedObjectModeTag(attachedObjectMode);
        }

        private void AddAttachedObjectModeTag(ProjectionCorrectionModeAttachedObject attachedObjectMode)
        {
            // Applying the inverse of the stored mode returns attached objects to their untagged
            // state, so the tag is removed. For example, stored FlatToRoundXy followed by
            // RoundToFlatXy clears it, while stored RoundToFlat followed by FlatToRound stores
            // FlatToRound.
            ProjectionCorrectionModeAttachedObject currentTagMode = GetObjectAttachedObjectModeTag(_objectModel);
            bool reducesCorrectionToInitialState =
                currentTagMode == ProjectionCorrectionModeAttachedObject.FlatToRound && attachedObjectMode == ProjectionCorrectionModeAttachedObject.RoundToFlat ||
                currentTagMode == ProjectionCorrectionModeAttachedObject.FlatToRoundXy && attachedObjectMode == ProjectionCorrectionModeAttachedObject.RoundToFlatXy;

            if (reducesCorrectionToInitialState)
                _objectModel.RemoveTag(ObjectTag.ProjectCorrectionAttachedObjects);
            else
            if (attachedObjectMode != ProjectionCorrectionModeAttachedObject.None)
                _objectModel.AddTag(ObjectTag.ProjectCorrectionAttachedObjects, attachedObjectMode.ToString());
        }

        private void AddGeometryModeTag(ProjectionCorrectionMode geometryMode)
        {
            ProjectionCorrectionMode currentTagMode = GetObjectGeometryModeTag(_objectModel);
            // Only FlatToRound followed by RoundToFlat clears the tag; the opposite order writes
            // FlatToRound, and repeating the stored mode writes it again.
            bool reducesCorrectionToInitialState = currentTagMode == ProjectionCorrectionMode.FlatToRound && geometryMode == ProjectionCorrectionMode.RoundToFlat;

            if (reducesCorrectionToInitialState)
                _objectModel.RemoveTag(ObjectTag.ProjectCorrectionGeometry);
            else
            if (geometryMode != ProjectionCorrectionMode.None)
                _objectModel.AddTag(ObjectTag.ProjectCorrectionGeometry, geometryMode.ToString());
        }

        private void SetObjectAndTransformations(Scenery scenery)
        {
            _objectModel = scenery.ActiveObjectModel;
            _objectPlacement = scenery.ActiveObjectModelFirstPlacement;
            // The origin holds longitude in X, latitude in Y and altitude in Z.
            _origin = new Vector3D(_objectPlacement.Longitude, _objectPlacement.Latitude, _objectPlacement.Altitude);

            //// Heading transformation

            _headingTransformation = new Transformation();
            // Rotation about Z by the negative heading; CalculateDelta applies it before
            // converting to lat/long, and applies the opposite rotation afterwards to return to
            // the object's axes.
            _headingTransformation.SetRotation(0, 0, -_objectPlacement.Heading, EvviRex.Geometry.AxisRotationOrder.XYZ_Intrinsic);

            _inverseHeadingTransformation = new Transformation();
            _inverseHeadingTransformation.SetRotation(0, 0, _objectPlacement.Heading, EvviRex.Geometry.AxisRotationOrder.XYZ_Intrinsic);
        }

        private static bool IsPositionSet(Scenery scenery)
        {
            if (scenery.ActiveObjectModelHasPlacement)
                return true;
            else
            {
                // Reports the missing placement with a modal Windows Forms message box before
                // returning false.
                MessageBox.Show("Please make sure the object placement is specified.", Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        private void CorrectAttachedObjects(bool reverse, bool ignoreZ)
        {
            foreach (AttachedObject attachedObject in _objectModel.AttachedObjectList)
            {
                // Uses the attached object's own total transformation, so CalculateDelta sees its
                // position in the root frame.
                _transformation = _objectModel.RootNode.GetTotalTransformation(attachedObject, 0, false, false);
                Vector3D delta = CalculateDelta(attachedObject.Position, reverse);

                // The Xy modes zero the vertical part of the offset, so only the horizontal shift
                // is applied.
                if (ignoreZ)
                    delta.Z = 0.0;

                attachedObject.Position += delta;
            }
        }

        private void CorrectModelParts(bool reverse)
        {
            foreach (ModelPart modelPart in _objectModel.ModelPartList)
            {
                //// Static node don't need any animation transformation
                if (modelPart.IsAnimated(_objectModel.RootNode))
                    continue;
                //// Phase 0: Process points

                _transformation = _objectModel.RootNode.GetTotalTransformation(modelPart, 0, false, false);
                // The offset comes out in the root frame, so it is mapped through the inverse of
                // the parent's total transformation before being added to the vertex.
                Transformation parentInvertedTransformation = _objectModel.RootNode.GetTotalTransformation(modelPart.Parent, 0, false, false);
                parentInvertedTransformation = parentInvertedTransformation.Inverse();
                int numberOfVertices = modelPart.NumberOfVertices;

                for (uint ii = 0; ii < numberOfVertices; ii++)
                {
                    Vector3D position = modelPart.GetPosition(ii);
                    Vector3D delta = CalculateDelta(position, reverse);

                    Vector3D transformedDelta = parentInvertedTransformation.Apply(delta);
                    position += transformedDelta;
                    modelPart.UpdatePosition(ii, position);
                }
            }
        }

        private void CorrectAnimations(bool reverse)
        {
            foreach (SceneGraphNode modelNode in _objectModel.NodeList)
            {
                if (!modelNode.IsAnimated(_objectModel.RootNode))
                    continue;

                // Only animated model parts, or animated nodes whose children are all model parts,
                // have their keys moved.
                if (modelNode is not ModelPart && !modelNode.AllChildModelPart())
                    continue;

                foreach (ITransformItem transformItem in modelNode.TransformItems)
                {
                    if (transformItem is not Animation animation)
                        continue;

                    if (animation.Type != AnimationType.Position)
                        continue;

                    foreach (AnimationKeyTranslation animationKeyTranslation in animation.Keys.OfType<AnimationKeyTranslation>())
                    {
                        // The transformation is taken at the key's own time, so each key is
                        // corrected for where the node is at that moment.
                        _transformation = _objectModel.RootNode.GetTotalTransformation(modelNode, animationKeyTranslation.Time, false, false);
                        Vector3D delta = CalculateDelta(new Vector3D(animationKeyTranslation.X, animationKeyTranslation.Y, animationKeyTranslation.Z), reverse);
                        animationKeyTranslation.Data[0] += delta.X;
                        animationKeyTranslation.Data[1] += delta.Y;
                        // X and Y of the offset are added as they are, while Z is scaled by the
                        // [2,2] entry of the total matrix at that time.
                        animationKeyTranslation.Data[2] += _transformation.Matrix.Data[2, 2] * delta.Z;
                    }
                }
            }
        }

        private void CorrectAttachedPlatforms(bool reverse)
        {
            foreach (AttachedPlatform attachedPlatform in _objectModel.AttachedObjectList.OfType<AttachedPlatform>())
            {
                _transformation = _objectModel.RootNode.GetTotalTransformation(attachedPlatform, 0, false, false);

                // Platform vertices get the offset directly, without the inverse parent
                // transformation used for model part vertices.
                foreach (Triangle triangle in attachedPlatform.TriangleList)
                    foreach (Vertex vertex in triangle.Vertices)
                        vertex.Coor += CalculateDelta(vertex.Coor, reverse);
            }
        }

        private Vector3D CalculateDelta(Vector3D position, bool reverse)
        {
            // Brings the point into the root frame and undoes the heading. It then converts to
            // lat/long/alt about the origin and back with the other projection, restores the
            // heading, and returns the difference from the root-frame point.
            Vector3D totalxyzPosition = _transformation.Apply(position);
            Vector3D headingxyzPosition = _headingTransformation.Apply(totalxyzPosition);

            Vector3D LatLongAltPosition = reverse ?
                _coordinateConverter.RelativeGeoCentricXYZtoLatLongWGS84(headingxyzPosition, _origin) :
                _coordinateConverter.FlatEarthXYZtoLatLongWGS84(headingxyzPosition, _origin);

            // The placement altitude is added to the converter's altitude before converting back
            // to XYZ.
            LatLongAltPosition.Z += _objectPlacement.Altitude;

            Vector3D FinalxyzPosition = reverse ?
                _coordinateConverter.LatLongWGS84toFlatEarthXYZ(LatLongAltPosition, _origin) :
                _coordinateConverter.LatLongWGS84toRelativeGeoCentricXYZ(LatLongAltPosition, _origin);

            Vector3D delta = _inverseHeadingTransformation.Apply(FinalxyzPosition) - totalxyzPosition;
            return delta;
        }

        public static ProjectionCorrectionMode GetObjectGeometryModeTag(ObjectModel objectModel)
        {
            if (!objectModel.HasTag(ObjectTag.ProjectCorrectionGeometry))
                return ProjectionCorrectionMode.None;

            // Reads back the name written with ToString by AddGeometryModeTag; a missing tag means
            // None, and text that is no member name makes Enum.Parse throw.
            return (ProjectionCorrectionMode)Enum.Parse(typeof(ProjectionCorrectionMode), objectModel.GetTag(ObjectTag.ProjectCorrectionGeometry));
        }

        public static ProjectionCorrectionModeAttachedObject GetObjectAttachedObjectModeTag(ObjectModel objectModel)
        {
            if (!objectModel.HasTag(ObjectTag.ProjectCorrectionAttachedObjects))
                return ProjectionCorrectionModeAttachedObject.None;

            return (ProjectionCorrectionModeAttachedObject)Enum.Parse(typeof(ProjectionCorrectionModeAttachedObject), objectModel.GetTag(ObjectTag.ProjectCorrectionAttachedObjects));
        }

        #region Private Member Variables

        private readonly CoordinateConverter _coordinateConverter = new CoordinateConverter();

        /// <summary>
        /// Scratch value, set to the current node's total transformation right before each
        /// CalculateDelta call and read only there.
        /// </summary>
        private Transformation _transformation;
        private Transformation _headingTransformation;
        private Transformation _inverseHeadingTransformation;
        private ObjectModel _objectModel;
        private ObjectPlacement _objectPlacement;
        private Vector3D _origin;
        #endregion
    }
}
