/*
 * Describes inverse kinematics limits: a chain names its first and last bone by index, and each of
 * six axes carries its own joint constraint.
 */
namespace EvviRex.Object.DataModel;

public class IKJointConstraint
{
    public bool Active { get; set; }
    public bool Limited { get; set; }
    public double UpperLimit { get; set; }
    public double LowerLimit { get; set; }

    public IKJointConstraint()
    {
    }

    /// <summary>
    /// Parameters come as min then max, so Clone passes LowerLimit before UpperLimit to keep them
    /// in place.
    /// </summary>
    public IKJointConstraint(bool active, bool limited, double min, double max)
    {
        Active = active;
        Limited = limited;
        UpperLimit = max;
        LowerLimit = min;
    }

    public IKJointConstraint Clone()
        => new(Active, Limited, LowerLimit, UpperLimit);
}

public class IKChain
{
    public string Name { get; set; }
    public int StartBone { get; set; }
    public int EndBone { get; set; }

    public IKChain Clone()
        => new() { Name = Name, StartBone = StartBone, EndBone = EndBone };
}

public class IKConstraints
{
    public IKJointConstraint XTrans { get; set; }
    public IKJointConstraint YTrans { get; set; }
    public IKJointConstraint ZTrans { get; set; }
    public IKJointConstraint XRot { get; set; }
    public IKJointConstraint YRot { get; set; }
    public IKJointConstraint ZRot { get; set; }

    /// <summary>
    /// Each axis is cloned separately, so the copy shares no constraint objects; an axis left null,
    /// as the parameterless constructor leaves them, makes this throw.
    /// </summary>
    public IKConstraints Clone()
        => new()
        {
            XRot = XRot.Clone(),
            YRot = YRot.Clone(),
            ZRot = ZRot.Clone(),
            XTrans = XTrans.Clone(),
            YTrans = YTrans.Clone(),
            ZTrans = ZTrans.Clone()
        };
}
