using EvviRex.FSUtils;
using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvviRex.ObjectConverter
{
    /// <summary>
    /// Maps model guids to lower-case library file names and renames objects whose guid appears in
    /// that table.
    /// </summary>
    public class MatchFileNames
    {
        private Dictionary<Guid, string> guidDict;               //!< Holds the guid to filename conversion table

        //! Match the filenames and write them to the ObjectModel.
        /*!
         *  First a guid to name conversion table is read and than a guid to filename conversion table is read and applied,
         *  resulting is a guid to filename conversion table. Thereafter the conversion is applied to all objects.
         */
        public void MatchNames(string xmlFile, IList<ObjectModel> objects)
        {
            // The table must be filled before matching, since MatchObjectNames reads guidDict and
            // would fail while it is still null.
            FillGUIDDict(xmlFile);
            MatchObjectNames(objects);
        }

        //! Fills the guid to name conversion table
        /*!
         * \param xmlFile the name of the XML file
         */
        private void FillGUIDDict(string xmlFile)
        {
            // A new table per call, so names from an earlier XML file never leak into a later
            // match.
            guidDict = new Dictionary<Guid, string>();
            XmlDocument document = new XmlDocument();
            document.Load(xmlFile);

            XmlNodeList nodeList = document.DocumentElement.SelectNodes("ModelData");
            foreach (XmlNode node in nodeList)                      //For all scenery objects
            {
                // ModelData entries without a name attribute are skipped; one with a name but no
                // sourceFile attribute throws on filenameNode.Value.
                XmlNode guidNode = node.Attributes.GetNamedItem("name");                //Retrieve the guid,
                if (guidNode != null)
                {
                    XmlNode filenameNode = node.Attributes.GetNamedItem("sourceFile");  //and the filename
                    // The guid is converted to the FSX form before parsing, so the keys match the
                    // guids held by the ObjectModels.
                    string temp = GuidConverter.FS2004toFSX(guidNode.Value);        //Convert the guid from the fs2004 xml format to the fsx xml format

                    string shortFileName = Path.GetFileNameWithoutExtension(filenameNode.Value).ToLower();      //Convert the filename to the corresponding name in the library
                    // Dictionary.Add throws if two ModelData entries carry the same guid.
                    guidDict.Add(new Guid(temp), shortFileName);                      //and add the guid with correct name to the conversion table
                }
            }
        }

        //! Sets the filenames of all the models to the correct name
        /*!
         * \param objects the list of objects
         */
        private void MatchObjectNames(IList<ObjectModel> objects)
        {
            foreach (ObjectModel objModel in objects)               //For all objects
            {
                // Objects whose guid is not in the table keep their current name.
                if (guidDict.ContainsKey(objModel.GUID))            //if guid is found in table
                    objModel.Name = guidDict[objModel.GUID];        //Change the filename
            }
        }
    }
}
