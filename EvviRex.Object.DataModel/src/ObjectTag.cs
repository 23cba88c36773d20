/*
 * Defines two tag values, both prefixed ProjectCorrection, numbered 0 and 1.
 */
namespace EvviRex.Object.DataModel;

public enum ObjectTag
{
    ProjectCorrectionAttachedObjects,
    ProjectCorrectionGeometry
}
