/*
 * Interface for an operation applied to an ObjectModel with a Scenery.
 */
using EvviRex.ObjectModel3D;
using System.Windows.Forms;

namespace EvviRex.ObjectEditor
{
	public interface BatchOperator
	{
		void Perform(ObjectModel obj, Scenery scen);
		bool AllowMultipleInstances();
		void Register();
	}
}
