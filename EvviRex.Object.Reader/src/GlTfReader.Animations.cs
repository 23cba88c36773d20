/*
 * Builds one Animation from a single glTF animation sampler: it reads the sampler's time and value
 * accessors and turns each pair into a translation, rotation or scale key, taken relative to the
 * node's base Transformation. Keys are sorted and the length is set only after all of them are
 * added. GetTransformation gives that base Transformation from either the node's matrix or its
 * separate fields.
 */
using EvviRex.Geometry;
using System;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {
        private Animation CreateAnimation(dynamic animation, int samplerIndex, string path, Transformation trans)
        {
            Animation anim = new Animation();

            // Every key time is multiplied by this setting, so a scaling of 2 moves a sample at
            // 0.5 to 1.0.
            double animScale = ObjectReaderSettings.Default.AnimationScaling;

            if (animation.name != null)
            {
                anim.Name = animation.name;
            }

            dynamic animsampler = animation.samplers[samplerIndex];
            int accInputIndex = animsampler.input;
            int accOutputIndex = animsampler.output;

            // Each time entry pairs with the data entry at the same index, so data needs at least
            // as many entries as times.
            object[] times = ReadAccessor(accInputIndex, false, false);
            object[] data = ReadAccessor(accOutputIndex, true, false);

            if (path == "translation")
            {
                Vector3D translation = trans.GetTranslation();
                for (int i = 0; i < times.Length; i++)
                {
                    object[] xyz = (object[])data[i];
                    double time = animScale * Convert.ToDouble(times[i]);
                    // Subtracting the base translation makes the key an offset: base X 1 and
                    // sample X 3 give x = 2.
                    double x = Convert.ToDouble(xyz[0]) - translation.X;
                    double y = Convert.ToDouble(xyz[1]) - translation.Y;
                    double z = Convert.ToDouble(xyz[2]) - translation.Z;
                    AnimationKey key = new AnimationKeyTranslation(time, x, y, z);
                    anim.AddKey(key, false);
                }
            }
            else if (path == "rotation")
            {
                Quaternion quatTransformationInv = trans.GetRotationAsQuaternion();
                for (int i = 0; i < times.Length; i++)
                {
                    object[] xyzw = (object[])data[i];
                    //We assume a quaternion, who knows if this is true.
                    //XYZW,  i = 0, j = 1, k = 2, w = 3
                    Quaternion quat = new Quaternion(Convert.ToDouble(xyzw[0]), Convert.ToDouble(xyzw[1]), Convert.ToDouble(xyzw[2]), Convert.ToDouble(xyzw[3]));
                    // Premultiplying by the inverse of the base rotation leaves the rotation
                    // relative to the node's own rotation.
                    quat = Quaternion.Multiply(quatTransformationInv.Inverse(), quat);
                    AnimationKey key = new AnimationKeyRotation(animScale * Convert.ToDouble(times[i]), quat);
                    anim.AddKey(key, false);
                }
            }
            else if (path == "scale")
            {
                Vector3D scales = trans.GetScales();
                for (int i = 0; i < times.Length; i++)
                {
                    object[] xyz = (object[])data[i];
                    double time = animScale * Convert.ToDouble(times[i]);
                    // Dividing gives a factor relative to the base scale: base 2 and sample 4 give
                    // 2. A zero base component yields infinity or NaN.
                    double x = Convert.ToDouble(xyz[0]) / scales.X;
                    double y = Convert.ToDouble(xyz[1]) / scales.Y;
                    double z = Convert.ToDouble(xyz[2]) / scales.Z;
                    AnimationKey key = new AnimationKeyScale(time, x, y, z);
                    anim.AddKey(key, false);
                }
            }
            else if (path != "weights")
            {
                throw new NotSupportedException("Unsupported animation type " + path);

            }
            anim.SortKeysAndSetLength();

            return anim;
        }

        private Transformation GetTransformation(dynamic node)
        {
            
            // The matrix form is used only when the node has one, and the separate translate,
            // rotate and scale form is used otherwise.
            return node.matrix == null ? GetTranslateRotateScaleTransformation(node) : GetMatrixTransformation(node);
            
        }
    }
}
