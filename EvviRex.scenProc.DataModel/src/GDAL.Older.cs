using System;
using System.Collections.Generic;
using System.IO;
using OSGeo.GDAL;
using OSGeo.OSR;

namespace EvviRex.scenProc.DataModel
{
    /// <summary>
    /// GDAL initialisation
    /// </summary>
    public static class GDAL
    {
        /// <summary>
        /// Initializes the GDAL module, must be called before using the module
        /// </summary>
        public static void Initialize()
        {
            // The driver search path has to be set before the drivers are registered, or plugin
            // drivers for this process bitness are not found.
            SetGDALPluginsPath();

            Gdal.AllRegister();
            // Caps GDAL's block cache at 500,000,000 bytes (5 * 100000000).
            Gdal.SetCacheMax(5 * 100000000);

            OSGeo.OGR.Ogr.RegisterAll();
            Gdal.SetConfigOption("GDAL_DATA", Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\gdal-data");
            Gdal.SetConfigOption("OGR_INTERLEAVED_READING", "YES");

            // From here on GDAL errors are thrown as exceptions, which the raster loading code
            // catches.
            Gdal.UseExceptions();
        }

        private static void SetGDALPluginsPath()
        {
            // A 4-byte pointer means a 32-bit process, so the x86 plugin folder must be used.
            if (IntPtr.Size == 4) // 32BitsProcess
                System.Environment.SetEnvironmentVariable("GDAL_DRIVER_PATH", AppDomain.CurrentDomain.BaseDirectory + @"x86\plugins");
            else // 64Bits process
                System.Environment.SetEnvironmentVariable("GDAL_DRIVER_PATH", AppDomain.CurrentDomain.BaseDirectory + @"x64\plugins");
        }

        /// <summary>
        /// Returns all vector formats that are writable by GDAL
        /// </summary>
        /// <returns>A list of vector formats</returns>
        public static List<string> GetOGRWriteDrivers()
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < OSGeo.OGR.Ogr.GetDriverCount(); i++)
            {
                OSGeo.OGR.Driver drv = OSGeo.OGR.Ogr.GetDriver(i);
                // Only drivers that can create a data source are listed.
                if (drv.TestCapability(OSGeo.OGR.Ogr.ODrCCreateDataSource))
                {
                    ret.Add(drv.name);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns all raster formats that are writable by GDAL
        /// </summary>
        /// <returns>A list of raster formats</returns>
        public static List<string> GetGDALWriteDrivers()
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < Gdal.GetDriverCount(); i++)
            {
                Driver drv = Gdal.GetDriver(i);
                // Only drivers that can create or copy a data set are listed.
                if (drv.GetMetadataItem("DCAP_CREATE", null) == "YES" || drv.GetMetadataItem("DCAP_CREATECOPY", null) == "YES")
                {
                    ret.Add(drv.ShortName);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the prefered extension of a raster format
        /// </summary>
        /// <param name="format">The shortname of the raster format</param>
        /// <returns></returns>
        public static string GetExtension(string format)
        {
            // Throws if the format name is unknown, because the driver lookup returns null.
            return Gdal.GetDriverByName(format).GetMetadataItem("DMD_EXTENSION", null);
        }
    }
}
