/*
 * Batch operation that applies a night-texture material template to each material in an object
 * model.
 */
using System;
using EvviRex.ObjectModel3D;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;

namespace EvviRex.ObjectEditor {
    
	[Serializable]
	public class AddNightTexture: BatchOperator {
		public AddNightTexture() : base("Add night texture") {
		}

		public override String ToString() {
			return "Add night texture";
		}
		
		public override void Perform(ObjectModel obj, Scenery scen) {
			// One template instance is created per call and reused for every material in the list.
			MaterialTemplateNightTexture mtnt = new MaterialTemplateNightTexture();
			
			foreach (Material mtl in obj.MaterialList) {
				mtnt.Apply(obj, mtl);
			}
		}
	}
}
