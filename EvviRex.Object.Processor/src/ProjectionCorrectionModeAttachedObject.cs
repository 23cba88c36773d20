namespace EvviRex.Object.Processor
{
  /// <summary>
  /// Enum for custom projection correction modes of attached objects.
  /// </summary>
  public enum ProjectionCorrectionModeAttachedObject
  {
    /// <summary>No correction.</summary>
    None = 0,

    /// <summary>Correction from flat to round, only y coordinates converted.</summary>
    FlatToRound = 1,

    /// <summary>Correction from flat to round, only x and y coordinates converted.</summary>
    FlatToRoundXy = 2,

    /// <summary>Correction from round to flat, only y coordinates converted.</summary>
    RoundToFlat = 3,

    /// <summary>Correction from round to flat, only x and y coordinates converted.</summary>
    RoundToFlatXy = 4
  }
}
