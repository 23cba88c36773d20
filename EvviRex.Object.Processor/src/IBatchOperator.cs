namespace EvviRex.Object.Processor
{
  using System;

  using EvviRex.Object.DataModel;
  using EvviRex.Object.DataModel.Interfaces;

  /// <summary>
  /// Interface that all ObjectModel and Scenery batch operators must implement.
  /// Similar to IObjectProcessor, but this interface allows to access Scenery data as well.
  /// </summary>
  public interface IBatchOperator
  {
    /// <summary>
    /// Performs processing of the ObjectModel.
    /// Can modify the scene graph and other sections.
    /// </summary>
    /// <param name="objectModel">The ObjectModel.</param>
    /// <param name="scenery">The Scenery (may not be null).</param>
    void Perform(ObjectModel objectModel, Scenery scenery);
  }
}
