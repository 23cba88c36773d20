/*
 * Builds a transformation from a node's optional translation, rotation and scale arrays, setting
 * only the parts the node actually has.
 */
using EvviRex.Geometry;
using EvviRex.Object.DataModel;
using System;
using EvviRex.Texture.Object;
using EvviRex.Object.Reader;
using EvviRex.Texture.Reader;
using EvviRex.Utils;
using EvviRex.Coordinates;

namespace EvviRex.Object.Reader
{
    public partial class GlTfReader : ObjectReader
    {

        private EvviRex.Geometry.Transformation GetTranslateRotateScaleTransformation(dynamic node)
        {

            EvviRex.Geometry.Transformation xform = new EvviRex.Geometry.Transformation();

            if (node.translation != null)
            {

                xform.SetTranslation(
                    Convert.ToDouble(node.translation[0]),
                    Convert.ToDouble(node.translation[1]),
                    Convert.ToDouble(node.translation[2])
                    );

            }

            if (node.rotation != null)
            {
                // The four rotation values go to the Quaternion constructor in the order they are
                // stored.
                xform.SetRotation(new EvviRex.Geometry.Quaternion(
                    Convert.ToDouble(node.rotation[0]),
                    Convert.ToDouble(node.rotation[1]),
                    Convert.ToDouble(node.rotation[2]),
                    Convert.ToDouble(node.rotation[3])
                    ));
            }

            if (node.scale != null)
            {

                // When this flag is set, the per-axis scale is replaced by its mean. For example,
                // a scale of (1, 2, 3) becomes a uniform 2.
                if(_isAsoboOptimized)
                {

                    double scale = (Convert.ToDouble(node.scale[0]) + Convert.ToDouble(node.scale[1]) + Convert.ToDouble(node.scale[2])) / 3.0;
                    xform.SetScale(scale);

                }
                else
                {
                    xform.SetScale(
                        Convert.ToDouble(node.scale[0]),
                        Convert.ToDouble(node.scale[1]),
                        Convert.ToDouble(node.scale[2])
                        );
                }

            }

            // Any part the node lacks keeps whatever the Transformation constructor set.
            return xform;

        }

    }     
}
