/*
 * Turns a lat/lon rectangle into one Job per grid tile and fills each job's user variables from
 * the tile being visited. A grid cell is 90 / 2^LOD degrees high and four thirds of that wide.
 * GenerateAreaJobs stores the current tile in TileX, TileY and TileCenter before it calls
 * GetUserVariable, which reads them, so GetUserVariable only makes sense inside that loop. The two
 * constructors differ in where the ten user variable kinds and the custom attribute texts come
 * from.
 */
using System;
using System.Collections.Generic;
using EvviRex.scenProcBatchRunner;
using EvviRex.Autogen;
using EvviRex.Geometry;

namespace EvviRex.scenProc.BatchRunner
{
    public class JobGenerator
    {
        private const int NUM_USERVAR = 10;

        private string Script { get; }
        private int LOD { get; }
        private UserVariableType[] UserVariables { get; }
        private string[] CustomGroupAttributes { get; }
        private string[] CustomScriptAttributes { get; }

        private double SizeLat { get; set; }
        private double SizeLon { get; set; }
        private int TileX { get; set; }
        private int TileY { get; set; }
        private Vector3D? TileCenter { get; set; }


        /// <summary>
        /// Only the first two user variables are set, and the custom attribute arrays stay full of
        /// nulls, so a Custom kind would yield null.
        /// </summary>
        public JobGenerator(string script, int lod, UserVariableType userVar0, UserVariableType userVar1)
        {
            UserVariables = new UserVariableType[NUM_USERVAR];
            CustomGroupAttributes = new string[6];
            CustomScriptAttributes = new string[3];

            Script = script;
            LOD = lod;
            UserVariables[0] = userVar0;
            UserVariables[1] = userVar1;
            UserVariables[2] = UserVariableType.None;
            UserVariables[3] = UserVariableType.None;
            UserVariables[4] = UserVariableType.None;
            UserVariables[5] = UserVariableType.None;
            UserVariables[6] = UserVariableType.None;
            UserVariables[7] = UserVariableType.None;
            UserVariables[8] = UserVariableType.None;
            UserVariables[9] = UserVariableType.None;
        }

        /// <summary>
        /// Takes all ten kinds from the script and the nine custom attribute strings from the
        /// script and its group.
        /// </summary>
        public JobGenerator(WorkflowScript script, WorkflowGroup group)
        {
            UserVariables = new UserVariableType[NUM_USERVAR];
            CustomGroupAttributes = new string[6];
            CustomScriptAttributes = new string[3];

            Script = script.Script;
            LOD = Convert.ToInt32(script.LODSize);
            UserVariables[0] = script.UserVariable0;
            UserVariables[1] = script.UserVariable1;
            UserVariables[2] = script.UserVariable2;
            UserVariables[3] = script.UserVariable3;
            UserVariables[4] = script.UserVariable4;
            UserVariables[5] = script.UserVariable5;
            UserVariables[6] = script.UserVariable6;
            UserVariables[7] = script.UserVariable7;
            UserVariables[8] = script.UserVariable8;
            UserVariables[9] = script.UserVariable9;

            // Copy custom attributes
            CustomGroupAttributes[0] = group.CustomAttribute1;
            CustomGroupAttributes[1] = group.CustomAttribute2;
            CustomGroupAttributes[2] = group.CustomAttribute3;
            CustomGroupAttributes[3] = group.CustomAttribute4;
            CustomGroupAttributes[4] = group.CustomAttribute5;
            CustomGroupAttributes[5] = group.CustomAttribute6;

            CustomScriptAttributes[0] = script.CustomAttribute1;
            CustomScriptAttributes[1] = script.CustomAttribute2;
            CustomScriptAttributes[2] = script.CustomAttribute3;
        }

        /// <summary>
        /// Example at LOD 5: SizeLat is 2.8125 and SizeLon is 3.75. Latitudes 10 to 12 give minY
        /// floor(3.56) = 3 and maxY ceil(4.27) = 5, so rows 3 and 4. The upper bounds are
        /// exclusive, and rounding outward includes edge tiles that are only partly inside the
        /// rectangle.
        /// </summary>
        public List<Job> GenerateAreaJobs(double minLat, double minLon, double maxLat, double maxLon, bool excludeWater)
        {
            List<Job> newJobs = new List<Job>();
            SizeLat = 90.0 / Math.Pow(2.0, LOD);
            SizeLon = SizeLat * 4.0 / 3.0;
            int minY = Convert.ToInt32(Math.Floor(minLat / SizeLat));
            int maxY = Convert.ToInt32(Math.Ceiling(maxLat / SizeLat));
            int minX = Convert.ToInt32(Math.Floor(minLon / SizeLon));
            int maxX = Convert.ToInt32(Math.Ceiling(maxLon / SizeLon));

            // Only consulted when excludeWater is set.
            WaterMask    waterMask = new WaterMask(LOD);

            for (TileX = minX; TileX < maxX; ++TileX)
            {
                for (TileY = minY; TileY < maxY; ++TileY)
                {
                    // X holds the longitude and Y the latitude of the tile center, which is the
                    // point the water test and the terrain lookups receive.
                    TileCenter = new Vector3D(((double)TileX + 0.5) * SizeLon, ((double)TileY + 0.5) * SizeLat, 0.0);
                    if (!excludeWater || !waterMask.IsWater(TileCenter))
                    {
                        Job newJob = new Job();
                        newJob.Script = Script;
                        // Kinds set to None are skipped, so the list has no gaps; a None in slot 0
                        // shifts later values down. The job's ID stays 0 until BatchRunner queues
                        // it.
                        for (int i = 0; i < NUM_USERVAR; ++i)
                        {
                            if (UserVariables[i] != UserVariableType.None)
                            {
                                newJob.UserVariables.Add(GetUserVariable(UserVariables[i]));
                            }
                        }
                        newJobs.Add(newJob);
                    }
                }
            }

            return newJobs;
        }

        /// <summary>
        /// Maps a variable kind to text by using the enum's numeric value as an offset; anything
        /// outside the listed ranges returns an empty string.
        /// </summary>
        private string GetUserVariable(UserVariableType userVarType)
        {
            // User variables
            if (userVarType == UserVariableType.LODBoundingBox)
            {
                // Gives the tile bounds as minLon;maxLon;minLat;maxLat, formatted with the current
                // culture. For example, TileX 2 and TileY 3 at LOD 5 give 7.5;11.25;8.4375;11.25.
                return $"{TileX * SizeLon};{(TileX + 1) * SizeLon};{TileY * SizeLat};{(TileY + 1) * SizeLat}";
            }
            else if (userVarType >= UserVariableType.LOD0Name && userVarType <= UserVariableType.LOD13Name)
            {
                // The value minus 100 is the level, and the lookup asks for two levels more; for
                // example, a value of 105 queries level 7.
                int lod = Convert.ToInt32(userVarType) - 100;
                return TerrainLod.GetFromCenterCoordinate(TileCenter, lod + 2).Name;
            }
            else if (userVarType >= UserVariableType.QMID0Name && userVarType <= UserVariableType.QMID7Name)
            {
                // The value minus 200 is passed on unchanged as the QMID level.
                int qmid = Convert.ToInt32(userVarType) - 200;
                return TerrainLod.QMIDName(TileCenter, qmid);
            }
            else if (userVarType >= UserVariableType.CustomGroup1 && userVarType <= UserVariableType.CustomGroup6)
            {
                // The index is the value minus NUM_USERVAR; for example, a value of 12 reads
                // CustomGroupAttributes[2].
                int attributeIdx = Convert.ToInt32(userVarType) - NUM_USERVAR;
                return CustomGroupAttributes[attributeIdx];
            }
            else if (userVarType >= UserVariableType.CustomScript1 && userVarType <= UserVariableType.CustomScript3)
            {
                // Same scheme, with an offset of 20 into the three script attributes.
                int attributeIdx = Convert.ToInt32(userVarType) - 20;
                return CustomScriptAttributes[attributeIdx];
            }
            // None
            return string.Empty;
        }

    }
}
