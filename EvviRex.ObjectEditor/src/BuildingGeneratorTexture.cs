using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing;
using EvviRex.ObjectModel3D;

namespace EvviRex.ObjectEditor
{
    [DataContract]
    public class BuildingGeneratorTexture
    {
        /// <summary>
        /// the texture file relative to the UI path
        /// </summary>
        [DataMember]
        public string File { get; set; }

        /// <summary>
        /// the 2D offest value for the mapping 
        /// (WARNING: that is not an texture coordinate but a real 2D offset vector!) 
        /// </summary>
        [DataMember, Browsable(false)]
        public PointF Offset { get; set; }

        /// <summary>
        /// the 2D size of the tiling 
        /// (WARNING: that is not an texture coordinate but a real 2D offset vector!) 
        /// </summary>
        [DataMember, Browsable(false)]
        public PointF Size { get; set; }

        /// <summary>
        /// A resulution value to scale the default resolution of
        /// a 2048 pixel width. The unit is pixels per meter 
        /// </summary>
        [DataMember]
        public double Resolution { get; set; }

        /// <summary>
        /// the maximum length of a wall segments, a value greater that 1
        /// forces the appliaction to split the wall
        /// </summary>
        [DataMember]
        public double MaximumSegmentLength { get; set; }

        /// <summary>
        /// Offset as a 3D vector with zero z, used as the starting texture coordinate of each
        /// vertex.
        /// </summary>
        [Browsable(false)]
        public Vector3d OffsetVector
        {
            get { return new Vector3d(Offset.X, (double) Offset.Y, 0); }
        }

        /// <summary>
        /// The PointF values are replaced as a whole, because a struct returned by a property
        /// cannot be changed in place.
        /// </summary>
        public float SizeX
        {
            get { return Size.X; }
            set { Size = new PointF(value, Size.Y); }
        }

        public float SizeY
        {
            get { return Size.Y; }
            set { Size = new PointF(Size.X, value); }
        }

        public float OffSetX
        {
            get { return Offset.X; }
            set { Offset = new PointF(value, Offset.Y); }
        }

        public float OffsetY
        {
            get { return Offset.Y; }
            set { Offset = new PointF(Offset.X, value); }
        }

        public BuildingGeneratorTexture()
        {
            // Without settings the defaults are 32 for both and a unit tile, with no file.
            Resolution = 32;
            MaximumSegmentLength = 32;

            Size = new PointF(1, 1);
            Offset = new PointF(0, 0);
        }

        public BuildingGeneratorTexture(Vector3d offset)
        {
            File = "vEarth_building.bmp";
            MaximumSegmentLength = 30;
            Resolution = 64;

            Size = new PointF(0.5f, 0.25f);
            Offset = new PointF(System.Convert.ToSingle(offset.x), System.Convert.ToSingle(offset.y));
        }

        /// <summary>
        /// A copy of all settings that are saved, so the copy can be changed without affecting the
        /// original.
        /// </summary>
        public BuildingGeneratorTexture Clone()
        {
            BuildingGeneratorTexture t = new BuildingGeneratorTexture();

            t.Size = this.Size;
            t.Offset = this.Offset;
            t.File = this.File;
            t.Resolution = this.Resolution;
            t.MaximumSegmentLength = this.MaximumSegmentLength;

            return t;
        }
    }
}
