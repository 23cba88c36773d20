namespace EvviRex.Utils
{
    /// <summary>
    /// Names of mouse rectangle tooltip, help and event IDs that ModelDef reads and writes by name.
    /// The simulator SDK's named ID table is not shipped: IDs are read and written as numbers
    /// (decimal or "0x" hex), which ModelDef.ParseId accepts.
    /// </summary>
    public enum MouseRectID
    {
        None = 0
    }
}
