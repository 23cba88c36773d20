/*
 * Tries a fixed, ordered set of format-specific loaders behind one ITextureLoader. The constructor
 * builds the list once. Read walks the list in order and returns the first non-null result from a
 * loader whose Validate did not answer No. Validate reports the highest EValidTexture that any
 * loader gives. CleanUp here is empty, because each loader's CleanUp is called right after its own
 * attempt.
 */
using EvviRex.TextureObject;

using System.Collections.Generic;

namespace EvviRex.TextureLoader
{
    public class AllTextureLoader : ITextureLoader
    {
        private readonly List<ITextureLoader> mTextureLoaderList;

        public AllTextureLoader()
        {
            mTextureLoaderList = new List<ITextureLoader>();

            // List order is priority: DDSLoader is tried before PfimLoader, so a .dds file only
            // reaches Pfim when DDSLoader rejects it, throws or returns null.
            DDSLoader ddsLoader = new DDSLoader();
            mTextureLoaderList.Add(ddsLoader);

            PfimLoader pfimLoader = new PfimLoader();
            mTextureLoaderList.Add(pfimLoader);

            BMPLoader bmpLoader = new BMPLoader();
            mTextureLoaderList.Add(bmpLoader);

            PSDLoader psdLoader = new PSDLoader();
            mTextureLoaderList.Add(psdLoader);

            GenericLoader genLoader = new GenericLoader();
            mTextureLoaderList.Add(genLoader);

            RGBLoader rgbLoader = new RGBLoader();
            mTextureLoaderList.Add(rgbLoader);

            R8Loader r8Loader = new R8Loader();
            mTextureLoaderList.Add(r8Loader);
        }

        public TextureImage Read(string filename)
        {
            TextureImage tex = null;

            foreach (ITextureLoader item in mTextureLoaderList)
            {
                // An exception from a loader's Validate or Read is swallowed so the next loader
                // gets its turn; if none succeeds the result is null.
                try
                {
                    if (item.Validate(filename) != EValidTexture.No)
                    {
                        tex = item.Read(filename);

                        if (tex != null)
                        {
                            tex.Path = filename;
                            return tex;
                        }
                    }
                }
                catch { }
                finally
                {
                    // Runs after every attempt, the successful return included, so no loader keeps
                    // its reader open between calls.
                    item.CleanUp();
                }
            }

            return tex;
        }

        public EValidTexture Validate(string filename)
        {
            EValidTexture result = EValidTexture.No;

            foreach (ITextureLoader loader in mTextureLoaderList)
            {
                EValidTexture loadResult = loader.Validate(filename);

                // Relies on the enum's numeric order: starting from No, a single Yes among Nos
                // gives Yes.
                if (loadResult > result)
                    result = loadResult;
            }

            return result;
        }

        public void CleanUp()
        {

        }
    }
}
