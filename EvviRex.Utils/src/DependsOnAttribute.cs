/*
 * Marks any code element with a single dependency name, read back through the Dependency property.
 */
using System;

namespace EvviRex.Utils
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(string dependency)
        {
            Dependency = dependency;
        }

        public string Dependency { get; }
    }
}
