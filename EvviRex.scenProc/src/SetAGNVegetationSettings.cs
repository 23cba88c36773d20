/*
 * Sets FS2004-style vegetation values on grid cells: each cell whose centre passes the filter gets
 * two vegetation classes, the share of class 1, a density, and a minimum and maximum height per
 * class on its autogen tile. Process reads the seven arguments by position, in the order
 * GetAttributeType declares. It visits cells in parallel and counts matches in a shared counter,
 * which is logged once the loop ends. The other overrides report fixed metadata, including the
 * request to split the grid after the step.
 */
using EvviRex.Interfaces;
using EvviRex.scenProc;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace EvviRex.scenProc
{
	/// <summary>
	/// Writes FS2004-style vegetation fields onto the autogen tile of every cell whose centre
	/// passes the filter. The step asks for the grid to be split afterwards.
	/// </summary>
	class SetAGNVegetationSettings : ProcStep
	{
        #region Implementation of ProcStep

        public override string Name()
		{
			return ("SETAGNVEGETATIONSETTINGS");
		}

		public override string SampleLine()
		{
			// The fields after the step name are the seven arguments, in the order Process indexes
			// them.
			return ("SETAGNVEGETATIONSETTINGS|filter|vegClass1|vegClass2|percentClass1|density|class1min;class1max|class2min;class2max");
		}

		public override string DescriptionText()
		{
			return ("Specify the vegetation settings for FS2004 style vegetation." + Environment.NewLine +
					"First two vegetation classes should be given, followed by the" + Environment.NewLine +
					"vegetation distribution between those classes (range 0.0-1.0)." + Environment.NewLine +
					"Next the vegetation density is given (range 0.0-1.0). Finally" + Environment.NewLine +
					"the minimum and maximum height is given for each class." + Environment.NewLine +
					"The filter can be used to test if the centre of the" + Environment.NewLine +
					"tile is within certain features. Or use * to set" + Environment.NewLine +
					"the vegetation settings on all tiles.");
		}

		public override ProcStepStatus Status()
		{
			return (ProcStepStatus.Normal);
		}

		public override string DepricatedReplacedBy()
		{
			return (string.Empty);
		}

		public override void Clean()
		{
		}

		public override int MinimumAttributes()
		{
			// Minimum and maximum are equal, so a line must carry exactly seven arguments.
			return (7);
		}

		public override int MaximumAttributes()
		{
			return (7);
		}

		public override SplitGridRequirement GetSplitGridRequirement()
		{
			return (SplitGridRequirement.After);
		}

		public override AttributeType GetAttributeType(int attributeNum)
		{
			// Any position past six returns None.
			switch (attributeNum)
			{
				case 0:
                    return (AttributeType.Filter);
				case 1:
				case 2:
                    return (AttributeType.VegetationClass);

				case 3:
				case 4:
                    return (AttributeType.Number);

				// The two height arguments are Number2 because each holds a min;max pair.
				case 5:
				case 6:
                    return (AttributeType.Number2);

				default:
					return (AttributeType.None);
			}
		}

		public override void Process(List<GridCell> cells, string[] arguments)
		{
			string filter = arguments[0];
			string vegClass1 = arguments[1];
			string vegClass2 = arguments[2];
			string percentVeg1 = arguments[3];
			string density = arguments[4];
			// Splitting on semicolons turns "2;10" into the minimum "2" and the maximum "10"; any
			// parts after the second are ignored.
			string[] class1Heights = arguments[5].Split(new char[] {';'});
			string[] class2Heights = arguments[6].Split(new char[] {';'});
			// All loop iterations share this counter, so it is only changed through Interlocked.
			int numVeg = 0;

			RaiseEventLogMessage("Setting autogen vegetation settings...", EventLogLevel.Minimal);
			Parallel.ForEach(cells, cell =>
			{
				// The filter tests the cell centre, not the features in the cell.
				if (cell.CenterIsWithin(filter))
				{
					Interlocked.Increment(ref numVeg);
					// Values are parsed inside the loop, so a bad argument throws from within
					// Parallel.ForEach as an AggregateException, after some cells may already be
					// set.
					cell.AutogenTile.VegetationClass1 = Convert.ToInt32(vegClass1);
					cell.AutogenTile.VegetationClass2 = Convert.ToInt32(vegClass2);
					// Invariant culture makes "0.5" read as one half whatever the system locale.
					cell.AutogenTile.PercentageVegetationClass1 = Convert.ToDouble(percentVeg1, CultureInfo.InvariantCulture);
					cell.AutogenTile.MaximumVegetationDensity = Convert.ToDouble(density, CultureInfo.InvariantCulture);
					// Each height argument needs both "min;max" parts, otherwise indexing [1]
					// throws.
					cell.AutogenTile.VegetationClass1MinHeight = Convert.ToDouble(class1Heights[0], CultureInfo.InvariantCulture);
					cell.AutogenTile.VegetationClass1MaxHeight = Convert.ToDouble(class1Heights[1], CultureInfo.InvariantCulture);
					cell.AutogenTile.VegetationClass2MinHeight = Convert.ToDouble(class2Heights[0], CultureInfo.InvariantCulture);
					cell.AutogenTile.VegetationClass2MaxHeight = Convert.ToDouble(class2Heights[1], CultureInfo.InvariantCulture);
				}
			});

			// This runs after Parallel.ForEach has returned, so every increment is already
			// counted.
			RaiseEventLogMessage(string.Format("Set vegetation settings for {0} cells", numVeg), EventLogLevel.Minimal);
		}
		#endregion
	}
}
