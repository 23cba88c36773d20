namespace EvviRex.ObjectModel3D
{
	public enum MaterialViewMode
	{
		/// <summary>
		/// All comes first, so it is 0 and the target simulators start at 1; reordering changes
		/// stored numbers.
		/// </summary>
		All,	

		/// <summary>
		/// Uses same layout as P3Dv44_PBR
		/// </summary>
		Generic,

		/// <summary>
		/// Uses 7000 layout
		/// </summary>
		FS2004,

		/// <summary>
		/// Uses 7000 layout
		/// </summary>
		FSX,
		
		/// <summary>
		/// Uses 8000 layout, 4 textures
		/// </summary>
		P3Dv4,

		/// <summary>
		/// Uses 8000 layout, 7 textures
		/// </summary>
		P3Dv44_PBR,

		/// <summary>
		/// Uses 9000 layout, 8 textures
		/// </summary>
		MSFS,

		/// <summary>
		/// Uses 10000 layout, 15 textures
		/// </summary>
		XPlane,

		/// <summary>
		/// Uses same material properties as <see cref="Generic"/> but packs standard P3D textures..
		/// </summary>
		AeroFly

	}
}
