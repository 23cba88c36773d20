/*
 * Numbers four axis conventions explicitly, with FS at 0.
 */
namespace EvviRex.Object.DataModel;

public enum UpAxis
{
    FS = 0,
    RightHandedYUp = 1,
    RightHandedZUp = 2,
    LeftHandedYDown = 3
}
