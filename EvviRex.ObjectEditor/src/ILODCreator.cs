/*
 * Interface deriving an ObjectModel from one LOD to another, with a name.
 */
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
	public interface ILODCreator
	{
		ObjectModel GetLOD(ObjectModel obj, int fromLOD, int toLOD);
		string GetName();
	}
}
