/*
 * Orders six complexity levels from VERY_SPARSE to EXTREMELY_DENSE, valued 0 to 5.
 */
namespace EvviRex.Object.DataModel;

public enum ImageComplexity
{
    VERY_SPARSE,
    SPARSE,
    NORMAL,
    DENSE,
    VERY_DENSE,
    EXTREMELY_DENSE
}
