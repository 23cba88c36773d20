/*
 * Collects the texture file names used by every object reference of a scenery into one list
 * without duplicates and writes them to a text file, one name per line, in order of first
 * appearance.
 */
#region ================== Namespaces

using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace EvviRex.LibraryCreatorXML
{
    internal class TextureListing
    {
        #region ================== Constructor

        public TextureListing(Scenery scenery)
        {
            activeScenery = scenery;
        }
        #endregion

        #region ================== Methods

        public void Create(string filename)
        {
            // The list is rebuilt on each Create call, so names from an earlier call are not
            // carried over; a scenery with no textures yields an empty file.
            usedTextures = new List<string>();
            foreach (ObjectReference objectRef in activeScenery.ObjectReferenceList)
            {
                AddUsedTextures(objectRef);
            }
            StreamWriter TXTFile;
            // Append is false, so any existing file is overwritten.
            TXTFile = new StreamWriter(filename, false);
            foreach (string textureFilename in usedTextures)
            {
                TXTFile.WriteLine(textureFilename);
            }
            TXTFile.Close();
        }
        #endregion
        #region ================== Private methods

        private void AddUsedTextures(ObjectReference objectRef)
        {
            foreach (string textureFilename in objectRef.Statistics.TextureList)
            {
                // Contains uses ordinal, case-sensitive string equality, so names differing only
                // in case are both kept.
                if (!usedTextures.Contains(textureFilename))
                {
                    usedTextures.Add(textureFilename);
                }
            }
        }
        #endregion
        #region ================== Variables

        private readonly Scenery activeScenery;
        private List<string> usedTextures;
        #endregion
    }
}
