/*
 * Batch step that renames an object to the Name property, adding a three-digit index when the
 * scenery holds more than one object.
 */
using EvviRex.ObjectModel3D;
using System;
namespace EvviRex.ObjectEditor
{
    [Serializable()]
    public class RenameObject : BatchOperator
    {
        public override string ToString()
        {
            return "Rename object";
        }

        public void Register()
        {
        }


        public bool AllowMultipleInstances()
        {
            return false;
        }


        public void Perform(ObjectModel obj, Scenery scen)
        {
            if (scen.ObjectModelList.Count > 1)
            {
                // The suffix is the object's position in the scenery list, zero-padded: Name
                // "House" at index 7 gives "House007".
                obj.Name = Name + scen.ObjectModelList.IndexOf(obj).ToString("000");
            }
            else
            {
                obj.Name = Name;
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        [System.ComponentModel.Description("Name")]
        [System.ComponentModel.Browsable(true)]
        public string Name { set; get; }

        public RenameObject()
        {

        }
    }
}
