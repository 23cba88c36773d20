/*
 * A marker attribute with no data, allowed only on properties.
 */
using System;

namespace EvviRex.Object.DataModel
{
    [AttributeUsage(AttributeTargets.Property)]
    public class McxObjIgnore : Attribute
    {
    }
}
