namespace EvviRex.scenProc.Steps
{
    // Argument positions of the steps that index their arguments by name, in the order of their
    // argument definitions.
    public partial class SplitGrid
    {
        private enum Args { Size, BoundBox, ExcludeFilter, Buffer }
    }

    public partial class SimplifyFeature
    {
        private enum Args { Filter, Tolerance }
    }

    public partial class UnloadFeatures
    {
        private enum Args { Filter }
    }

    partial class SetAgnVegetationSettings
    {
        private enum Args { Filter, VegClass1, VegClass2, PercentVeg1, Density, Class1Heights, Class2Heights }
    }

    partial class SetAgnRowHouseTexture
    {
        private enum Args { Filter, RowHouseTexture }
    }
}
