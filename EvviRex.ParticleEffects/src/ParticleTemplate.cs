using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.ParticleEffects;

/// <summary>
///     Configures the initial state and behavioral properties of particles emitted by a <see cref="ParticleEmitter"/>.
/// </summary>
/// <remarks>
///     <para>
///         A <see cref="ParticleTemplate"/> defines the blueprint for spawned particles, including their
///         type (billboard or light), spatial properties with randomization ranges, appearance
///         characteristics, and physical dynamics. This template is passed to each <see cref="Particle"/>
///         constructor.
///     </para>
///     <para><strong>Template Lifecycle</strong></para>
///     <para>
///         Each emitter holds one template that governs all subsequently spawned particles.
///     </para>
/// <para><strong>Randomization</strong></para>
/// <para>
///     Properties like position, velocity, and scale use <see cref="ParticlePropertyRange"/> instances
///     to enable organic variation. Each particle samples values from these ranges during constructor invocation,
///     ensuring particles differ from one another. Non-randomized properties (interpolation factors, animation
///     parameters) are constants shared across all sibling particles.
/// </para>
/// </remarks>
public class ParticleTemplate
{
    /// <summary>
    /// Every range defaults to zero, so an unset lifetime never expires (see Particle.Update).
    /// </summary>
    public ParticlePropertyRange Lifetime { get; set; } = new();

    /// <summary>Particle type: 19 for billboard sprites, 27 for point lights, 28 for spot lights.</summary>
    public int Type { get; set; }

    public ParticlePropertyRange PositionX { get; set; } = new();
    public ParticlePropertyRange PositionY { get; set; } = new();
    public ParticlePropertyRange PositionZ { get; set; } = new();

    public ParticlePropertyRange VelocityX { get; set; } = new();
    public ParticlePropertyRange VelocityY { get; set; } = new();
    public ParticlePropertyRange VelocityZ { get; set; } = new();

    public ParticlePropertyRange ScaleX { get; set; } = new();
    public ParticlePropertyRange ScaleY { get; set; } = new();
    public ParticlePropertyRange ScaleZ { get; set; } = new();

    /// <summary>
    /// A goal of zero means the scale grows without limit.
    /// </summary>
    public double ScaleGoalX { get; set; }
    public double ScaleGoalY { get; set; }
    public double ScaleGoalZ { get; set; }

    public ParticlePropertyRange ScaleRateX { get; set; } = new();
    public ParticlePropertyRange ScaleRateY { get; set; } = new();
    public ParticlePropertyRange ScaleRateZ { get; set; } = new();

    public Color StartColor { get; set; } = new();
    public Color EndColor { get; set; } = new();

    /// <summary>
    /// These are fractions of the particle's lifetime and set where the colour blend starts and
    /// ends.
    /// </summary>
    public double StartColorRatio { get; set; }
    public double EndColorRatio { get; set; }

    public ParticlePropertyRange FadeIn { get; set; } = new();
    public ParticlePropertyRange FadeOut { get; set; } = new();

    public ParticlePropertyRange Drag { get; set; } = new();

    /// <summary>Initial temperature used for the upward force during particle physics simulation.</summary>
    public double TempK { get; set; } = 107;

    public double TempRate { get; set; }
    public Vector3D Uv1 { get; set; } = new(0, 0, 0);

    public Vector3D Uv2 { get; set; } = new(1, 1, 0);
    /// <summary>
    /// An fps of zero turns off animation and uses Uv1 and Uv2 as they are; when it is not zero,
    /// CellSize must not be larger than TextureSize.
    /// </summary>
    public double Fps { get; set; }

    public double TextureSize { get; set; }

    public double CellSize { get; set; }

    public bool GroundNormal { get; set; }

    public double FalloffExponent { get; set; }

    public double InnerConeAngle { get; set; }

    public double OuterConeAngle { get; set; }

    public bool FaceX { get; set; }

    public bool FaceY { get; set; }

    public bool FaceZ { get; set; }
}
