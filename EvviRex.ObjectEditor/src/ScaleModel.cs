/*
 * Batch step that scales an object by separate x, y and z factors through ObjectModel.Scale,
 * optionally scaling its LOD values as well.
 */
using EvviRex.ObjectModel3D;
using System;

namespace EvviRex.ObjectEditor
{
    [Serializable()]
    public class ScaleModel : BatchOperator
    {
        /// <summary>
        /// X scale factor to apply
        /// </summary>
        [System.ComponentModel.Description("X scale factor to apply")]
        [System.ComponentModel.Browsable(true)]
        public double ScaleX { set; get; }

        /// <summary>
        /// Y scale factor to apply
        /// </summary>
        [System.ComponentModel.Description("Y scale factor to apply")]
        [System.ComponentModel.Browsable(true)]
        public double ScaleY { set; get; }

        /// <summary>
        /// Z scale factor to apply
        /// </summary>
        [System.ComponentModel.Description("Z scale factor to apply")]
        [System.ComponentModel.Browsable(true)]
        public double ScaleZ { set; get; }

        /// <summary>
        /// Scale LOD values as well
        /// </summary>
        [System.ComponentModel.Description("Scale LOD values as well")]
        [System.ComponentModel.Browsable(true)]
        public bool ScaleLOD { set; get; }


        public ScaleModel()
        {
            // Defaults are a factor of 1 on every axis with LOD values left alone, so an unedited
            // step asks for no change in size.
            ScaleX = 1;
            ScaleY = 1;
            ScaleZ = 1;
            ScaleLOD = false;
        }

        public override string ToString()
        {
            return "Scale model";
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
            // All three factors and the LOD flag are passed to the model exactly as set, including
            // zero or negative factors.
            obj.Scale(ScaleX, ScaleY, ScaleZ, ScaleLOD);
        }
    }
}
