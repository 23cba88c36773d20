/*
 * Contract holding on/off state for each animation and for each visibility condition name, with a
 * Clear method.
 */
namespace EvviRex.Interfaces
{
    public interface IRendererState
    {
        void SetAnimationState(IAnimation animation, bool active);
        bool GetAnimationState(IAnimation animation);

        void SetVisibilityConditionState(string visibilityCondition, bool shown);
        bool GetVisibilityConditionState(string visibilityCondition);

        void Clear();
    }
}
