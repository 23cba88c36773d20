/*
 * Moves every vertex of the features that match the filter, in all cells, using a per-axis linear
 * map. The map is fixed by two reference points in the features' current coordinates and the two
 * lon;lat positions they should land on. Process parses the four x;y strings with CreateVector,
 * derives a scale and an offset, and applies them to x and y in parallel across cells, leaving z
 * untouched.
 */
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.scenProc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace EvviRex.scenProc.Steps
{
    public class ScaleFeatures : ProcStep
    {
        #region Implementation of ProcStep

        public override string Name()
        {
            return ("SCALEFEATURES");
        }

        public override string SampleLine()
        {
            return ("SCALEFEATURES|filter|x1;y1|x2;y2|lon1;lat1|lon2;lat2");
        }

        public override string DescriptionText()
        {
            return ("Scale the features that match the filter based on" + Environment.NewLine +
                    "two reference points in the current coordinates" + Environment.NewLine +
                    "system of the features and the latitude and" + Environment.NewLine +
                    "longitude positions that match those points");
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
            return (5);
        }

        public override int MaximumAttributes()
        {
            return (5);
        }

        public override SplitGridRequirement GetSplitGridRequirement()
        {
            return (SplitGridRequirement.None);
        }

        public override AttributeType GetAttributeType(int attributeNum)
        {
            switch (attributeNum)
            {
                case 0:
                    return (AttributeType.Filter);
                case 1:
                case 2:
                case 3:
                case 4:
                    return (AttributeType.Number2);

                default:
                    break;
            }

            return (AttributeType.None);
        }

        public override void Process(List<GridCell> cells, string[] arguments)
        {
            string filter = arguments[0];
            string fromPos = arguments[1];
            string toPos = arguments[2];
            string fromLatLon = arguments[3];
            string toLatLon = arguments[4];

            Vector3d from = CreateVector(fromPos);
            Vector3d to = CreateVector(toPos);

            Vector3d lleft = CreateVector(fromLatLon);
            Vector3d rright = CreateVector(toLatLon);

            // The scale per axis is the target span divided by the source span. For example,
            // points (0,0) and (100,200) mapped to (4,52) and (5,53) give scale x 0.01 and y
            // 0.005. The two reference points must differ on both axes.
            Vector3d scale = (rright - lleft) / (to - from);
            // The offset makes the first reference point land exactly on the first lon;lat
            // position. In the example, translate is (4,52), so (100,200) becomes (5,53).
            Vector3d translate = (lleft - from * scale);

            int curCell = 0;
            int numCell = cells.Count;

            Parallel.ForEach(cells, cell =>
            {
                RaiseProgressMessage(Convert.ToDouble(curCell) / Convert.ToDouble(numCell), "Placing point features");
                curCell++;
                foreach (BaseFeature feat in cell.FilteredFeatures(filter))
                {
                    for (int i = 0; i < feat.NumberOfVertices(); i++)
                    {
                        Vector3d pos = feat.GetVertex(i);
                        // Vertices are updated through the vector that GetVertex returns, and only
                        // x and y change.
                        pos.x = pos.x * scale.x + translate.x;
                        pos.y = pos.y * scale.y + translate.y;
                    }
                }
            });
        }
        #endregion

        #region Convenience methods

        private Vector3d CreateVector(string pos)
        {
            // Splits an "a;b" string into x and y with the invariant culture, so 4.5;52.1 gives x
            // 4.5 and y 52.1, and z keeps its default. Positions given as lon;lat therefore put
            // longitude in x and latitude in y.
            string[] xy = pos.Split(new char[] { ';' });

            Vector3d v = new Vector3d()
            {
                x = Convert.ToDouble(xy[0], CultureInfo.InvariantCulture),
                y = Convert.ToDouble(xy[1], CultureInfo.InvariantCulture)
            };

            return (v);
        }
        #endregion
    }
}
