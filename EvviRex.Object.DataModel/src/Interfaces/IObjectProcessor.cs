/*
 * Declares a single operation that acts on a given ObjectModel.
 */
namespace EvviRex.Object.DataModel.Interfaces;

public interface IObjectProcessor
{
    void Perform(ObjectModel objectModel);
}
