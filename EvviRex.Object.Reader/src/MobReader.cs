using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Texture.Object;
using EvviRex.Utils;

namespace EvviRex.Object.Reader;

/// <summary>
/// class to deal with the old MCX format
/// </summary>
public class MobReader : ObjectReader
{
    /// <summary>
    /// the cursor to the object segment of the MCX file
    /// </summary>
    private StreamReader? _objectStream;
    /// <summary>
    /// the cursor to the texture segment of the MCX file
    /// </summary>
    private BinaryReader? _textureStream;

    /// <summary>
    /// object structure for MCX1 file
    /// </summary>
    private ObjectModel? _objectModel;

    /// <summary>
    /// list of materials
    /// </summary>
    private List<Material>? _materialList;

    /// <summary>
    /// texture cache to be used
    /// </summary>
    private readonly ITextureCache _textureCache;

    internal MobReader(ITextureCache textureCache) : base(
        false,
        ["mob"],
        ["ModelConverterX Object"],
        [ShortFormat.MOB],
        [],
        false,
        TextureLayoutStyle.NotSpecified,
        true, true)
    {
        _textureCache = textureCache;
    }


    #region read format
    internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
    {
        _objectModel = new ObjectModel(UpAxis.RightHandedYUp, -999);
        _objectStream = new StreamReader(new MemoryStream(BinaryPacker.UnpackData(filename, new BinaryPackerHeader("MCX"), new BinaryPackerHeader("OBJ"))));
        _objectStream.ReadLine(); // get rid of file format version
        _textureStream = new BinaryReader(new MemoryStream(BinaryPacker.UnpackData(filename, new BinaryPackerHeader("MCX"), new BinaryPackerHeader("TEX"))));

        while (!_objectStream.EndOfStream)
        {
            string? header = _objectStream.ReadLine()!;
            switch (header)
            {
                case "START_MATERIAL_LIST":
                    ReadMaterialList();
                    break;
                case "START_OBJECT_MODEL":
                    ReadObjectModel();
                    break;
                case "START_TEXTURE_CACHE":
                    ReadTextureCache();
                    break;
                default:
                    throw new NotSupportedException(header + " is not yet supported");
            }
        }

        // set visibility and mouse rectangle condition to null in case of err
        foreach (SceneGraphNode node in _objectModel.NodeList)
        {
            if (node.VisibilityCondition?.Length == 0)
                node.VisibilityCondition = null;
            if (node.MouseRectangle?.Length == 0)
                node.MouseRectangle = null;
        }

        Scenery scenery = new();
        scenery.AddItem(_objectModel);

        return scenery;
    }

    /// <summary>
    /// splits a string in the format 'PROPERTY PARAMETER' into 'PROPERTY' and PARAMETER'
    /// </summary>
    /// <param name="line">the line to split</param>
    /// <returns>the first and second part of the string</returns>
    private static string[] SplitString(string line)
    {
        int i = line.IndexOf(' ');
        string[] s = new string[2];
        if (i >= 0)
        {
            s[0] = line.Substring(0, i);
            s[1] = line.Substring(i + 1);
        }
        else
            s[0] = line;
        return s;
    }

    /// <summary>
    /// reads a scene graph node from the stream and creates a new scene graph node
    /// </summary>
    /// <param name="nodeTypeString">the node type to crerate</param>
    /// <returns>the create node element</returns>
    private SceneGraphNode ReadNode(string nodeTypeString)
    {
        Type nodeType = Type.GetType("EvviRex.Object.DataModel." + nodeTypeString + ", EvviRex.Object.DataModel")!;
            
        object[] parameters = nodeTypeString switch
        {
            "AttachedLight" => [LightType.Point, LightCategory.Beacon],
            "AttachedPlatform" => [false],
            _ => []
        };

        object node = Activator.CreateInstance(nodeType, parameters)!;
        string line = _objectStream!.ReadLine()!;

        while (line != "END_ROOT_NODE" && line != "END_CHILD_NODE")
        {
            string[] elem = SplitString(line);
            switch (elem[0])
            {
                case "START_CHILD_NODE":
                    ((SceneGraphNode)node).AddChild(ReadNode(elem[1]));
                    line = _objectStream.ReadLine()!;
                    break;
                case "PART_GEOMETRY":
                    ReadPartGeometry(elem[1], node);
                    line = _objectStream.ReadLine()!;
                    break;
                default:
                    SetProperty(node, nodeType, elem);
                    line = _objectStream.ReadLine()!;
                    break;
            }
        }
        return (SceneGraphNode)node;
    }

    /// <summary>
    /// reads a mesh geom part
    /// </summary>
    /// <param name="geomParams">header line with number of vertices, faces, normalsFlag, texCoordFlag, weightsFlag</param>
    /// <param name="node">the scene graph node</param>
    private void ReadPartGeometry(string geomParams, object node)
    {
        string[] s = geomParams.Split(' ');
        int nbrVertices = ReadLineCount(s[0]);
        int nbrFaces = ReadLineCount(s[1]);
        bool normalsFlag = Convert.ToBoolean(s[2]);
        bool uvFlag = Convert.ToBoolean(s[3]);
        bool weightsFlag = Convert.ToBoolean(s[4]);

        uint[] faces = new uint[nbrVertices * 3];
        float[] positions = new float[nbrFaces * 3];
        float[] normals = new float[nbrFaces * 3];
        float[] uv = new float[nbrFaces * 2];
        float[] uv2 = new float[nbrFaces * 2];
        float[] weights = new float[nbrFaces * 4];
        int[] joints = new int[nbrFaces * 4];
        float[] tangents = new float[nbrFaces * 4];

        for (int i = 0; i < nbrFaces; i++)
        {
            string[] v = _objectStream!.ReadLine()!.Split(' ');
            positions[3 * i] = Convert.ToSingle(v[0]);
            positions[3 * i + 1] = Convert.ToSingle(v[1]);
            positions[3 * i + 2] = Convert.ToSingle(v[2]);
            normals[3 * i] = Convert.ToSingle(v[3]);
            normals[3 * i + 1] = Convert.ToSingle(v[4]);
            normals[3 * i + 2] = Convert.ToSingle(v[5]);
            uv[2 * i] = Convert.ToSingle(v[6]);
            uv[2 * i + 1] = Convert.ToSingle(v[7]);
            uv2[2 * i] = Convert.ToSingle(v[8]);
            uv2[2 * i + 1] = Convert.ToSingle(v[9]);
            weights[4 * i] = Convert.ToSingle(v[10]);
            weights[4 * i + 1] = Convert.ToSingle(v[11]);
            weights[4 * i + 2] = Convert.ToSingle(v[12]);
            weights[4 * i + 3] = Convert.ToSingle(v[13]);
            joints[4 * i] = Convert.ToInt32(v[14]);
            joints[4 * i + 1] = Convert.ToInt32(v[15]);
            joints[4 * i + 2] = Convert.ToInt32(v[16]);
            joints[4 * i + 3] = Convert.ToInt32(v[17]);
            tangents[4 * i] = Convert.ToSingle(v[18]);
            tangents[4 * i + 1] = Convert.ToSingle(v[19]);
            tangents[4 * i + 2] = Convert.ToSingle(v[20]);
            tangents[4 * i + 3] = Convert.ToSingle(v[21]);
        }

        for (int i = 0; i < nbrVertices; i++)
        {
            string[] v = _objectStream!.ReadLine()!.Split(' ');
            faces[3 * i] = Convert.ToUInt32(v[0]);
            faces[3 * i + 1] = Convert.ToUInt32(v[1]);
            faces[3 * i + 2] = Convert.ToUInt32(v[2]);
        }

        // As MobWriter writes them, normalsFlag marks the second UV set, uvFlag the colours held in
        // weights, and tangents holds the bone weights.
        float[]? p_uv2 = normalsFlag ? uv2 : null;
        int[]? p_joints = weightsFlag ? joints : null;
        float[]? p_boneWeights = weightsFlag ? tangents : null;
        float[]? p_colors = uvFlag ? weights : null;
        ((MeshPart)(ModelPart)node).SetGeometry(faces, positions, normals, uv, p_boneWeights, p_joints, p_uv2, p_colors);
    }

    /// <summary>
    /// parses a count of lines that follow in the object stream
    /// </summary>
    /// <param name="value">the count as a string</param>
    /// <returns>the count, which cannot exceed the size of the object segment</returns>
    private int ReadLineCount(string value)
    {
        int count = Convert.ToInt32(value);
        if (count < 0 || count > _objectStream!.BaseStream.Length)
            throw new InvalidDataException($"Invalid line count {count} in object segment");
        return count;
    }

    /// <summary>
    /// reads the object model
    /// /// </summary>
    private void ReadObjectModel()
    {
        Type objectModelType = typeof(ObjectModel);
        string line = _objectStream!.ReadLine()!;

        while (line != "END_OBJECT_MODEL")
        {
            string[] elem = SplitString(line);
            if (elem[0] == "START_ROOT_NODE")
            {
                _objectModel!.RootNode = ReadNode(elem[1]);
                line = _objectStream.ReadLine()!;
            }
            else
            {
                if (elem[0].StartsWith("Tag"))
                {
                    // read object tags that have been added to object model
                    string[] tagElem = elem[1].Split(';');
                    ObjectTag tagKey = Enum.Parse<ObjectTag>(tagElem[0]);
                    _objectModel!.AddTag(tagKey, tagElem[1]);
                }
                else
                    SetProperty(_objectModel!, objectModelType, elem);

                line = _objectStream.ReadLine()!;
            }
        }
    }

    /// <summary>
    /// sets the (list) of properties for the object
    /// </summary>
    /// <param name="obj">the concerning object of object model or a scene graph node</param>
    /// <param name="objectType">the underlying object type</param>
    /// <param name="elem">two part string array with the first part the property and the second part the valzue as a string</param>
    private void SetProperty(object obj, Type objectType, string[] elem)
    {
        System.Reflection.PropertyInfo? propertyInfo = objectType.GetProperty(elem[0]);
        if (IsPropertyEnum(propertyInfo))
            propertyInfo?.SetValue(obj, Enum.Parse(propertyInfo.PropertyType, elem[1]));
        else if (propertyInfo?.PropertyType == typeof(Guid))
            propertyInfo.SetValue(obj, Guid.Parse(elem[1]));
        else if (propertyInfo?.PropertyType == typeof(SeasonSettings))
            propertyInfo.SetValue(obj, new SeasonSettings(elem[1]));
        else if (propertyInfo?.PropertyType == typeof(List<ITransformItem>))
            (propertyInfo.GetValue(obj) as List<ITransformItem>)!.Add(ReadTransformItem(elem[1]));
        else if (propertyInfo?.PropertyType == typeof(List<IKChain>))
            (propertyInfo.GetValue(obj) as List<IKChain>)!.Add(ReadIkChain(elem[1]));
        else if (propertyInfo?.PropertyType == typeof(List<Triangle>))
        {
            List<Triangle> triangleList = [];
            int triangleCount = Convert.ToInt32(elem[1]);
            for (int i = 0; i < triangleCount; i++)
            {
                Triangle triangle = new();
                triangleList.Add(triangle);
                for (int j = 0; j < 3; j++)
                {
                    string[] v = _objectStream!.ReadLine()!.Split(';');
                    Vertex vertex = new Vertex
                    {
                        Coor = new Vector3D(Convert.ToDouble(v[0]), Convert.ToDouble(v[1]), Convert.ToDouble(v[2])),
                        Normal = new Vector3D(Convert.ToDouble(v[3]), Convert.ToDouble(v[4]), Convert.ToDouble(v[5]), Vector3D.VectorType.Normal)
                    };
                    triangle.Vertices[j] = vertex;
               }
            }
            (propertyInfo.GetValue(obj) as List<Triangle>)!.AddRange(triangleList);
        }
        else if (propertyInfo?.PropertyType == typeof(IKConstraints))
        {
            IKConstraints cst = new()
            {
                XTrans = ReadIkConstraint(),
                YTrans = ReadIkConstraint(),
                ZTrans = ReadIkConstraint(),
                XRot = ReadIkConstraint(),
                YRot = ReadIkConstraint(),
                ZRot = ReadIkConstraint()
            };
            propertyInfo.SetValue(obj, cst);
        }
        else if (propertyInfo?.PropertyType == typeof(Material))
        {
            int index = Convert.ToInt32(elem[1]);
            propertyInfo.SetValue(obj, _materialList![index]);
        }
        else if (propertyInfo?.PropertyType == typeof(Color))
        {
            // #AARRGGBB
            string[] c = elem[1].Split(' ');
            double r = Convert.ToDouble(c[0].Substring(2)) / 255;
            double g = Convert.ToDouble(c[1].Substring(2)) / 255;
            double b = Convert.ToDouble(c[2].Substring(2)) / 255;
            double a = Convert.ToDouble(c[3].Substring(2)) / 255;
            propertyInfo.SetValue(obj, new Color(r,g,b,a));
            
        }
        else if (propertyInfo?.PropertyType == typeof(BoundingBox))
        {
            string[] bounds = elem[1].Split(';');
            BoundingBox boundingBox = new()
            {
                Min = new Vector3D(Convert.ToDouble(bounds[0]), Convert.ToDouble(bounds[1]), Convert.ToDouble(bounds[2])),
                Max = new Vector3D(Convert.ToDouble(bounds[3]), Convert.ToDouble(bounds[4]), Convert.ToDouble(bounds[5]))
            };
            propertyInfo.SetValue(obj, boundingBox);
        }
        else if (propertyInfo?.PropertyType == typeof(List<string>))
            (propertyInfo.GetValue(obj) as List<string>)!.Add(elem[1]);
        else
        {
            try
            {
                propertyInfo?.SetValue(obj, Convert.ChangeType(elem[1], propertyInfo.PropertyType));
                    
            }
            catch
            {
                throw new NotSupportedException($"{propertyInfo!.PropertyType} is not supported yet");
            }
        }
    }

    /// <summary>
    /// reads the next line and parses it as a IK constraint
    /// </summary>
    /// <returns>the IK constraint from the next line</returns>
    private IKJointConstraint ReadIkConstraint()
    {
        string[] elem = _objectStream!.ReadLine()!.Split(' ');
        return new IKJointConstraint(Convert.ToBoolean(elem[0]), Convert.ToBoolean(elem[1]), Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]));
    }

    /// <summary>
    /// parses the IK chain for the concerning IK chain object
    /// </summary>
    /// <param name="definition">bone chain string</param>
    /// <returns>concerning IK chain</returns>
    private static IKChain ReadIkChain(string definition)
    {
        string[] elem = definition.Split(';');
        return new IKChain {Name = elem[0], StartBone = Convert.ToInt32(elem[1]), EndBone = Convert.ToInt32(elem[2])};
    }


    /// <summary>
    /// reads a transformation item (transformation or animation) from the stream
    /// </summary>
    /// <param name="type">the type</param>
    /// <returns>the item read, either transformation or animation</returns>
    /// <exception cref="NotSupportedException">if a type that is not supported is given, currently either 'Transformation' or 'Animation'</exception>
    private ITransformItem ReadTransformItem(string type)
    {
        return type switch
        {
            "Transformation" => ReadTransformation(),
            "Animation" => ReadAnimation(),
            _ => throw new NotSupportedException(type + " is not supported yet"),
        };
    }

    /// <summary>
    /// read an animation from the stream
    /// </summary>
    /// <returns>the read animation</returns>
    private Animation ReadAnimation()
    {
        Animation animation = new()
        {
            Name = _objectStream!.ReadLine()!
        };

        string type = _objectStream.ReadLine()!;
        int keyCount = Convert.ToInt32(_objectStream.ReadLine());
        for (int i = 0; i < keyCount; i++)
        {
            string[] elem = _objectStream.ReadLine()!.Split(' ');
            switch(type)
            {
                case "Position":
                    animation.AddKey(new AnimationKeyTranslation(Convert.ToDouble(elem[0]), Convert.ToDouble(elem[1]), Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3])), true);
                    break;
                case "Rotation":
                    animation.AddKey(new AnimationKeyRotation(Convert.ToDouble(elem[0]), Convert.ToDouble(elem[1]), Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3]), Convert.ToDouble(elem[4])), true);
                    break;
                case "Scale":
                    animation.AddKey(new AnimationKeyScale(Convert.ToDouble(elem[0]), Convert.ToDouble(elem[1]), Convert.ToDouble(elem[2]), Convert.ToDouble(elem[3])), true);
                    break;
                default:
                    throw new NotSupportedException("Animation type " + type + " is not supported yet");
            }
        }
        return animation;
    }

    /// <summary>
    /// reads a regular transformation from the stream
    /// </summary>
    /// <returns>the tansformation read</returns>
    private Transformation ReadTransformation()
    {
        double[,] tt = new double[4,4];
        for (int i = 0; i < 4; i++)
        {
            string[] elem = _objectStream!.ReadLine()!.Split(' ');
            for (int j = 0; j < 4; j++)
            {
                tt[i, j] = Convert.ToDouble(elem[j]);
            }
        }

        return new Transformation {Matrix = new Matrix(tt)};
    }

    /// <summary>
    /// checks whether the underlying property type of a property is an enum
    /// </summary>
    /// <param name="propertyInfo">the property info to check</param>
    /// <returns>true if the underlying property type is an enum</returns>
    private static bool IsPropertyEnum(System.Reflection.PropertyInfo? propertyInfo)
    {
        Type? propertyType = propertyInfo?.PropertyType;
        if (propertyType?.IsGenericType == true && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
             propertyType = Nullable.GetUnderlyingType(propertyType);
        }
        return (propertyType?.IsEnum == true);
    }

    /// <summary>
    /// reads the material list from the stream and build up the material list
    /// </summary>
    private void ReadMaterialList()
    {
        _materialList = [];
        Material? material = null;
        Type materialType = typeof(Material);
        string line = _objectStream!.ReadLine()!;
        while (line != "END_MATERIAL_LIST")
        {
            if (line != "END_MATERIAL")
            {
                if (line == "START_MATERIAL")
                {
                    material = new Material();
                    _materialList.Add(material);
                }
                else
                    SetProperty(material!, materialType, SplitString(line));
            }
            line = _objectStream.ReadLine()!;
        }
    }

    /// <summary>
    /// read the texture cache from the stream
    /// </summary>
    /// <exception cref="NotSupportedException">if a not yet implemented type of cache entry is encountered</exception>
    private void ReadTextureCache()
    {
        _textureCache.Clear(false);
        string line = _objectStream!.ReadLine()!;
        while (line != "END_TEXTURE_CACHE")
        {
            string[] elems = SplitString(line);
            switch (elems[0])
            {
                case "Texture":
                    AddTexture(elems[1]);
                    break;
                case "AlphaOverwrite":
                    AddAlphaOverwrite(elems[1]);
                    break;
                default:
                    throw new NotSupportedException(elems[0] + " is not supported yet");
            }
            line = _objectStream.ReadLine()!;
        }
    }

    /// <summary>
    /// reads a single texture from the stream and adds it into the texture cache
    /// </summary>
    /// <param name="textureDefinition">string with texture name, width, height, mip counts, file offset</param>
    private void AddTexture(string textureDefinition)
    {
        string[] texData = textureDefinition.Split(';');
        string name = texData[0];
        int width = Convert.ToInt32(texData[1]);
        int height = Convert.ToInt32(texData[2]);
        int mipCount = Convert.ToInt32(texData[3]);
        int offset = Convert.ToInt32(texData[4]);
        long streamLength = _textureStream!.BaseStream.Length;
        if (width < 0 || height < 0 || offset < 0 || offset > streamLength)
            throw new InvalidDataException($"Invalid texture definition for {name}");
        TextureSize texSize = new(width, height);
        if ((long)texSize.Width * texSize.Height * 4 > streamLength - offset)
            throw new InvalidDataException($"Texture {name} exceeds the texture segment");
        TextureImage texImg = new(width, height);
        int imgSize = texSize.Width * texSize.Height * 4;
        _textureStream.BaseStream.Position = offset;
        for (int m = 0; m < mipCount; m++)
        {
            byte[] data = _textureStream.ReadBytes(imgSize);
            texImg.SetMipData(m, data);
            imgSize /= 4;
        }
        _textureCache.AddTexture(name, texImg, 1);
    }

    /// <summary>
    /// reads a single alpha overwrite from the stream and adds it to the texture cache
    /// </summary>
    /// <param name="textureDefinition">string with texture name, alpha overwrite count, size in bytes, file offset</param>
    private void AddAlphaOverwrite(string textureDefinition)
    {
        string[] texData = textureDefinition.Split(';');
        string name = texData[0];
        int nbrOfOverwrites = Convert.ToInt32(texData[1]);
        int byteSize = Convert.ToInt32(texData[2]);
        int offset = Convert.ToInt32(texData[3]);
        long streamLength = _textureStream!.BaseStream.Length;
        if (nbrOfOverwrites < 0 || byteSize < 0 || offset < 0 || offset > streamLength
            || nbrOfOverwrites > streamLength || (long)nbrOfOverwrites * byteSize > streamLength - offset)
            throw new InvalidDataException($"Invalid alpha overwrite definition for {name}");
        _textureStream.BaseStream.Position = offset;
        for (int o = 0; o < nbrOfOverwrites; o++)
        {
            byte[] data = _textureStream.ReadBytes(byteSize);
            _textureCache.AddAlphaOverwrite(name, data);
        }
    }
    #endregion
        
    #region main entry points
    /// <inheritdoc />
    public override bool CanRead(string filename)
    {
        if (Path.GetExtension(filename.ToLower()) != ".mob") return false;
        BinaryReader streamReader = new(File.OpenRead(filename));
        string header = streamReader.ReadString();
        streamReader.Close();
        return header == "MCX";
    }

    internal override void CleanUp()
    {
        _objectStream?.Close();
        _objectStream = null;
        _objectModel = null;
    }
    #endregion
}
