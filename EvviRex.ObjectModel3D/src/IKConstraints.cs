/*
 * Holds joint settings: limits per axis for translation and rotation, and chains given by a start
 * and an end bone index. Each type has a Clone that builds a new instance from its values, and
 * IKConstraints.Clone also clones each of its six axis constraints.
 */
namespace EvviRex.ObjectModel3D
{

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
        /// The lower bound comes before the upper one, which is the order Clone passes them in.
        /// </summary>
        public IKJointConstraint(bool active, bool limited, double min, double max)
        {
            this.Active = active;
            this.Limited = limited;
            this.UpperLimit = max;
            this.LowerLimit = min;
        }

        public IKJointConstraint Clone()
        {
            return new IKJointConstraint(Active, Limited, LowerLimit, UpperLimit);
        }
    }

    public class IKChain
    {
        public string Name { get; set; }
        public int StartBone { get; set; }
        public int EndBone { get; set; }

        public IKChain Clone()
        {
            return new IKChain
            {
                Name = this.Name,
                StartBone = this.StartBone,
                EndBone = this.EndBone
            };
        }
    }


    public class IKConstraints
    {
        public IKJointConstraint XTrans { get; set; }
        public IKJointConstraint YTrans { get; set; }
        public IKJointConstraint ZTrans { get; set; }
        public IKJointConstraint XRot { get; set; }
        public IKJointConstraint YRot { get; set; }
        public IKJointConstraint ZRot { get; set; }

        public IKConstraints Clone()
        {
            // All six axis constraints must be assigned first. Creating an instance without
            // setting them leaves them null, and Clone calls Clone on each one.
            return new IKConstraints
            {
                XRot = this.XRot.Clone(),
                YRot = this.YRot.Clone(),
                ZRot = this.ZRot.Clone(),
                XTrans = this.XTrans.Clone(),
                YTrans = this.YTrans.Clone(),
                ZTrans = this.ZTrans.Clone()
            };
        }
    }
}
