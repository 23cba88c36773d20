/*
 * Defines what every particle effect and effect controller provides: a position, a delay range, a
 * lifetime, plus update, restart, activation and spot-light queries.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;

namespace EvviRex.ParticleEffects {
    public abstract class EffectComponent {
        #region Properties
        public Vector3D Position { get; set; }
        public ParticlePropertyRange Delay { get; set; }
        public double Lifetime { get; set; }
        #endregion Properties

        public abstract void Update();
        public abstract void Restart();
        public abstract void Activate();
        public abstract Boolean IsActive();
        public abstract Boolean IsSpotLight();
        public abstract AttachedLight GetSpotLight();
    }
}
