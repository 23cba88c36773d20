/*
 * Sets up the GDAL and OGR libraries for the process, then reports from the registered drivers
 * which raster and vector formats can be written and what file extension a raster format uses.
 * Initialize has to run before the listing methods, because they only see drivers that
 * registration has loaded. On Windows it also points GDAL at the plugins and gdal-data folders
 * beside the program.
 */
using OSGeo.GDAL;
using OSGeo.OGR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace EvviRex.scenProc.DataModel
{
    public static class Gdal
    {
        public static void Initialize()
        {
            // The plugin path must be set before AllRegister, since drivers are loaded during
            // registration. Plugins and gdal-data ship beside the program on Windows only; elsewhere
            // the system's GDAL finds its own.
            bool bundled = Path.DirectorySeparatorChar == '\\';
            if (bundled) SetGDALPluginsPath();
            OSGeo.GDAL.Gdal.AllRegister();
            // 500000000 bytes is about 477 MiB of raster block cache.
            OSGeo.GDAL.Gdal.SetCacheMax(500000000); // max cache size in byte
            Ogr.RegisterAll();

            if (bundled) OSGeo.GDAL.Gdal.SetConfigOption("GDAL_DATA", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\gdal-data");
            OSGeo.GDAL.Gdal.SetConfigOption("OGR_INTERLEAVED_READING", "YES");
            // From here on, GDAL errors are raised as .NET exceptions instead of only being
            // reported through return codes.
            OSGeo.GDAL.Gdal.UseExceptions();
        }

        private static void SetGDALPluginsPath()
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the plugin folder
            // always matches the bitness of the running process.
            if (IntPtr.Size == 4)
            {
                // x86
                Environment.SetEnvironmentVariable("GDAL_DRIVER_PATH", AppDomain.CurrentDomain.BaseDirectory + "x86" + "\\plugins");
            }
            else
            {
                // x64
                Environment.SetEnvironmentVariable("GDAL_DRIVER_PATH", AppDomain.CurrentDomain.BaseDirectory + "x64" + "\\plugins");
            }
        }

        public static List<string> GetOGRWriteDrivers()
        {
            List<string> output = new List<string>();
            for (int i = 0; i < Ogr.GetDriverCount(); i++)
            {
                OSGeo.OGR.Driver driver = Ogr.GetDriver(i);
                // Only vector drivers that can create a new data source are returned, listed by
                // their name.
                if (driver.TestCapability(Ogr.ODrCCreateDataSource))
                {
                    output.Add(driver.name);
                }
            }
            return output;
        }

        public static List<string> GetGDALWriteDrivers()
        {
            List<string> output = new List<string>();

            // Only drivers that can create or copy a data set are listed.
            for (int i = 0; i < OSGeo.GDAL.Gdal.GetDriverCount(); i++)
            {
                OSGeo.GDAL.Driver driver = OSGeo.GDAL.Gdal.GetDriver(i);
                if (driver.GetMetadataItem("DCAP_CREATE", null) == "YES" || driver.GetMetadataItem("DCAP_CREATECOPY", null) == "YES")
                {
                    output.Add(driver.ShortName);
                }
            }

            return output;
        }

        public static string GetExtension(string format)
        {
            // Looks up the raster driver by its short name and returns its DMD_EXTENSION metadata
            // item, which is null for a driver that declares none.
            return OSGeo.GDAL.Gdal.GetDriverByName(format).GetMetadataItem("DMD_EXTENSION", null);
        }
    }
}
