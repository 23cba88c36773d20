/*
 * A plain data holder pairing one string with two untyped values.
 */
using System;

namespace EvviRex.Object.DataModel
{
    public class Varience
    {

        public string Prop { get; set; }
        public object valA { get; set; }
        public object valB { get; set; }

    }
}
