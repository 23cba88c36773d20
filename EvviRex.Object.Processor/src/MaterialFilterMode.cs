namespace EvviRex.Object.Processor
{
  using System;

  /// <summary>
  /// Filter mode for material filter.
  /// </summary>
  public enum MaterialFilterMode
  {
    /// <summary>Exact equals.</summary>
    Equals = 0,

    /// <summary>RegEx contains.</summary>
    Contains = 1
  }
}
