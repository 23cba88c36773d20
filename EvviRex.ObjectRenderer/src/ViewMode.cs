/*
 * Enumerates a free-rotate mode plus six fixed viewing directions.
 */
namespace EvviRex.ObjectRenderer
{
    public enum ViewMode
    {
        FreeRotate,
        Left,
        Right,
        Front,
        Back,
        Top,
        Bottom
    }
}
