/*
 * Broadcasts a change to the loaded object with its ObjectChangeLevel, the object itself, the
 * sender and a text description; since obj is dynamic, member access on it is bound only at run
 * time.
 */
namespace EvviRex.Interfaces.Events
{
    public delegate void ObjectChanged(ObjectChangeLevel level, dynamic obj, object sender, string changeDescription);

    public interface IReceiveObjectChanged
    {
        public void OnObjectChanged(ObjectChangeLevel level, dynamic obj, object sender, string changeDescription);
    }

    public interface ITransmitObjectChanged
    {
        public event ObjectChanged ObjectChanged;
    }

    /// <summary>
    /// Members are unnumbered, so Clear is 0 and also the default value of this enum; inserting a
    /// member anywhere but the end renumbers every later one.
    /// </summary>
    public enum ObjectChangeLevel
    {
        Clear,
        NewObject,
        NewObjectKeepTextureCache,
        NewObjectKeepView,
        UndoRedoObjectRestore,
        GeometryChanged,
        MaterialChangedTextureReload,
        MaterialChangedTextureRefresh,
        MaterialChanged,
        AnimationChanged,
        CfgPointChanged,
        MinorChange,
        MinorChangeNoUndo,
        MaterialHighlightChange,
        ActiveAnimationChange, // Calls animation state change even if the animation state of all animations is 0
    }
}
