/*
 * LOD levels 0 to 13; each member's integer value equals its level number.
 */
namespace EvviRex.scenProc.BatchRunner
{
    public enum LodSize
    {
        LOD0,
        LOD1,
        LOD2,
        LOD3,
        LOD4,
        LOD5,
        LOD6,
        LOD7,
        LOD8,
        LOD9,
        LOD10,
        LOD11,
        LOD12,
        LOD13
    }
}
