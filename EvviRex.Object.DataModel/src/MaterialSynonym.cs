/*
 * A property attribute that stores one name, returned by GetSynonym, of another property whose
 * support also counts.
 */
using System;

namespace EvviRex.Object.DataModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class MaterialSynonym : Attribute
    {
        private string _synonym;

        public MaterialSynonym(string synonym)
        {
            _synonym = synonym;
        }
        public string GetSynonym()
        {
            return _synonym;
        }
    }
}
