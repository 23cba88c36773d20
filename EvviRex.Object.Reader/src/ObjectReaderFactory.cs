/*
 * Builds a configured reader for a requested format and wires the post processors named by that
 * reader into it. CreateReader calls itself to create the inner readers that composite formats
 * hand their work to, so Bgl builds BglX, which builds Mdl and its four inner readers, while Bgl9
 * builds Scasm. Every call makes fresh instances, so shared inner types such as Scasm or Mdl9 are
 * created once for each place that needs them. Each of these instances gets its own post
 * processors and registers itself with the event distributor. The texture cache is passed only to
 * the Mob reader.
 */
using System;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Object.Reader.Mdl_Bgl;
using EvviRex.Object.Reader.Scasm;
using EvviRex.Object.Reader.X;
using EvviRex.Object.Reader.X_Plane;

namespace EvviRex.Object.Reader;

public class ObjectReaderFactory(IObjectProcessorFactory processFactory, ITextureCache textureCache)
{
    private readonly IObjectProcessorFactory _processFactory = processFactory;
    private readonly ITextureCache _textureCache = textureCache;
    
    /// <summary>
    /// AllObjectReader receives this factory, so it can create the other readers through it; the
    /// null-forgiving operator relies on the All case always building an AllObjectReader.
    /// </summary>
    public IAllObjectReader CreateAllReader()
    {
        return (CreateReader(ObjectReaderType.All) as AllObjectReader)!;
    }

    /// <summary>
    /// Throws NotSupportedException for any type without a case; for the types it handles, the
    /// returned reader already holds one processor for each entry in its PostProcessingTypes.
    /// </summary>
    public ObjectReader CreateReader(ObjectReaderType readerType)
    {
        ObjectReader reader;
        switch (readerType)
        {
            case ObjectReaderType.Ac3d:
                reader = new Ac3DReader();
                break;
            case ObjectReaderType.All:
                reader = new AllObjectReader(this);
                break;
            case ObjectReaderType.Assimp:
                reader = new AssimpReader();
                break;
            case ObjectReaderType.Bgl:
                // Each "as" cast targets the class that the matching case builds, so the inner
                // readers passed on are not null.
                var bglX = CreateReader(ObjectReaderType.BglX) as BglXReader;
                var bgl9 = CreateReader(ObjectReaderType.Bgl9) as Bgl9Reader;
                reader = new BglReader(bglX, bgl9);
                break;
            case ObjectReaderType.Bgl9:
                var scasm = CreateReader(ObjectReaderType.Scasm) as ScasmReader;
                reader = new Bgl9Reader(scasm);
                break;
            case ObjectReaderType.BglX:
                var mdl = CreateReader(ObjectReaderType.Mdl) as MdlReader;
                reader = new BglXReader(mdl);
                break;
            case ObjectReaderType.Cfg:
                var mdlR = CreateReader(ObjectReaderType.Mdl) as MdlReader;
                var mXm = CreateReader(ObjectReaderType.ModelXml) as ModelXmlReader;
                reader = new CfgReader(mdlR, mXm);
                break;
            case ObjectReaderType.Dsf:
                // Dsf, Kml and Kmz take their inner reader as a plain ObjectReader, so no cast is
                // needed.
                var xobj = CreateReader(ObjectReaderType.XObj);
                reader = new DsfReader(xobj);
                break;
            case ObjectReaderType.Kml:
                var assimpKml = CreateReader(ObjectReaderType.Assimp);
                reader = new KmlReader(assimpKml);
                break;
            case ObjectReaderType.Kmz:
                // Kmz builds Kml, which in turn builds Assimp, giving a three-level chain.
                var kmlKmz = CreateReader(ObjectReaderType.Kml);
                reader = new KmzReader(kmlKmz);
                break;
            case ObjectReaderType.Flt:
                reader = new OpenFlight.FltReader();
                break;
            case ObjectReaderType.glTf:
                reader = new GlTfReader();
                break;
            case ObjectReaderType.Fsc:
                reader = new FscReader();
                break;
            case ObjectReaderType.M3ds:
                reader = new M3DsReader();
                break;
            case ObjectReaderType.M3mf:
                reader = new M3MfReader();
                break;
            case ObjectReaderType.Mdl:
                var mdlX = CreateReader(ObjectReaderType.Mdlx) as MdlXReader;
                var mdl9 = CreateReader(ObjectReaderType.Mdl9) as Mdl9Reader;
                var mdl7 = CreateReader(ObjectReaderType.Mdl7) as Mdl7Reader;
                var mdlG = CreateReader(ObjectReaderType.MdlGltf) as MdlGlTfReader;
                reader = new MdlReader(mdlX, mdl9, mdl7, mdlG);
                break;
            // Mdl7 gets its own Mdl9 reader as well as a Scasm reader, so an Mdl build makes three
            // separate Scasm readers in all: one for Mdl7, one for Mdl7's Mdl9, and one for the
            // top-level Mdl9.
            case ObjectReaderType.Mdl7:
                var scasm7 = CreateReader(ObjectReaderType.Scasm) as ScasmReader;
                var mdl9ReadFor7 = CreateReader(ObjectReaderType.Mdl9) as Mdl9Reader;
                reader = new Mdl7Reader(scasm7, mdl9ReadFor7);
                break;
            case ObjectReaderType.Mdl9:
                var scasm9 = CreateReader(ObjectReaderType.Scasm) as ScasmReader;
                reader = new Mdl9Reader(scasm9);
                break;
            case ObjectReaderType.MdlGltf:
                var glTf = CreateReader(ObjectReaderType.glTf) as GlTfReader;
                reader = new MdlGlTfReader(glTf);
                break;
            case ObjectReaderType.Mdlx:
                reader = new MdlXReader();
                break;
            case ObjectReaderType.Mob:
                reader = new MobReader(_textureCache);
                break;
            case ObjectReaderType.ModelXml:
                var glf = CreateReader(ObjectReaderType.glTf) as GlTfReader;
                reader = new ModelXmlReader(glf);
                break;
            case ObjectReaderType.Obj:
                reader = new ObjReader();
                break;
            // A project reader builds three separate chains: Xml with its own Mdl tree, ModelXml
            // with a glTF reader, and Cfg with another Mdl tree and ModelXml reader.
            case ObjectReaderType.ProjectXml:
                var xmlpx = CreateReader(ObjectReaderType.Xml) as XmlReader;
                var mxpx = CreateReader(ObjectReaderType.ModelXml) as ModelXmlReader;
                var cfg = CreateReader(ObjectReaderType.Cfg) as CfgReader;
                reader = new MsfsProject(xmlpx, mxpx, cfg);
                break;
            case ObjectReaderType.Scasm:
                reader = new ScasmReader();
                break;
            case ObjectReaderType.X:
                reader = new XReader();
                break;
            case ObjectReaderType.Xml:
                var mdlx = CreateReader(ObjectReaderType.Mdl) as MdlReader;
                reader = new XmlReader(mdlx);
                break;
            case ObjectReaderType.XObj:
                reader = new XObjReader();
                break;
            default:
                throw new NotSupportedException($"Reader type {readerType} is not yet supported");
        }

        // Without a processor factory, readers are returned with no post processors, and Read then
        // only applies the clean-up and setting-driven steps.
        if (_processFactory != null)
        {
            foreach (var type in reader.PostProcessingTypes)
            {
                // Processors are added in the order the reader lists their types, which is the
                // order PerformPostProcessing runs them.
                reader.AddPostProcessor(_processFactory.CreateObjectProcessor(type));
            }
        }

        return reader;
    }
}
