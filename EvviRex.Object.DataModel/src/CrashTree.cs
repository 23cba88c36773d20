/*
 * Collision part whose shape comes from an octree of cells covering the box from Position to
 * Position + Size. Each node is an array of eight entries added through AddNode, and node 0 is the
 * root. GenerateGeometry walks the tree from node 0, turns every filled cell into a box and writes
 * all the boxes as one geometry, so Position, Size and at least one node must be set before it
 * runs.
 */
namespace EvviRex.Object.DataModel {
    public class CrashTree : CollisionPart {
        public override SceneGraphNode Clone() {
            CrashTree clone = new CrashTree();
            this.CopyAttributesChildrenTransforms(clone, true, true);
            clone.Position = this.Position;
            clone.Size = this.Size;
            // Each node array is cloned, so editing the copy's table leaves this one intact.
            foreach (int[] n in this.nodes) {
                clone.nodes.Add(n.Clone() as int[]);
            }
            return clone;
        }

        private readonly System.Collections.Generic.List<int[]> nodes;

        public CrashTree() {
            this.nodes = new System.Collections.Generic.List<int[]>();
        }

        public Geometry.Vector3D Position { get; set; }
        public Geometry.Vector3D Size { get; set; }

        public void AddNode(int[] cells) {
            this.nodes.Add(cells);
        }

        public void GenerateGeometry() {
            System.Collections.Generic.List<Geometry.BoundingBox> boxes = new System.Collections.Generic.List<Geometry.BoundingBox>();
            this.GetCrashBoxesNode(boxes, 0, this.GetBoundingBoxTotal());
            int boxCount = boxes.Count;
            // Each box takes 36 indices and 8 vertices of 3 floats; normals and uvs are handed
            // over zero-filled at matching lengths, and BoxWireframe gets the box number b along
            // with the shared arrays.
            uint[] indices = new uint[boxCount * 36];
            float[] vertices = new float[boxCount * 8 /*vertices*/  * 3 /*unit vector size*/ ];
            float[] normals = new float[boxCount * 8 /*vertices*/  * 3 /*unit vector size*/ ];
            float[] uvs = new float[boxCount * 8 /*vertices*/  * 2 /*unit vector size*/ ];
            for (int b = 0; b < boxCount; ++b) {
                DataModel.ObjectCreator.BoxWireframe(boxes[b], (uint)b, indices, vertices);
            }

            this.SetGeometry(indices, vertices, normals, uvs);
        }

        private void GetCrashBoxesNode(System.Collections.Generic.List<Geometry.BoundingBox> boxes, int node, Geometry.BoundingBox bbox) {
            for (int i = 0; i < 8; ++i) {
                // Entry -1 is skipped, and -2 marks a filled cell that becomes one box. Any other
                // value from 0 up to short.MaxValue is the index of a child node that splits that
                // cell again. Values below -2 or above short.MaxValue are skipped.
                if ((this.nodes[node][i] != -1) & (this.nodes[node][i] <= short.MaxValue) & (this.nodes[node][i] >= -2)) {
                    if (this.nodes[node][i] == -2) {
                        boxes.Add(GetBoundingBoxCell(i, bbox));
                    } else {
                        this.GetCrashBoxesNode(boxes, this.nodes[node][i], GetBoundingBoxCell(i, bbox));
                    }
                }
            }
        }

        private static Geometry.BoundingBox GetBoundingBoxCell(int i, Geometry.BoundingBox bbox) {
            Geometry.BoundingBox res = new Geometry.BoundingBox();
            Geometry.Vector3D sizeHalf = 0.5 * bbox.Size;
            // Min is cloned because the lines below change it in place and must not alter the
            // parent box.
            res.Min = bbox.Min.Clone();
            // Bit 2 of i picks the upper X half, bit 0 the upper Z half and bit 1 the upper Y
            // half. For a box from (0,0,0) of size 8, cell 5 runs from (4,0,4) to (8,4,8).
            if ((i == 4) | (i == 5) | (i == 6) | (i == 7)) res.Min.X += sizeHalf.X;
            if ((i == 1) | (i == 3) | (i == 5) | (i == 7)) res.Min.Z += sizeHalf.Z;
            if ((i == 2) | (i == 3) | (i == 6) | (i == 7)) res.Min.Y += sizeHalf.Y;
            res.Max = res.Min + sizeHalf;
            return res;
        }

        private Geometry.BoundingBox GetBoundingBoxTotal() {
            return new Geometry.BoundingBox() { Min = this.Position, Max = this.Position + this.Size };
        }
    }
}
