/*
 * Declares a callback taking an ObjectChangeLevel, an ObjectModel, a sender object and a
 * description string.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.Interfaces
{
    public interface ReceiveObjectChanged
    {
        void OnObjectChanged(ObjectChangeLevel level, ObjectModel obj, object sender, string changeDescription);
    }
}
