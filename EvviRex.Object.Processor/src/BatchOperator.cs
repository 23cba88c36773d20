/*
 * Base class for the operators that BatchConverter runs on each object model. Subclasses implement
 * Perform and pass a description, which ToString returns as display text and which the factory
 * uses as its lookup key.
 */
using System.ComponentModel;
using System;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor
{
    public abstract class BatchOperator : IBatchOperator
    {
        public abstract void Perform(ObjectModel objectModel, Scenery scenery);

        protected BatchOperator(string description, bool allowMultipleInstances = false)
        {
            AllowMultipleInstances = allowMultipleInstances;
            Description = description;
        }

        [Browsable(false)]
        public bool AllowMultipleInstances { get; }

        [Browsable(false)]
        public string Description { get; }

        public override string ToString()
        {
            return Description;
        }
    }
}
