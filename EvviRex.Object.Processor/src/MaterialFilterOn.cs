namespace EvviRex.Object.Processor
{
  using System;

  /// <summary>
  /// Filter setting for material filter.
  /// </summary>
  public enum MaterialFilterOn
  {
    /// <summary>Filter on display name.</summary>
    DisplayName = 0,

    /// <summary>Filter on filename of the diffuse texture.</summary>
    DiffuseTexture = 1
  }
}
