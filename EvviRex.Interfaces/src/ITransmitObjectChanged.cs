/*
 * Event contract announcing object changes, with an enum naming the kind of change, from clearing
 * or a new object to geometry, material, animation or minor updates.
 */
namespace EvviRex.Interfaces
{
    public enum ObjectChangeLevel
    {
        Clear,
        NewObject,
        NewObjectKeepView,
        UndoRedoObjectRestore,
        GeometryChanged,
        MaterialChangedTextureReload,
        MaterialChangedTextureRefresh,
        MaterialChanged,
        AnimationChanged,
        CfgPointChanged,
        MinorChange,
        MaterialHighlightChange,
        ActiveAnimationChange
    }

    public interface ITransmitObjectChanged
    {
        event ObjectChanged ObjectChanged;
    }
}
