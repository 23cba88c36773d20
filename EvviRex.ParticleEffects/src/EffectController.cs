/*
 * Groups several effect components and restarts them on a timer. FxReader builds a controller from
 * a controller section, calling AddEffect once per sub effect and then Restart. AddEffect stores
 * each sub effect's position range and delay range, and RestartEffect draws from them on every
 * restart. Type decides whether Restart fires every sub effect or one picked at random. After
 * Activate, each Update call whose scheduled time has passed restarts the group and schedules the
 * next restart from the Delay range.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.ParticleEffects {
    public class EffectController : EffectComponent {

        #region Fields
        private readonly List<EffectComponent> effects;
        private readonly Dictionary<EffectComponent, ParticlePropertyRangeVector> offsetDict;
        private readonly Dictionary<EffectComponent, ParticlePropertyRange> delayDict;
        private Boolean active;
        /// <summary>
        /// Time of the next restart. Because it starts at the current time and Activate resets it
        /// to the current time, the first Update after either one restarts at once.
        /// </summary>
        private DateTime timeNextUpdate;

        #endregion Fields

        #region Constructor

        public EffectController() {
            effects = new List<EffectComponent>();
            offsetDict = new Dictionary<EffectComponent, ParticlePropertyRangeVector>();
            delayDict = new Dictionary<EffectComponent, ParticlePropertyRange>();
            this.timeNextUpdate = DateTime.Now;
        }

        #endregion Constructor

        #region Properties

        public Int32 Type { get; set; }

        #endregion Properties

        #region Public methods

        public List<EffectComponent> GetSubEffects() {
            return effects;
        }

        public List<EffectComponent> GetActiveSubEffects() {
            List<EffectComponent> ret = new List<EffectComponent>();
            foreach (EffectComponent subeffect in effects) {
                if (subeffect.IsActive()) {
                    ret.Add(subeffect);
                }
            }

            return ret;
        }

        #endregion Public methods

        #region Public overrides

        public override void Activate() {
            active = true;
            this.Restart();
            timeNextUpdate = DateTime.Now;
        }

        public override Boolean IsActive() {
            return active;
        }

        public override void Update() {
            if (DateTime.Now >= timeNextUpdate) {
                this.Restart();
                // Delay values are in seconds and are converted to whole milliseconds, so a drawn
                // 1.5 gives 1500 ms. This line needs Delay to be set, which only happens when the
                // controller section has a delay line.
                int delay = (int)(this.Delay.GetNewValue() * 1000);
                this.timeNextUpdate = DateTime.Now + new TimeSpan(0, 0, 0, 0, delay);
            }
        }

        private void RestartEffect(EffectComponent effect) {
            // Both lookups need the entries that AddEffect stored for this component, so a
            // component added to the list some other way has no entries here. A new position is
            // drawn on every restart.
            effect.Position = offsetDict[effect].GetNewValue();
            effect.Delay = delayDict[effect];
            effect.Restart();
            effect.Activate();
        }

        public override void Restart() {
            // Type 1 fires one sub effect, picked through RandomHelper. Any other value fires them
            // all. An empty list returns early, so there is no index to pick from.
            if (Type == 1) {
                if (this.effects.Count == 0) {
                    return;
                }
                int randomIndex = RandomHelper.Instance.Next(0, this.effects.Count);
                this.RestartEffect(effects[randomIndex]);
                return;
            }
            foreach (EffectComponent effect in this.effects) {
                this.RestartEffect(effect);
            }
        }

        /// <summary>
        /// Reads the sub effect with a new FxReader, relative to the same folder. A sub effect file
        /// that has its own controller section therefore nests a controller inside this one.
        /// </summary>
        public void AddEffect(string fxName, ParticlePropertyRangeVector offset, ParticlePropertyRange delay, string currentFolder) {
            FxReader reader = new FxReader();
            EffectComponent eff = reader.Read(fxName, currentFolder);
            effects.Add(eff);
            offsetDict.Add(eff, offset);
            delayDict.Add(eff, delay);
        }
        #endregion Public overrides
        #region Public implements
        public override bool IsSpotLight() {
            return false;
        }
        public override AttachedLight GetSpotLight() {
            return null;
        }
        #endregion Public implements
    }
}
