/*
 * Names the seasons, with None at -1 before Spring.
 */
namespace EvviRex.ObjectModel3D
{
	public enum Season
	{
		None = -1,

		Spring = 0,
		
		Summer,

		Fall,

		Winter,

		HeavyWinter,

		Winter2,
        /// <summary>
        /// Equals 6, the count of Spring through Winter2.
        /// </summary>
        Max

    }

}
