/*
 * Tracks on/off flags for animations and shown/hidden flags for visibility conditions in two
 * dictionaries. A key that was never set reads as true, so everything counts as active and shown
 * until a setter records false. Clear empties both maps, which returns every key to that default.
 */
using EvviRex.Interfaces.Interfaces;
using System.Collections.Generic;

namespace EvviRex.Object.Renderer
{
    public class RendererState : IRendererState
    {
        private readonly Dictionary<IAnimation, bool> _animationDict;
        private readonly Dictionary<string, bool> _visibilityConditionDict;

        public RendererState()
        {
            _animationDict = new Dictionary<IAnimation, bool>();
            _visibilityConditionDict = new Dictionary<string, bool>();
        }

        /// <summary>
        /// Adds the key on first use and overwrites it afterwards, so repeated calls keep one entry
        /// per animation under the dictionary's key equality.
        /// </summary>
        public void SetAnimationState(IAnimation animation, bool active)
        {
            if (!_animationDict.ContainsKey(animation))
            {
                _animationDict.Add(animation, active);
                return;
            }
            _animationDict[animation] = active;
        }

        /// <summary>
        /// An unknown animation reports true; for example, after Clear an animation earlier set to
        /// false reads as true again.
        /// </summary>
        public bool GetAnimationState(IAnimation animation)
        {
            if (!_animationDict.ContainsKey(animation))
            {
                return true;
            }
            return _animationDict[animation];
        }

        public void SetVisibilityConditionState(string visibilityCondition, bool shown)
        {
            if (!_visibilityConditionDict.ContainsKey(visibilityCondition))
            {
                _visibilityConditionDict.Add(visibilityCondition, shown);
                return;
            }
            _visibilityConditionDict[visibilityCondition] = shown;
        }

        public bool GetVisibilityConditionState(string visibilityCondition)
        {
            if (!_visibilityConditionDict.ContainsKey(visibilityCondition))
            {
                return true;
            }
            return _visibilityConditionDict[visibilityCondition];
        }

        public void Clear()
        {
            _animationDict.Clear();
            _visibilityConditionDict.Clear();
        }
    }
}
