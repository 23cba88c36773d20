/*
 * Two-channel color whose components are held in an Emgu CV MCvScalar.
 */
using Emgu.CV;
using Emgu.CV.Structure;

namespace EvviRex.scenProc.DataModel;

public struct Ab : IColor
{
    public int Dimension => 2;

    public MCvScalar MCvScalar { get; set; }
}
