/*
 * Holds a beacon attached object as two enums, one saying whether it is civilian or military and
 * one saying what kind of base it serves, and can set both from one numeric code. Clone builds a
 * new instance, lets the base CopyTo fill the inherited fields and then copies the two enums.
 */
namespace EvviRex.Object.DataModel {
    public class BglXAttachedObjectBeacon : BglXAttachedObject {
        public enum BeaconType {
            CIVILIAN,
            MILITARY
        }

        public BeaconType Type { get; set; }

        public enum BeaconBaseType {
            AIRPORT,
            SEA_BASE,
            HELIPORT
        }

        public BeaconBaseType BaseType { get; set; }

        public override BglXAttachedObject Clone() {
            BglXAttachedObjectBeacon obj = new BglXAttachedObjectBeacon();
            this.CopyTo(obj);
            obj.Type = Type;
            obj.BaseType = BaseType;
            return obj;
        }

        public void SetBeaconType(int type) {
            // Codes 501 to 503 are civilian and 504 to 506 military. Within each triple the order
            // is airport, heliport, sea base, which differs from the enum's declaration order, so
            // the mapping can't be worked out from enum values. For example, 505 gives MILITARY
            // and HELIPORT. Any other code leaves both properties as they were.
            switch (type) {
                case 501:
                    this.Type = BeaconType.CIVILIAN;
                    this.BaseType = BeaconBaseType.AIRPORT;
                    break;
                case 502:
                    this.Type = BeaconType.CIVILIAN;
                    this.BaseType = BeaconBaseType.HELIPORT;
                    break;
                case 503:
                    this.Type = BeaconType.CIVILIAN;
                    this.BaseType = BeaconBaseType.SEA_BASE;
                    break;
                case 504:
                    this.Type = BeaconType.MILITARY;
                    this.BaseType = BeaconBaseType.AIRPORT;
                    break;
                case 505:
                    this.Type = BeaconType.MILITARY;
                    this.BaseType = BeaconBaseType.HELIPORT;
                    break;
                case 506:
                    this.Type = BeaconType.MILITARY;
                    this.BaseType = BeaconBaseType.SEA_BASE;
                    break;
                default:
                    break;
            }
        }
    }
}
