/*
 * A parking area placed at a latitude and longitude with a list of vertices; Clone rebuilds it
 * from the coordinates and re-adds each vertex.
 */
namespace EvviRex.Object.DataModel {
    public class CarParking : GenericPlacement {
        public System.Collections.Generic.List<Geometry.Vector3D> Vertices { get; set; }

        public CarParking() {
            this.Vertices = new System.Collections.Generic.List<Geometry.Vector3D>();
        }

        public CarParking(double lat, double lon) : this() {
            this.Latitude = lat;
            this.Longitude = lon;
        }

        public CarParking Clone() {
            CarParking obj = new CarParking(this.Latitude, this.Longitude);
            // The new list holds the same Vector3D objects, so changing a vertex in place shows in
            // both copies.
            foreach (Geometry.Vector3D v in this.Vertices) {
                obj.AddVertex(v);
            }

            return obj;
        }

        public void AddVertex(Geometry.Vector3D pos) {
            this.Vertices.Add(pos);
        }
    }
}
