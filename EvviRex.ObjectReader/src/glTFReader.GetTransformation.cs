/*
 * Converts one glTF node, read as a dynamic JSON object, into a Transformation, from its matrix or
 * its separate translation, rotation and scale.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D.DatastructSerialisation;
using EvviRex.Utils;
using Assimp;
using Assimp.Unmanaged;
using System;
namespace EvviRex.ObjectReader
{
	public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
	{
		#region OBJMemberFunction
		private Transformation GetTransformation(dynamic node)
		{
			Transformation transformation = new Transformation();
			// A present matrix takes precedence, so translation, rotation and scale on the same
			// node are not read.
			if (node.matrix != null)
			{
				// Consecutive entries fill each row in turn, so matrix[4] to matrix[7] become the
				// second row.
				double[,] elements = new double[4, 4]
				{
					{ Convert.ToDouble(node.matrix[0]), Convert.ToDouble(node.matrix[1]), Convert.ToDouble(node.matrix[2]), Convert.ToDouble(node.matrix[3]) },
					{ Convert.ToDouble(node.matrix[4]), Convert.ToDouble(node.matrix[5]), Convert.ToDouble(node.matrix[6]), Convert.ToDouble(node.matrix[7]) },
					{ Convert.ToDouble(node.matrix[8]), Convert.ToDouble(node.matrix[9]), Convert.ToDouble(node.matrix[10]), Convert.ToDouble(node.matrix[11]) },
					{ Convert.ToDouble(node.matrix[12]), Convert.ToDouble(node.matrix[13]), Convert.ToDouble(node.matrix[14]), Convert.ToDouble(node.matrix[15]) }
				};
				transformation.Matrix = new Matrix(elements);
			}
			else
			{
				// Each component is applied only when present; absent ones keep whatever the new
				// Transformation holds.
				if (node.translation != null)
				{
					transformation.SetTranslation(Convert.ToDouble(node.translation[0]), Convert.ToDouble(node.translation[1]), Convert.ToDouble(node.translation[2]));
				}
				if (node.rotation != null)
				{
					// The four quaternion values are passed in their stored order.
					transformation.SetRotationByQuaternion(Convert.ToDouble(node.rotation[0]), Convert.ToDouble(node.rotation[1]), Convert.ToDouble(node.rotation[2]), Convert.ToDouble(node.rotation[3]));
				}
				if (node.scale != null)
				{
					if (isAsoboOptimized)
					{
						// Non-uniform scale becomes its mean, so (1, 2, 3) gives a uniform 2.
						double d = (Convert.ToDouble(node.scale[0]) + Convert.ToDouble(node.scale[1]) + Convert.ToDouble(node.scale[2])) / 3.0;
						transformation.SetScale(d);
					}
					else
					{
						transformation.SetScale(Convert.ToDouble(node.scale[0]), Convert.ToDouble(node.scale[1]), Convert.ToDouble(node.scale[2]));
					}
				}
			}
			return transformation;
		}
		#endregion
	}
}
