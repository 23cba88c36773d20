/*
 * Declares a cloneable transform step that maps a Vector3D, optionally at a given time, and
 * exposes its Transformation.
 */
namespace EvviRex.Geometry;

public interface ITransformItem
{
    ITransformItem Clone();
    Vector3D Apply(Vector3D dataIn);
	Vector3D Apply(Vector3D dataIn, double time);
    Transformation GetTransformation(double time = 0);
    double GetLength();
    bool IsAnimation();
    void ApplyTransformation(Transformation trans);
    bool Equals(object obj);
    int GetHashCode();
}
