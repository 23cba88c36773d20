/*
 * Declares the roof types and the interface that builds an ObjectModel from a footprint polygon,
 * roof type, height, slope and optional textures.
 */
using System;

using EvviRex.Geometry;
using EvviRex.Object.DataModel;

namespace EvviRex.Object.Processor.Building
{
	public enum RoofType
	{
		Flat,
		Hipped,
		Gabled
	}

	public interface IBuildingGenerator
	{
		ObjectModel CreateBuilding(Polygon footprint, RoofType roofType, double height, double slope, FootprintModification footprintMod = FootprintModification.None, BuildingTexture wallBuildingTexture = null, BuildingTexture roofBuildingTexture = null);
	}
}
