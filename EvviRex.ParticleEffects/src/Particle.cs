using System;
using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.ParticleEffects;

/// <summary>
///     Represents a particle in a particle system, tracking its physical and temporal properties.
/// </summary>
/// <remarks>
///     <para>
///         A <see cref="Particle"/> encapsulates all spatial and appearance data for a single particle instance
///         in an <see cref="ParticleEmitter"/> system. Each particle has:
///     </para>
///     <list type="bullet">
///         <item><description>Position and velocity (3D physics)</description></item>
///         <item><description>Scale and color information</description></item>
///         <item><description>Temporal tracking (creation, update, expiration)</description></item>
///         <item><description>Optional sprite animation (UV texture stepping)</description></item>
///     </list>
/// <para><strong>Lifecycle</strong></para>
/// <para>
///     Particles are created by an <see cref="ParticleEmitter"/> at the configured emission rate.
///     Each update cycle calls <see cref="Update"/> which:
/// </para>
/// <list type="number">
///     <item><description>Calculates time elapsed since last update</description></item>
///     <item><description>Applies velocity to position with drag and temperature effects</description></item>
///     <item><description>Grows particle scale according to scale rates</description></item>
/// </list>
/// <para><strong>Physics Integration</strong></para>
/// <para>
///     The particle uses a temperature-based upward force (scaled by 1.5).
///     Drag multiplies velocity by max(0, 1 + drag/10) on each update.
///     Position advances by 0.8 times the velocity per elapsed second.
/// </para>
/// </remarks>
public class Particle
{
    /// <summary>
    /// The velocity can change in Update and MakeStatic; all other sampled values stay fixed for
    /// the particle's life.
    /// </summary>
    private Vector3D _velocity;
    private readonly Vector3D _scaleRate;
    private readonly Vector3D _scaleGoal;
    private readonly double _lifetime;
    private readonly DateTime _creationTime;
    private DateTime _timeLastUpdate;
    private readonly Color _startColor;
    private readonly Color _endColor;
    private readonly double _startColorRatio;
    private readonly double _endColorRatio;
    private readonly double _fadeIn;
    private readonly double _fadeOut;
    private readonly double _drag;
    private readonly Vector3D _uv1;
    private readonly Vector3D _uv2;
    /// <summary>
    /// This ratio is 0 until the first Update, so Color and Expired see a newly made particle as
    /// age zero.
    /// </summary>
    private double _timeRatio;
    private double _tempK;
    private readonly double _tempRate;
    private readonly double _fps;
    private readonly double _textureSize;
    private readonly double _cellSize;
    private readonly bool _faceX;
    private readonly bool _faceY;
    private readonly bool _faceZ;

    /// <summary>
    ///     Initializes a new particle from a template and emission timestamp.
    /// </summary>
    /// <param name="template">
    ///     The <see cref="ParticleTemplate"/> containing all randomized property ranges and constant values
    ///     for this particle type.
    /// </param>
    /// <param name="time">
    ///     The <see cref="DateTime"/> when this particle was created, used as the reference point for all
    ///     time-based calculations (<see cref="Update"/>, <see cref="Expired"/>).
    /// </param>
    /// <remarks>
    ///     <para><strong>Initialization Process</strong></para>
    ///     <para>
    ///         Constructor samples all randomized properties from the template's <see cref="ParticlePropertyRange"/>
    ///         instances, randomly distributing values within configured min/max bounds. This provides
    ///         particle variation (e.g., random velocity, random lifetime).
    ///     </para>
    ///     <para><strong>Physics State</strong></para>
    ///     <para>
    ///         Position is sampled uniformly from position range bounds. Velocity components are randomly chosen
    ///         from respective ranges. Scale is sampled, along with scale growth rates (scaleRate).
    ///         Colors are taken from the template.
    ///     </para>
    ///     <para><strong>Temporal Fields</strong></para>
    ///     <para>
    ///         Both <see cref="_creationTime"/> and <see cref="_timeLastUpdate"/> are initialized to the same
    ///         timestamp. The <see cref="Update"/> method will calculate delta time from _timeLastUpdate on first call.
    ///     </para>
    /// </remarks>
    public Particle(ParticleTemplate template, DateTime time)
    {
        Position = new Vector3D(template.PositionX.GetNewValue(),
            template.PositionY.GetNewValue(),
            template.PositionZ.GetNewValue());
        _velocity = new Vector3D(template.VelocityX.GetNewValue(),
            template.VelocityY.GetNewValue(),
            template.VelocityZ.GetNewValue());
        Scale = new Vector3D(template.ScaleX.GetNewValue(),
            template.ScaleY.GetNewValue(),
            template.ScaleZ.GetNewValue());
        _scaleRate = new Vector3D(template.ScaleRateX.GetNewValue(),
            template.ScaleRateY.GetNewValue(),
            template.ScaleRateZ.GetNewValue());
        _scaleGoal = new Vector3D(template.ScaleGoalX,
            template.ScaleGoalY,
            template.ScaleGoalZ);
        _lifetime = template.Lifetime.GetNewValue();
        _startColor = template.StartColor;
        _endColor = template.EndColor;
        _startColorRatio = template.StartColorRatio;
        _endColorRatio = template.EndColorRatio;
        _drag = template.Drag.GetNewValue();
        _fadeIn = template.FadeIn.GetNewValue();
        _fadeOut = template.FadeOut.GetNewValue();
        _uv1 = template.Uv1;
        _uv2 = template.Uv2;
        _tempK = template.TempK;
        _tempRate = template.TempRate;
        _fps = template.Fps;
        _textureSize = template.TextureSize;
        _cellSize = template.CellSize;
        GroundNormal = template.GroundNormal;
        Type = template.Type;
        _faceX = template.FaceX;
        _faceY = template.FaceY;
        _faceZ = template.FaceZ;

        // Both timestamps start at the emission time, which can be earlier than now, so the first
        // Update steps over the catch-up gap.
        _creationTime = _timeLastUpdate = time;
    }

    /// <summary>
    ///     Gets the particle type identifier.
    /// </summary>
    /// <remarks>
    ///     <list type="bullet">
    ///         <item><description>Type 19: Billboard sprite particles</description></item>
    ///         <item><description>Type 27: Point light sources (with falloff exponent)</description></item>
    ///         <item><description>Type 28: Spot light sources (with falloff + cone angles)</description></item>
    ///     </list>
    /// </remarks>
    public int Type { get; }

    /// <summary>
    ///     Gets the current world-space position of this particle.
    /// </summary>
    /// <remarks>
    ///     Position is updated in <see cref="Update"/> by adding velocity (scaled by drag and other
    ///     factors) each frame.
    /// </remarks>
    public Vector3D Position { get; private set; }

    public Vector3D Scale { get; }

    public bool GroundNormal { get; }

    /// <summary>
    ///     Determines whether any axis faceting is enabled for this particle.
    /// </summary>
    public bool FaceAny()
    {
        return _faceX || _faceY || _faceZ;
    }

    /// <summary>
    ///     Calculates the current color based on the particle's age and optional fade settings.
    /// </summary>
    /// <param name="fade">
    ///     If <c>true</c>, applies fade-in and fade-out alpha transitions based on
    ///     <see cref="_fadeIn"/> and <see cref="_fadeOut"/> configured in the template.
    /// </param>
    /// <returns>
    ///     A <see cref="Color"/> instance containing the interpolated RGBA values at the particle's
    ///     current <see cref="_timeRatio"/>.
    /// </returns>
    /// <remarks>
    ///     <para><strong>Three-Phase Color Interpolation</strong></para>
    ///     <para>
    ///         Color is computed independent of fade settings based on particle lifetime progression:
    ///     </para>
    ///     <list type="bullet">
    ///         <item><description>
    ///             <strong>Phase 1 (timeRatio &lt; startColorRatio):</strong>
    ///             Returns <see cref="_startColor"/> unchanged.
    ///         </description></item>
    ///         <item><description>
    ///             <strong>Phase 2 (startColorRatio ≤ timeRatio ≤ endColorRatio):</strong>
    ///             Linearly interpolates RGB components between start and end colors based on
    ///             (timeRatio - startColorRatio) / (endColorRatio - startColorRatio).
    ///         </description></item>
    ///         <item><description>
    ///             <strong>Phase 3 (timeRatio &gt; endColorRatio):</strong>
    ///             Returns <see cref="_endColor"/> adjusted with start color's alpha.
    ///         </description></item>
    ///     </list>
    ///     <para><strong>Fade Application</strong></para>
    ///     <para>
    ///         When fade is enabled and fadeOut is greater than fadeIn, alpha values are multiplied by a fade factor:
    ///     </para>
    ///     <list type="bullet">
    ///         <item><description>
    ///             <strong>Fade-in phase (timeRatio &lt; fadeIn):</strong>
    ///             Alpha linearly ramps from 0 to start alpha.
    ///         </description></item>
    ///         <item><description>
    ///             <strong>Normal phase (fadeIn ≤ timeRatio ≤ fadeOut):</strong>
    ///             Alpha remains at unmodified color from interpolation.
    ///         </description></item>
    ///         <item><description>
    ///             <strong>Fade-out phase (timeRatio &gt; fadeOut):</strong>
    ///             Alpha linearly ramps from start alpha to 0.
    ///         </description></item>
    ///     </list>
    /// </remarks>
    public Color Color(bool fade)
    {
        var calcColor = _startColor;

        switch (_timeRatio)
        {
            case var _ when _timeRatio < _startColorRatio:
                // Even this branch copies the start colour, so later edits to the alpha never
                // change _startColor.
                calcColor = new Color(_startColor.r, _startColor.g, _startColor.b, _startColor.a);
                break;
            case var _ when _timeRatio > _endColorRatio:
                // This branch keeps the start alpha with the end RGB, so the alpha never blends
                // toward the end colour.
                calcColor = new Color(_endColor.r, _endColor.g, _endColor.b, _startColor.a);
                break;
            default:
                var spanTime = _endColorRatio - _startColorRatio;
                var currTime = _timeRatio - _startColorRatio;
                // When both ratios are equal the span is zero and the colour stays as the start
                // colour, which avoids a division by zero.
                if (spanTime > 0.0)
                {
                    // For example, with ratios 0.2 and 0.6 and a time ratio of 0.4, t is 0.5 and
                    // each channel is the average of start and end.
                    var t = currTime / spanTime;
                    var oneMinusT = 1 - t;

                    calcColor = new Color(
                        _startColor.r * oneMinusT + _endColor.r * t,
                        _startColor.g * oneMinusT + _endColor.g * t,
                        _startColor.b * oneMinusT + _endColor.b * t,
                        _startColor.a
                    );
                }

                break;
        }

        // A fade needs fadeOut greater than fadeIn; otherwise the alpha is left as it is.
        if (!fade || _fadeOut - _fadeIn <= 0.0) return calcColor;
        if (_timeRatio < _fadeIn)
        {
            // The fadeIn value is positive here, because fadeOut is greater than it and the time
            // ratio is below it.
            calcColor.a *= _timeRatio / _fadeIn;
        }
        else if (_timeRatio > _fadeOut)
        {
            // For example, with fadeOut 0.8 and a time ratio of 0.9 the alpha is halved; it
            // reaches 0 at a time ratio of 1.
            calcColor.a *= 1 - (_timeRatio - _fadeOut) / (1 - _fadeOut);
        }

        return calcColor;
    }

    /// <summary>
    ///     Gets the upper-left UV coordinate for sprite-animation frame selection.
    /// </summary>
    /// <remarks>
    ///     For non-animated particles (fps=0), returns the template's base UV1 coordinate.
    ///     For animated particles:
    ///     <list type="number">
    ///         <item><description>
    ///             Calculates current frame index using <see cref="GetCurrentFrame"/>.
    ///         </description></item>
    ///         <item><description>
    ///             Converts frame index to row/column using texture atlas parameters:
    ///             gridSize = textureSize / cellSize, frameRow = floor(frame / gridSize),
    ///             frameCol = frame % gridSize.
    ///         </description></item>
    ///         <item><description>
    ///             Computes normalized UV1 as (frameCol * cellSize, frameRow * cellSize)
    ///             / textureSize.
    ///         </description></item>
    ///     </list>
    ///     Paired with <see cref="Uv2"/> to define the texture atlas region for this frame.
    /// </remarks>
    public Vector3D Uv1
    {
        get
        {
            // The frame maths runs only when fps is not zero, which also keeps 60/fps from
            // dividing by zero.
            if (_fps == 0.0) return _uv1;

            var currentFrame = GetCurrentFrame();
            // The grid size truncates to an int; if the cell is larger than the texture it becomes
            // 0 and the / and % below throw.
            var gridSize = (int)(_textureSize / _cellSize);
            // Integer division: with a 256 texture and 64 cells the grid is 4 wide, so frame 6
            // gives row 1, column 2 and UV1 (0.5, 0.25).
            var frameRow = currentFrame / gridSize;
            var frameCol = currentFrame % gridSize;

            return new Vector3D
                   {
                       X = frameCol * _cellSize /_textureSize,
                       Y = frameRow * _cellSize /_textureSize
                   };
        }
    }

    /// <summary>
    ///     Gets the lower-right UV coordinate for sprite-animation frame selection.
    /// </summary>
    /// <remarks>
    ///     For non-animated particles (fps=0), returns the template's base UV2 coordinate.
    ///     For animated particles:
    ///     <list type="number">
    ///         <item><description>
    ///             Calculates current frame index using <see cref="GetCurrentFrame"/>.
    ///         </description></item>
    ///         <item><description>
    ///             Converts frame index to row/column using atlas parameters (gridSize = textureSize / cellSize),
    ///             frameRow = floor(frame / gridSize), frameCol = frame % gridSize.
    ///         </description></item>
    ///         <item><description>
    ///             Computes normalized UV2 as ((frameCol+1) * cellSize, (frameRow+1) * cellSize) / textureSize,
    ///             yielding the opposite corner to UV1.
    ///         </description></item>
    ///     </list>
    ///     Combined with <see cref="Uv1"/>, defines the texture atlas region for
    ///     the current animation frame.
    /// </remarks>
    public Vector3D Uv2
    {
        get
        {
            if (_fps == 0.0) return _uv2;

            var currentFrame = GetCurrentFrame();
            var gridSize = (int)(_textureSize / _cellSize);
            // The same integer division as in Uv1.
            var frameRow = currentFrame / gridSize;
            var frameCol = currentFrame % gridSize;

            return new Vector3D
                   {
                       X = (frameCol + 1) * _cellSize /_textureSize,
                       Y = (frameRow + 1) * _cellSize /_textureSize
                   };
        }
    }

    /// <summary>
    ///     Calculates the current animation frame index based on time elapsed and frame rate.
    /// </summary>
    /// <returns>
    ///     An integer frame index used by <see cref="Uv1"/> and <see cref="Uv2"/>
    ///     to select the corresponding UV cell from the sprite atlas.
    /// </returns>
    /// <remarks>
    ///     <para>
    ///         Frame index is computed as: <c>floor(seconds / frameDuration)</c>
    ///         where <c>frameDuration = 60 / fps</c> and seconds is the seconds component of the
    ///         time elapsed since creation.
    ///     </para>
    ///     <para>
    ///         The returned index is not wrapped; callers take the column modulo the grid size.
    ///     </para>
    /// </remarks>
    private int GetCurrentFrame()
    {
        // Seconds is only the seconds part of the TimeSpan (0 to 59), so the frame goes back to
        // the start every minute.
        var seconds = (DateTime.Now - _creationTime).Seconds;
        // One frame lasts 60/fps seconds; with fps 30 that is 2 seconds, so 5 elapsed seconds
        // gives frame 2.
        var frameTime = 60.0 / _fps;

        var retval = (int)Math.Floor(seconds / frameTime);

        return retval;
    }

    /// <summary>
    ///     Updates particle position, scale, and temperature based on elapsed time.
    /// </summary>
    /// <remarks>
    ///     This method should be called each frame before rendering to advance the particle's physical
    ///     and temporal state. The update cycle performs these operations in order:
    ///
    ///     <para><strong>Phase 1: Time Calculation</strong></para>
    ///     <para>
    ///         Calculates delta time since last update. Updates timeRatio as elapsed time ÷ total lifetime,
    ///         where timeRatio ∈ [0,1] represents normalized particle age. timeRatio > 1 indicates expired particle.
    ///     </para>
    ///
    ///     <para><strong>Phase 2: Physics Integration</strong></para>
    ///     <para>
    ///         Applies drag to velocity: velocity ← velocity × max(0, 1 + drag/10).
    ///         Then adds temperature-based upward force: velocity.Z ← velocity.Z + (tempK - 107) × 1.5 × deltaTime.
    ///         Position is updated: position ← position + 0.8 × velocity × deltaTime.
    ///     </para>
    ///
    ///     <para><strong>Phase 3: Temperature Evolution</strong></para>
    ///     <para>
    ///         Temperature changes: tempK ← tempK + tempRate × 8 × deltaTime. Higher temperatures
    ///         increase Z velocity (step 2).
    ///     </para>
    ///
    ///     <para><strong>Phase 4: Scale Growth</strong></para>
    ///     <para>
    ///         For each scale axis (X, Y, Z), if goal value is zero or current scale &lt; goal, grows scale:
    ///         scale ← scale × (1 + scaleRate × deltaTime). Goal value of zero means "grow indefinitely".
    ///     </para>
    /// </remarks>
    public void Update()
    {
        // The gap is measured from the last update, or from the emission time on the first call.
        var tgap = (DateTime.Now - _timeLastUpdate).TotalSeconds;
        // A lifetime of zero or less holds the ratio at 0, so such a particle never expires.
        _timeRatio = _lifetime > 0.0 ? (DateTime.Now - _creationTime).TotalSeconds / _lifetime : 0.0;
        
        // Drag is applied once per call, not per second, so how fast the particle slows depends on
        // how often Update runs; drag -10 or less stops it.
        _velocity *= Math.Max(0.0, 1 + _drag / 10);
        // At TempK 107 there is no vertical force; each degree above it adds 1.5 units per second
        // of upward speed.
        _velocity.Z += (_tempK - 107) * 1.5 * tgap;

        Position += 0.8 * _velocity * tgap;
        
        _tempK += _tempRate * 8 * tgap;
        
        // A goal of zero means grow without limit; otherwise growth stops once the scale reaches
        // the goal, and it can slightly overshoot it.
        if (Scale.X < _scaleGoal.X || _scaleGoal.X == 0.0) Scale.X *= 1 + _scaleRate.X * tgap;
        if (Scale.Y < _scaleGoal.Y || _scaleGoal.Y == 0.0) Scale.Y *= 1 + _scaleRate.Y * tgap;
        if (Scale.Z < _scaleGoal.Z || _scaleGoal.Z == 0.0) Scale.Z *= 1 + _scaleRate.Z * tgap;

        // DateTime.Now is read again here, so the next gap starts slightly after the one measured
        // above.
        _timeLastUpdate = DateTime.Now;
    }

    /// <summary>
    /// True only after an Update has seen the age pass the lifetime.
    /// </summary>
    public bool Expired()
    {
        return _timeRatio > 1.0;
    }

    /// <summary>
    /// This replaces the sampled position and velocity with the emitter's own vectors.
    /// </summary>
    public void MakeStatic(Vector3D emitPosition, Vector3D emitVelocity)
    {
        Position = emitPosition;
        _velocity = emitVelocity;
    }
}
