namespace EvviRex.Object.Processor
{
  /// <summary>
  /// Enum for batch output.
  /// </summary>
  public enum BatchOutputMode
  {
    /// <summary>No output.</summary>
    None = 0,

    /// <summary>Output all object models.</summary>
    Objects = 1,

    /// <summary>Output all scenery xml's.</summary>
    Scenery = 2
  }
}
