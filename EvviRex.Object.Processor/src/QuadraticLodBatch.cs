/*
 * Batch step that adds a reduced LOD by quadric edge collapse, built from the object's highest
 * existing LOD into ToLOD. Only the triangle percentage and ground clamp weight are passed on; the
 * other creator settings keep their defaults. The constructor defaults are 50 percent, weight 10
 * and LOD 40.
 */
using System;
using EvviRex.Object.DataModel;
using System.ComponentModel;

namespace EvviRex.Object.Processor
{
	[Serializable]
	public class QuadraticLodBatch:BatchOperator
	{
		[Description("The LOD number of the new LOD being created")]
		[DisplayName("Target LOD")]
		[Browsable(true)]
		public int ToLOD { get; set; }

		[Description("The target amount of triangles (as percentage)")]
		[DisplayName("Triangle target")]
		[Browsable(true)]
		public int TriangleTarget { get; set; }

		[Description("The additional weight to add to vertices that are on or below the ground. Specify zero to assign no additional ground clamping weight,")]
		[DisplayName("Ground clamp")]
		[Browsable(true)]
		public double GroundClampWeight { get; set; }

		public QuadraticLodBatch():base("Create LOD (quadratic error)", true)
		{
			TriangleTarget = 50;
			GroundClampWeight = 10;
			ToLOD = 40;
		}
		
		public override void Perform(ObjectModel objectModel, Scenery scenery)
		{
			// GetLod changes objectModel in place, so its return value is not needed here.
			new QuadraticLodCreator
			{
				TriangleTarget = TriangleTarget,
				GroundClampWeight = GroundClampWeight,
			}.GetLod(objectModel, objectModel.GetHighestLod(-1), ToLOD);
		}
	}
}
