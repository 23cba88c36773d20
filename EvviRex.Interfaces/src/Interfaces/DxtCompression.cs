/*
 * Names texture compression kinds, each stored as an int value.
 */
namespace EvviRex.Interfaces.Interfaces;

public enum DxtCompression : int
{
  None = 0,
  DXT1 = 827611204,
  DXT3 = 861165636,
  DXT5_COLOR = 894720068,
  DXT5_SNORM = -1,
}
