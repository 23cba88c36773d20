/*
 * Turns a compact octree of collision cells into box geometry. Each node added through AddNode
 * holds eight cell entries. GenerateGeometry starts at node 0 with the box spanned by Position and
 * Size and splits it into octants recursively, collecting one box per solid cell. It then passes
 * the boxes to ObjectCreator.BoxWireframe and SetGeometry, so Position, Size and the nodes must be
 * filled first.
 */
using System;
using System.Collections.Generic;
using EvviRex.Geometry;

namespace EvviRex.ObjectModel3D
{
    public class CrashTree : CollisionPart
    {
        /// <summary>
        /// Nodes are kept in AddNode order. A node's index in this list is the value a cell uses to
        /// point at it, so the first node added is the root.
        /// </summary>
        private readonly List<int[]> nodes;

        public override SceneGraphNode Clone()
        {
            CrashTree clone = new CrashTree();
            CopyAttributesChildrenTransforms(clone, true, true);
            clone.Position = this.Position;
            clone.Size = this.Size;
            foreach (int[] node in this.nodes)
            {
                clone.nodes.Add((int[])node.Clone());
            }
            return clone;
        }

        public CrashTree()
        {
            this.nodes = new List<int[]>();
        }

        public Vector3d Position { get; set; }

        public Vector3d Size { get; set; }

        public void AddNode(Int32 cell1, Int32 cell2, Int32 cell3, Int32 cell4, Int32 cell5, Int32 cell6, Int32 cell7, Int32 cell8)
        {
            int[] node = new[] { cell1, cell2, cell3, cell4, cell5, cell6, cell7, cell8 };
            this.nodes.Add((int[])node.Clone());
        }

        public void GenerateGeometry()
        {
            List<BoundingBox> boundingBoxes = new List<BoundingBox>();

            // At least one node is required, because with an empty list the lookup of node 0
            // throws.
            GetCrashBoxesNode(boundingBoxes, 0, GetBoundingBoxTotal());

            int boxCount = boundingBoxes.Count;
            // Each box gets 36 face indices and 8 corners of 3 floats, so 2 boxes need 72 indices
            // and 48 floats. The normal and texture arrays are only sized and stay zero.
            uint[] faceIndices = new uint[36 * boxCount];
            float[] vertexCoordinates = new float[8 * 3 * boxCount];
            float[] normalCoordinates = new float[8 * 3 * boxCount];
            float[] vertexRelativeTextureCoordinates = new float[8 * 2 * boxCount];
            for (int i = 0; i < boxCount; i++)
            {
                ObjectCreator.BoxWireframe(boundingBoxes[i], Convert.ToUInt32(i), faceIndices, vertexCoordinates);
            }
            this.SetGeometry(faceIndices, vertexCoordinates, normalCoordinates, vertexRelativeTextureCoordinates, null, null, null, null);
        }

        private void GetCrashBoxesNode(List<BoundingBox> boxes, Int32 node, BoundingBox bbox)
        {
            for (Int32 cell = 0; cell < 8; cell++)
            {
                // A value of -1 marks an empty octant and -2 a solid octant that becomes one box.
                // Any other value is the index of the child node that splits the octant further.
                if (this.nodes[node][cell] == -1)
                {
                    // no child for this cell
                }
                else if (this.nodes[node][cell] == -2)
                {
                    // wall
                    boxes.Add(GetBoundingBoxCell(cell, bbox));
                }
                else
                {
                    // child node for this cell
                    GetCrashBoxesNode(boxes, this.nodes[node][cell], GetBoundingBoxCell(cell, bbox));
                }
            }
        }

        private static BoundingBox GetBoundingBoxCell(Int32 i, BoundingBox bbox)
        {
            BoundingBox subBBox = new BoundingBox();
            // Bit value 4 of the cell index picks the upper x half, 1 the upper z half and 2 the
            // upper y half. For example, a box with min (0,0,0), size (8,8,8) and cell 5 gives min
            // (4,0,4) and max (8,4,8).
            Vector3d halfSize = 0.5 * bbox.Size;
            subBBox.min = bbox.min.Clone();
            if ((i == 4) || (i == 5) || (i == 6) || (i == 7))
            {
                subBBox.min.x += halfSize.x;
            }
            if ((i == 1) || (i == 3) || (i == 5) || (i == 7))
            {
                subBBox.min.z += halfSize.z;
            }
            if ((i == 2) || (i == 3) || (i == 6) || (i == 7))
            {
                subBBox.min.y += halfSize.y;
            }
            subBBox.max = subBBox.min + halfSize;
            return subBBox;
        }

        private BoundingBox GetBoundingBoxTotal()
        {
            return new BoundingBox
            {
                min = this.Position,
                max = this.Position + this.Size
            };
        }
    }
}
