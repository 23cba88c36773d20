/*
 * Kinds of value a script user variable slot can carry. Values are explicit and grouped in bands
 * with gaps between them: 0 and 1, 10 to 15, 20 to 22, 100 to 113 and 200 to 207.
 */
namespace EvviRex.scenProc.BatchRunner
{
    public enum UserVariableType
    {
        None = 0,
        LODBoundingBox = 1,
        CustomGroup1 = 10,
        CustomGroup2 = 11,
        CustomGroup3 = 12,
        CustomGroup4 = 13,
        CustomGroup5 = 14,
        CustomGroup6 = 15,
        CustomScript1 = 20,
        CustomScript2 = 21,
        CustomScript3 = 22,
        /// <summary>
        /// The LOD names sit at 100 plus the matching LodSize value, so LOD10Name is 110 while
        /// LodSize.LOD10 is 10.
        /// </summary>
        LOD0Name = 100,
        LOD1Name = 101,
        LOD2Name = 102,
        LOD3Name = 103,
        LOD4Name = 104,
        LOD5Name = 105,
        LOD6Name = 106,
        LOD7Name = 107,
        LOD8Name = 108,
        LOD9Name = 109,
        LOD10Name = 110,
        LOD11Name = 111,
        LOD12Name = 112,
        LOD13Name = 113,
        QMID0Name = 200,
        QMID1Name = 201,
        QMID2Name = 202,
        QMID3Name = 203,
        QMID4Name = 204,
        QMID5Name = 205,
        QMID6Name = 206,
        QMID7Name = 207
    }
}
