/*
 * Lists four texture layout conventions, plus NotSpecified at value 4.
 */
namespace EvviRex.Object.DataModel;

public enum TextureLayoutStyle
{
    FS_P3D,
    MSFS,
    glTF,
    XPlane,
    NotSpecified
}
