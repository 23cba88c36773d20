namespace EvviRex.Object.Processor
{
  /// <summary>
  /// Enum for custom projection correction modes.
  /// </summary>
  public enum ProjectionCorrectionMode
  {
    /// <summary>No correction.</summary>
    None = 0,

    /// <summary>Correction from flat to round.</summary>
    FlatToRound = 1,

    /// <summary>Correction from round to flat.</summary>
    RoundToFlat = 2
  }
}
