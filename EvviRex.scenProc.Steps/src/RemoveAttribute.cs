/*
 * Removes named attributes from every feature in every grid cell. The single argument is split on
 * semicolons, and each name is removed from a feature only where that feature reports having it.
 */
using EvviRex.Interfaces.Events;
using EvviRex.scenProc.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.scenProc.Steps
{
    class RemoveAttribute : ProcStep
    {
        /// <summary>
        /// Validate accepts exactly one argument, because it checks the argument count against this
        /// array.
        /// </summary>
        public RemoveAttribute() : base("RemoveAttribute", "Remove attributes from features.", new int[] { 1 })
        {
            AddArgumentDefinition(Arguments.StepArgumentType.String, "names", "The names of the attributes that should be removed.");
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string attributeNames = arguments[0];
            // A value such as "height;roof" gives the two names height and roof, and each is
            // checked on its own.
            string[] names = attributeNames.Split(';');

            RaiseEventLogMessage(string.Format("Removing attributes with names: {0}", attributeNames), EventLogLevel.Information);

            foreach (GridCell cell in cells)
            {
                foreach (BaseFeature feature in cell.Features)
                {
                    foreach (string name in names)
                    {
                        if (feature.HasAttribute(name))
                        {
                            feature.RemoveAttribute(name);
                        }
                    }
                }
            }
        }
    }
}
