namespace EvviRex.Utils
{
    /// <summary>
    /// Different versions of FS and P3D.
    /// FS2004 = 2002 file version id
    /// FSX    = 2004 file version id
    /// P3D    = 2008 file version id
    /// </summary>
    public enum FSVersion
    {
        unknown = 0,
	    FS2004,		// 2002 file version id
	    FSX,		// 2004 file version id
	    Prepar3D,	// 2008 file version id
        /// <summary>
        /// Implicit values follow declaration order: FS2004 is 1, through Prepar3Dv2, which is 4.
        /// </summary>
        Prepar3Dv2
    }
}
