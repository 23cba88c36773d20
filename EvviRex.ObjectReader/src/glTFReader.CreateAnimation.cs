/*
 * Builds an Animation for one glTF animation channel, reading its sampler's input accessor as key
 * times and its output accessor as key values. Each key is made relative to the node's rest
 * Transformation, so the animation holds offsets from the rest pose. All times are multiplied by
 * the configured AnimationScaling. Keys are added one by one and sorted once at the end.
 */
using EvviRex.FSUtils;
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.XPUtils;
using Newtonsoft.Json;
using System;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        private Animation CreateAnimation(dynamic animation, int samplerIndex, string path, Transformation trans)
        {
            Animation a = new Animation();
            double scaling = ObjectReaderSettings.Default.AnimationScaling;
            if (animation.name != null)
                a.Name = animation.name;
            dynamic sampler = animation.samplers[samplerIndex];
            int inputIndex = sampler.input;
            int outputIndex = sampler.output;
            // Times and values are read as parallel arrays. The loops run over the time array's
            // length, so the value array needs at least that many entries.
            object[] timeAccessor = this.ReadAccessor(inputIndex, false, false, false);
            object[] valueAccessor = this.ReadAccessor(outputIndex, true, false, false);
            if (path == "translation")
            {
                var translation = trans.GetTranslation();
                for (int iFT = 0; iFT < timeAccessor.Length; iFT++)
                {
                    object[] value = (object[])valueAccessor[iFT];
                    // Example: with scaling 2, a time of 1.5 becomes a key at 3.
                    double time = scaling * Convert.ToDouble(timeAccessor[iFT]);
                    // Keys are offsets from the rest translation. For a value (5, 2, 0) and a rest
                    // translation (1, 2, 3), the key is (4, 0, -3).
                    double x = Convert.ToDouble(value[0]) - translation.x;
                    double y = Convert.ToDouble(value[1]) - translation.y;
                    double z = Convert.ToDouble(value[2]) - translation.z;
                    AnimationKey ak = new AnimationKey(time, x, y, z);
                    a.AddKey(ak, false);
                }
            }
            else if (path == "rotation")
            {
                // Rotation keys are only produced when the rest scale vector has a length above
                // zero. Otherwise this path returns an animation with no keys.
                if (trans.GetScales().Length() > 0)
                {
                    var rot = trans.GetRotation(AxisRotationOrder.XYZ);
                    Transformation rotTrans = new Transformation();
                    rotTrans.SetRotation(rot.x, rot.y, rot.z, AxisRotationOrder.XYZ);
                    // Combining each keyed rotation with this inverse turns the absolute glTF
                    // quaternion into a rotation relative to the node's rest rotation.
                    rotTrans = rotTrans.Inverse();

                    for (int iFT = 0; iFT < timeAccessor.Length; iFT++)
                    {
                        object[] value = (object[])valueAccessor[iFT];

                        Transformation t = new Transformation();
                        t.SetRotationByQuaternion(Convert.ToDouble(value[0]),
                            Convert.ToDouble(value[1]), Convert.ToDouble(value[2]), Convert.ToDouble(value[3]));
                        t = rotTrans.Multiply(t);

                        var rr = t.GetRotationAsQuaternion();
                        double time = scaling * Convert.ToDouble(timeAccessor[iFT]);
                        double x = rr.Data[0];
                        double y = rr.Data[1];
                        double z = rr.Data[2];
                        double w = rr.Data[3];
                        AnimationKey ak = new AnimationKey(time, x, y, z, w);
                        a.AddKey(ak, false);
                    }
                }
            }
            else if (path == "scale")
            { }
            else { throw new Exception("Unsupported animation type " + path); }
            // Runs after every key has been added, so keys may be added in any order.
            a.SortKeysAndSetLength();
            return a;
        }
    }
}
