using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.ParticleEffects;

/// <summary>
///     Represents a numeric range for randomizing particle properties (e.g., velocity, lifetime, scale).
/// </summary>
/// <remarks>
///     <para>
///         A <see cref="ParticlePropertyRange"/> defines a min-max interval from which particle parameters
///         are randomly sampled when emitted, enabling controlled variation without manual setup of each particle.
///     </para>
/// </remarks>
public class ParticlePropertyRange
{
    /// <summary>
    /// The range is stored as min plus span; a reversed range gives a negative span and still
    /// samples between the two values.
    /// </summary>
    private readonly double mMin;
    private readonly double mSpan;

    /// <summary>
    ///     Initializes a new particle property range with a fixed zero value (no variation).
    /// </summary>
    public ParticlePropertyRange()
    {
    }

    public ParticlePropertyRange(double min, double max)
    {
        mMin = min;
        mSpan = max - min;
    }

    public double GetNewValue()
    {
        // The value lies in [min, max) when NextDouble returns a value in [0, 1); the default
        // range always gives 0.
        return mMin + RandomHelper.Instance.NextDouble() * mSpan;
    }

    public double GetMin()
    {
        return mMin;
    }
}

/// <summary>
/// Each axis draws its own random number, so the components vary independently.
/// </summary>
public class ParticlePropertyRangeVector(Vector3D min, Vector3D max)
{
    private readonly Vector3D mMin = min;
    private readonly Vector3D mSpan = max - min;

    public Vector3D GetNewValue()
    {
        return new Vector3D
               {
                   X = mMin.X + RandomHelper.Instance.NextDouble() * mSpan.X,
                   Y = mMin.Y + RandomHelper.Instance.NextDouble() * mSpan.Y,
                   Z = mMin.Z + RandomHelper.Instance.NextDouble() * mSpan.Z
               };
    }
}
