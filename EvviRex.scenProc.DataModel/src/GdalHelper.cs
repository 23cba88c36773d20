/*
 * Lists the GDAL raster drivers and OGR vector drivers that can write output, and looks up a
 * raster driver's default file extension. Each call queries the drivers registered with GDAL at
 * that moment.
 */
using OSGeo.GDAL;
using OSGeo.OGR;

namespace EvviRex.scenProc.DataModel
{
    public static class GdalHelper
    {
        /// <summary>
        /// Walks every registered OGR driver by index and keeps the name of each one that reports
        /// the create-data-source capability, in registration order.
        /// </summary>
        public static List<string> GetOGRWriteDrivers()
        {
            List<string> vectorDrivers = new List<string>();
            for (int i = 0; i < Ogr.GetDriverCount(); i++)
            {
                OSGeo.OGR.Driver drv = Ogr.GetDriver(i);
                if (drv.TestCapability(Ogr.ODrCCreateDataSource))
                {
                    vectorDrivers.Add(drv.name);
                }
            }
            return vectorDrivers;
        }

        /// <summary>
        /// Returns the short name of every registered raster driver that can create or copy a
        /// data set.
        /// </summary>
        public static List<string> GetGDALWriteDrivers()
        {
            List<string> gdalDrivers = new List<string>();
            for (int i = 0; i < OSGeo.GDAL.Gdal.GetDriverCount(); i++)
            {
                OSGeo.GDAL.Driver drv = OSGeo.GDAL.Gdal.GetDriver(i);
                // A driver qualifies if either metadata item is exactly "YES"; a missing item
                // fails both tests.
                if (drv.GetMetadataItem("DCAP_CREATE", null) == "YES" || drv.GetMetadataItem("DCAP_CREATECOPY", null) == "YES")
                {
                    gdalDrivers.Add(drv.ShortName);
                }
            }

            return gdalDrivers;
        }

        public static string? GetExtension(string format)
        {
            // format must name a registered driver, because the driver lookup's result is
            // dereferenced directly; the result is null when the driver declares no extension.
            return OSGeo.GDAL.Gdal.GetDriverByName(format).GetMetadataItem("DMD_EXTENSION", null);
        }
    }
}
