using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.ParticleEffects;

/// <summary>
///     Represents a concrete particle effect implementation supporting multi-emitter particle systems.
/// </summary>
/// <remarks>
///     <para>
///         A <see cref="ParticleEffect"/> combines one or more <see cref="ParticleEmitter"/> instances.
///         Each emitter manages its own particle collection, spawning parameters, and visual properties independently.
///     </para>
/// <para><strong>Lifecycle</strong></para>
/// <list type="number">
///     <item><description>Inactive emitters wait until the delay has passed</description></item>
///     <item><description>Active emitters spawn and simulate particles each frame via <see cref="Update"/></description></item>
///     <item><description><see cref="Restart"/> resets the delay timer and deactivates all emitters</description></item>
/// </list>
/// <para><strong>Emission Control</strong></para>
/// <para>Effects use <see cref="DateTime"/> tracking for the initial delay before particle spawning.</para>
/// </remarks>
public class ParticleEffect : EffectComponent
{
    /// <summary>
    /// The list order matters: GetSpotLight reads only the first emitter.
    /// </summary>
    private readonly List<ParticleEmitter> _emitters;
    private DateTime _creationTime;
    private bool _isActive;
    private double _currentDelay;
    private bool _deactivated;

    public ParticleEffect()
    {
        _emitters = [];
        _creationTime = DateTime.Now;
        _currentDelay = 0.0;

        Position = new Vector3D();
    }

    public void AddEmitter(ParticleEmitter emitter)
    {
        _emitters.Add(emitter);
    }

    public override void Activate()
    {
        _isActive = true;
        // Restart deactivates every emitter; they come back on in Update once the sampled delay
        // has passed.
        Restart();
    }

    public void Deactivate()
    {
        _deactivated = true;
        foreach (var emit in _emitters) emit.Deactivate();
    }

    public override bool IsActive()
    {
        return _isActive;
    }

    public bool DelayHasPassed()
    {
        // This uses strict greater-than, the same test Update uses to activate emitters.
        var tgap = DateTime.Now - _creationTime;
        return tgap.TotalSeconds > _currentDelay;
    }

    public IList<ParticleEmitter> GetEmitters()
    {
        return _emitters.AsReadOnly();
    }

    public override void Update()
    {
        var timeSpan = DateTime.Now - _creationTime;

        // Only inactive emitters are activated, because activating an emitter clears its
        // particles.
        if (!_deactivated && timeSpan.TotalSeconds > _currentDelay)
            foreach (var emit in from emit in _emitters
                                 where !emit.IsActive()
                                 select emit)
                emit.Activate();

        // Emitters are updated whether or not the delay has passed; an inactive emitter only ages
        // and drops the particles it already has.
        foreach (var emit in _emitters) emit.Update();
    }

    public override void Restart()
    {
        _creationTime = DateTime.Now;
        // A new delay is drawn from the range on each restart.
        _currentDelay = Delay.GetNewValue();
        SoundStarted = false;
        _deactivated = false;

        foreach (var emit in _emitters) emit.Deactivate();
    }

    /// <summary>
    ///     Determines whether this effect emits any point or spot light particles.
    /// </summary>
    /// <returns>
    ///     <c>true</c> if at least one emitter holds a particle of type 27 (point light) or 28 (spot light);
    ///     otherwise <c>false</c>.
    /// </returns>
    /// <remarks>
    ///     Searches all emitters and their current particles, stopping at the first match.
    /// </remarks>
    public override bool IsSpotLight()
    {
        // The check looks only at live particles, so it is false before the first spawn or after
        // all particles have expired.
        return _emitters.Any(emit => emit.Particles
                                         .Any(part => part.Type is 27 or 28));
    }

    public override AttachedLight GetSpotLight()
    {
        // This throws when the effect has no emitters.
        return _emitters[0].GetSpotLight();
    }

    public string SoundFile { get; set; }

    public bool SoundLooping { get; set; }

    public bool SoundStarted { get; set; }
}
