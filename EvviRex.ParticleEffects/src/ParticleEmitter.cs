using System;
using System.Collections.Generic;
using System.Linq;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.ParticleEffects;

/// <summary>
///     Manages a collection of particles emitted from a configured source with timing, spawning, and rendering parameters.
/// </summary>
/// <remarks>
///     <para>
///         A <see cref="ParticleEmitter"/> encapsulates all runtime parameters for controlling particle birth,
///         lifetime, and appearance. Each emitter maintains its own particle list, enabling independent spawning
///         rates and lifetimes.
///     </para>
/// <para><strong>Emission Control</strong></para>
/// <para>
///     Emission is timer-driven via <see cref="DateTime"/> tracking:
/// </para>
/// <list type="bullet">
///     <item>
///         <description>
///             <strong>Emission Step:</strong> Time interval between particle spawns, calculated from rate.
///             Higher rates yield shorter intervals (more particles).
///         </description>
///     </item>
///     <item>
///         <description>
///             <strong>Delay:</strong> Initial pause before first particle spawn (seconds).
///         </description>
///     </item>
///     <item>
///         <description>
///             <strong>Lifetime:</strong> Optional emission period (seconds) after which no more particles
///             are spawned until restarted.
///         </description>
///     </item>
/// </list>
/// <para><strong>Particle Lifecycle</strong></para>
/// <para>
///     Each particle updates independently per frame:
/// </para>
/// <list type="number">
///     <item><description>Remove particles that have exceeded their lifetime</description></item>
///     <item><description>Create new particles if time threshold has passed</description></item>
///     <item><description>Update positions and scales based on template properties</description></item>
/// </list>
/// </remarks>
public class ParticleEmitter
{
    private TimeSpan _emissionStep;
    private TimeSpan _delay;
    private TimeSpan _lifetime;
    private readonly List<Particle> _particles;
    private DateTime _timeNextParticle;
    private DateTime _timeStart;
    private ParticleTemplate _particleTemplate;
    private readonly Vector3D _position;
    private readonly Vector3D _velocity;
    private bool _isActive;

    /// <summary>
    ///     Initializes a new particle emitter with default timing (100 emissions/second).
    /// </summary>
    /// <remarks>
    ///     Texture defaults to empty string.
    ///     Emission start time is set to current time; emitter begins inactive.
    /// </remarks>
    public ParticleEmitter()
    {
        // The default step is 10 ms; SetRate uses the same scale (1000 ms / rate).
        _emissionStep = new TimeSpan(0, 0, 0, 0, 10); // 100 particles/sec default
        _particles = [];
        _timeStart = DateTime.Now;
        _timeNextParticle = _timeStart;
        _position = new Vector3D();
        _velocity = new Vector3D();

        Texture = string.Empty;
    }

    /// <summary>
    ///     Updates all particles in this emitter for the current frame.
    /// </summary>
    /// <remarks>
    ///     Called once per game frame (from <see cref="ParticleEffect.Update"/>) to maintain
    ///     correct particle lifecycle. Performs three operations in sequence:
    ///     <list type="number">
    ///         <item><description>
    ///             <see cref="RemoveExpiredParticles"/> — prunes particles whose lifetime has elapsed,
    ///             preventing memory accumulation over extended particle effect playback.
    ///         </description></item>
    ///         <item><description>
    ///             <see cref="CreateNewParticles"/> — spawns new particles at configured emission rate
    ///             if emitter is active and time threshold has elapsed.
    ///         </description></item>
    ///         <item><description>
    ///             <see cref="UpdateParticles"/> — updates positions and scales for all
    ///             surviving particles, applying velocity, drag, and temperature physics.
    ///         </description></item>
    ///     </list>
    /// </remarks>
    public void Update()
    {
        RemoveExpiredParticles();
        CreateNewParticles();
        UpdateParticles();
    }

    private void Restart()
    {
        _particles.Clear();
        _timeStart = DateTime.Now;
        // Restart includes the delay, while the constructor start does not.
        _timeNextParticle = _timeStart + _delay;
    }

    /// <summary>
    ///     Activates emitter and restarts particle spawning.
    /// </summary>
    public void Activate()
    {
        _isActive = true;
        Restart();
    }

    /// <summary>
    ///     Deactivates emitter and stops particle spawning.
    /// </summary>
    public void Deactivate()
    {
        _isActive = false;
    }

    /// <summary>
    ///     Returns whether emitter is active.
    /// </summary>
    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    ///     Spawns new particles at configured emission rate if enough time has elapsed.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         Emission occurs only when all conditions are met:
    ///     </para>
    ///     <list type="bullet">
    ///         <item><description>Emitter is active</description></item>
    ///         <item><description>Current time has passed configured delay period</description></item>
    ///         <item><description>Time for next particle emission has arrived</description></item>
    ///     </list>
    ///     <para>
    ///         New particles are instantiated with randomized properties within template ranges.
    ///         If static mode is enabled, particles are immediately made static.
    ///     </para>
    /// </remarks>
    private void CreateNewParticles()
    {
        if (!_isActive) return;

        var time = DateTime.Now;
        var timeLifeTime = _timeStart + _delay + _lifetime;
        // A lifetime of zero means emit forever; otherwise spawning is capped at the end of the
        // emission window.
        if (_lifetime.TotalSeconds != 0.0 && timeLifeTime < time)
            time = timeLifeTime;

        // One particle is made per elapsed step, each stamped with its own scheduled time, so a
        // long frame spawns a burst that is already aged.
        while (_timeNextParticle < time)
        {
            // The template must be set first, or the Particle constructor dereferences null.
            Particle particle = new(_particleTemplate, _timeNextParticle);
            _particles.Add(particle);
            _timeNextParticle += _emissionStep;

            if (Static) particle.MakeStatic(_position, _velocity);
        }
    }

    /// <summary>
    ///     Updates all surviving particles' properties including position and scale.
    /// </summary>
    /// <remarks>
    ///     Called after particle creation (after <see cref="CreateNewParticles"/>, after
    ///     <see cref="RemoveExpiredParticles"/>) to advance particle simulation state.
    ///     Iterates all particles and invokes per-particle <see cref="Particle.Update"/>,
    ///     which applies velocity, drag, physics (temperature-based acceleration), and
    ///     scale growth based on configured template parameters.
    /// </remarks>
    private void UpdateParticles()
    {
        foreach (var particle in _particles)
            particle.Update();
    }

    /// <summary>
    ///     Removes particles that have exceeded their lifetime from the particle collection.
    /// </summary>
    /// <remarks>
    ///     Called each update cycle before spawning new particles. Iterates backward through
    ///     the particle list to safely remove expired particles without index invalidation.
    ///     Particles are considered expired when <see cref="Particle.Expired"/> returns true,
    ///     indicating their age has exceeded the lifetime sampled from
    ///     <see cref="ParticleTemplate.Lifetime"/>.
    /// </remarks>
    private void RemoveExpiredParticles()
    {
        // The loop runs backward so that RemoveAt does not shift the elements still to be checked.
        for (var i = _particles.Count - 1; i >= 0; i--)
        {
            if (_particles[i].Expired()) _particles.RemoveAt(i);
        }
    }

    /// <summary>
    ///     Gets the world-space position of this particle emitter.
    /// </summary>
    /// <remarks>
    ///     When <see cref="Static"/> mode is enabled, each newly created particle is placed
    ///     at this position.
    /// </remarks>
    public Vector3D Position => _position;

    public List<Particle> Particles => _particles;

    public void SetTemplate(ParticleTemplate template)
    {
        _particleTemplate = template;
    }

    public void SetRate(double rate)
    {
        if (rate != 0)
            _emissionStep = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(1000.0 / rate));
    }

    public void SetDelay(double delay)
    {
        _delay = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(delay * 1000));
        // This adds onto the current schedule, so calling it again stacks delays until Restart
        // recomputes the start from _timeStart.
        _timeNextParticle += _delay;
    }

    public void SetLifetime(double lifetime)
    {
        _lifetime = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(lifetime * 1000));
    }

    public string Texture { get; set; }

    /// <summary>
    ///     Gets or sets the blend mode for rendering emitted particles.
    /// </summary>
    public int BlendMode { get; set; }

    /// <summary>
    ///     Gets or sets whether particles are static when spawned.
    /// </summary>
    /// <remarks>
    ///     When enabled: newly created particles get the emitter's position and velocity
    ///     via <see cref="Particle.MakeStatic"/>.
    /// </remarks>
    public bool Static { get; set; }

    private LightType GetLightType()
    {
        // If any live particle is type 27 the result is Point; otherwise it is Spot, including
        // when there are no particles.
        return _particles.Any(particle => particle.Type == 27)
                   ? LightType.Point // Type 27
                   : LightType.Spot; // Type 28
    }

    /// <summary>
    ///     Create spot light data from effect attributes and first particle properties
    /// </summary>
    public AttachedLight GetSpotLight()
    {
        var retval = new AttachedLight(GetLightType(), LightCategory.None)
                     {
                         InnerConeAngle = _particleTemplate.InnerConeAngle,
                         OuterConeAngle = _particleTemplate.OuterConeAngle,
                         Range = Convert.ToInt32(_particleTemplate.ScaleX.GetMin()),
                         Color = _particleTemplate.EndColor,
                         FalloffExponent = _particleTemplate.FalloffExponent,
                         Strength = _particleTemplate.EndColor.A,
                         FlashDuration = 0
                     };
        // The strength is taken from the end alpha above before the alpha is forced to full.
        retval.Color.A = 255;

        return retval;
    }
}
