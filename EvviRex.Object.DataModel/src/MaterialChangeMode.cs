/*
 * Names three material change modes with explicit values, where None is 0.
 */
namespace EvviRex.Object.DataModel;

public enum MaterialChangeMode
{
    None = 0,
    FS2004 = 1,
    FSX = 2
}
