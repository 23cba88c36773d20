/*
 * Converts between LOD values and switch distances for an ObjectModel from its bounding-box radius
 * and the LODFOV and LODResolution settings. A LOD value maps to the distance radius / atan(lod *
 * FOV * π / (Resolution * 180)). Switch distances are midpoints between that distance and the one
 * for the neighbouring entry of GetLODs(true). GetLOD applies tan to undo this mapping, and the
 * static helpers scale between LOD and size by resolution / 100.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace EvviRex.ObjectModel3D
{
    public class LODCalculator
    {
        private readonly ObjectModel currentObject;

        public LODCalculator(ObjectModel obj)
        {
            currentObject = obj;
        }

        /// <summary>
        /// Midpoint with the previous entry's distance, e.g. own 100 and previous 200 give 150;
        /// without a previous entry the result is ten times the own distance.
        /// </summary>
        public double GetSwitchInDistance(int lod)
        {
            double boundingRadius = currentObject.GetBoundingBox(false).Radius;

            int nextLod = GetPreviousLOD(lod);

            double switchInDistance = boundingRadius/
                                      (Math.Atan(lod*ObjectModel3DSettings.Default.LODFOV*Math.PI/
                                                 ObjectModel3DSettings.Default.LODResolution/180));

            double nextSwitchInDistance = boundingRadius/
                                          (Math.Atan(nextLod*ObjectModel3DSettings.Default.LODFOV*Math.PI/
                                                     ObjectModel3DSettings.Default.LODResolution/180));

            return nextLod == -1
                       ? switchInDistance*10.0
                       : (switchInDistance + nextSwitchInDistance)/2.0;
        }

        /// <summary>
        /// Midpoint with the next entry's distance; without a next entry the LOD never switches
        /// out, giving 0.
        /// </summary>
        public double GetSwitchOutDistance(int lod)
        {
            double boundingRadius = currentObject.GetBoundingBox(false).Radius;

            int nextLod = GetNextLOD(lod);

            double switchOutDistance = boundingRadius/
                                       (Math.Atan(lod*ObjectModel3DSettings.Default.LODFOV*Math.PI/
                                                  ObjectModel3DSettings.Default.LODResolution/180));

            double nextswitchOutDistance = boundingRadius/
                                           (Math.Atan(nextLod*ObjectModel3DSettings.Default.LODFOV*Math.PI/
                                                      ObjectModel3DSettings.Default.LODResolution/180));

            return nextLod == -1 ? 0.0 : (switchOutDistance + nextswitchOutDistance)/2.0;
        }

        /// <summary>
        /// Returns -1 when lod is last or the list has fewer than two entries; a lod missing from a
        /// longer list has index -1 and so gets the first entry.
        /// </summary>
        private int GetNextLOD(int lod)
        {
            List<int> lodList = currentObject.GetLODs(true);
            int index = lodList.IndexOf(lod);
            int nextLOD = -1;
            if (lodList.Count > 1 && index != (lodList.Count - 1))
                nextLOD = lodList[index + 1];
            return nextLOD;
        }

        /// <summary>
        /// Returns -1 when lod is first, missing, or the list has fewer than two entries.
        /// </summary>
        private int GetPreviousLOD(int lod)
        {
            List<int> lodList = currentObject.GetLODs(true);
            int index = lodList.IndexOf(lod);
            int nextLOD = -1;
            if (lodList.Count > 1 && index > 0)
                nextLOD = lodList[index - 1];
            return nextLOD;
        }

        /// <summary>
        /// Uses the midpoint of the two distances and truncates the result toward zero.
        /// </summary>
        public int GetLOD(double switchIn, double switchOut)
        {
            double boundingRadius = currentObject.GetBoundingBox(false).Radius;
            double distance = (switchIn + switchOut)/2.0;
            return
                (int)
                (Math.Tan(boundingRadius/distance)*
                 ObjectModel3DSettings.Default.LODResolution*180/
                 (ObjectModel3DSettings.Default.LODFOV*Math.PI));
        }

        /// <summary>
        /// Size 2 at resolution 1000 gives 20; Convert.ToInt32 rounds halves to even.
        /// </summary>
        public static int MinimumSizeToLOD(double size, double resolution)
        {
            return Convert.ToInt32(size*resolution/100.0);
        }

        /// <summary>
        /// Inverse of MinimumSizeToLOD: 20 at resolution 1000 gives 2.0.
        /// </summary>
        public static double LODToMinimumSize(int lod, double resolution)
        {
            return Convert.ToDouble(lod)*100.0/resolution;
        }
    }
}
