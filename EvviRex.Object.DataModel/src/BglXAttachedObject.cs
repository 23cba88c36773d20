using EvviRex.Geometry;
using System;

namespace EvviRex.Object.DataModel;

/// <summary>
///     Base class for all XML attachment of a BGL
/// </summary>
public abstract class BglXAttachedObject
{
    /// <summary>
    ///     Clone the attached object.
    /// </summary>
    public abstract BglXAttachedObject Clone();

    /// <summary>
    ///     The pitch of the attachment
    /// </summary>
    public double Pitch { get; set; }

    /// <summary>
    ///     The bank of the attachment
    /// </summary>
    public double Bank { get; set; }

    /// <summary>
    ///     The heading of the attachment
    /// </summary>
    public double Heading { get; set; }

    /// <summary>
    ///     The bias of the attachment
    /// </summary>
    public Vector3D Bias { get; set; }

    /// <summary>
    ///     The instance identifier.
    /// </summary>
    public Guid InstanceId { get; set; }

    /// <summary>
    ///     The probability of the object.
    /// </summary>
    public int Probability { get; set; }

    /// <summary>
    ///     The randomness of the object.
    /// </summary>
    public int Randomness { get; set; }

    /// <summary>
    ///     Name of the attach point
    /// </summary>
    public string AttachPointName { get; set; }

    /// <summary>
    ///     Copy to new BglXAttachedObject.
    /// </summary>
    public BglXAttachedObject CopyTo(BglXAttachedObject newObj)
    {
        newObj.Pitch = Pitch;
        newObj.Bank = Bank;
        newObj.Heading = Heading;
        // Bias is cloned so the copies do not share one vector; an unset Bias stays unset.
        newObj.Bias = Bias?.Clone();
        newObj.InstanceId = InstanceId;
        newObj.Probability = Probability;
        newObj.Randomness = Randomness;
        newObj.AttachPointName = AttachPointName;
        return newObj;
    }
}
