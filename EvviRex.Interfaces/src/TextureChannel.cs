/*
 * Names the four color channels, declared blue, green, red, alpha, so B is 0 and A is 3.
 */
namespace EvviRex.Interfaces
{
	public enum TextureChannel
	{
		B, G, R, A
	};
}
