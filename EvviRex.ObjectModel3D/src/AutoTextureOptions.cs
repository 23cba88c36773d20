namespace EvviRex.ObjectModel3D
{
	/// <summary>
	/// Identifies how a terrain tile should be auto textured.
	/// </summary>
	public enum AutoTextureOptions
	{
		// Do not auto texture this tile.
		none = 0,

		/// <summary>
		/// Values follow none in declaration order, so fit is 1.
		/// </summary>
		fit,

		fit_ratio,

		fit_limited,
	}
}
