/*
 * Per-script progress of one tile, from not yet run to finished.
 */
namespace EvviRex.scenProc.BatchRunner
{

    public enum WorkflowTileStatus
    {
        NotRan,
        Processing,
        Done,
        DoneWithError
    }
}
