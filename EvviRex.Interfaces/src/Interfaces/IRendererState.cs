/*
 * Exposes an active flag per IAnimation and a shown flag per visibility condition string, each set
 * and read through paired methods, plus Clear.
 */
namespace EvviRex.Interfaces.Interfaces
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
