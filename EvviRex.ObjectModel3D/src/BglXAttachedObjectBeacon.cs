/*
 * Describes a beacon attached to a scenery object by a beacon kind and a base kind, set one at a
 * time or both from one integer code through SetBeaconType. Clone copies the shared
 * attached-object fields through CopyTo, then both beacon fields.
 */
namespace EvviRex.ObjectModel3D
{
	public class BglXAttachedObjectBeacon : BglXAttachedObject
	{
		public enum BeaconType
		{
			CIVILIAN,
			MILITARY
		}

		public enum BeaconBaseType
		{
			AIRPORT,
			SEA_BASE,
			HELIPORT,
		}

		public BeaconType Type { get; set; } = BeaconType.CIVILIAN;
		public BeaconBaseType BaseType { get; set; } = BeaconBaseType.AIRPORT;

		public override BglXAttachedObject Clone()
		{
			BglXAttachedObjectBeacon newObj = new BglXAttachedObjectBeacon();
			CopyTo( newObj );
			newObj.Type = Type;
			newObj.BaseType = BaseType;
			return newObj;
		}
		/// <summary>
		/// Codes 501–503 give civilian and 504–506 military beacons, each trio in airport,
		/// heliport, sea-base order; any other code leaves both fields unchanged.
		/// </summary>
		public void SetBeaconType( int type )
		{
			switch( type )
			{
				case 501:
					Type = BeaconType.CIVILIAN;
					BaseType = BeaconBaseType.AIRPORT;
					break;
				case 502:
					Type = BeaconType.CIVILIAN;
					BaseType = BeaconBaseType.HELIPORT;
					break;
				case 503:
					Type = BeaconType.CIVILIAN;
					BaseType = BeaconBaseType.SEA_BASE;
					break;
				case 504:
					Type = BeaconType.MILITARY;
					BaseType = BeaconBaseType.AIRPORT;
					break;
				case 505:
					Type = BeaconType.MILITARY;
					BaseType = BeaconBaseType.HELIPORT;
					break;
				case 506:
					Type = BeaconType.MILITARY;
					BaseType = BeaconBaseType.SEA_BASE;
					break;
				default:
					break;
			}
		}
	}
}
