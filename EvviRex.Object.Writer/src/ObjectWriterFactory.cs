/*
 * Builds writer instances by reflection. CreateAllWriters scans the assembly that defines
 * ObjectWriter for types assignable to it, skips ObjectWriter itself, and passes each type to
 * CreateWriter. CreateWriter fills the first public constructor's parameters from the texture
 * searcher and texture cache held by the factory.
 */
using System.Reflection;

using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Object.Writer
{
    public class ObjectWriterFactory
    {
        private readonly ITextureSearcher _textureSearcher;
        private readonly ITextureCache _textureCache;

        public ObjectWriterFactory(ITextureSearcher textureSearcher, ITextureCache textureCache)
        {
            _textureSearcher = textureSearcher;
            _textureCache = textureCache;
        }

        public ObjectWriter? CreateWriter(Type type)
        {
            // GetConstructors lists public constructors without a guaranteed order, and a type
            // with none makes the index throw.
            var info = type.GetConstructors()[0];

            var arguments = GenerateConstructorArguments(info);

            // Yields null if the created object is not an ObjectWriter.
            return Activator.CreateInstance(type, arguments) as ObjectWriter;
        }
        private object[] GenerateConstructorArguments(ConstructorInfo info)
        {
            var parameters = info.GetParameters().Length;
            var arguments = new object[parameters];

            for (int i = 0; i < parameters; i++)
            {
                var param = info.GetParameters()[i].ParameterType;
                // Parameters are matched by exact type in declaration order, so (ITextureCache,
                // ITextureSearcher) receives the cache, then the searcher. Any other type throws
                // NotSupportedException.
                if (param == typeof(ITextureSearcher))
                {
                    arguments[i] = _textureSearcher;
                }
                else if (param == typeof(ITextureCache))
                {
                    arguments[i] = _textureCache;
                }
                else
                {
                    throw new NotSupportedException($"Type {param} is not supported.");
                }
            }

            return arguments;
        }

        public List<ObjectWriter> CreateAllWriters()
        {
            var list = new List<ObjectWriter>();

            var assembly = Assembly.GetAssembly(typeof(ObjectWriter));
            var objectWriterType = typeof(ObjectWriter);

            foreach (var type in assembly!.GetTypes())
            {
                if (objectWriterType.IsAssignableFrom(type) == true)
                {
                    if (type == objectWriterType)
                    {
                        continue;
                    }

                    var writer = CreateWriter(type);
                    // A null result from CreateWriter would still be added to the list.
                    list.Add(writer!);
                }
            }

            return list;
        }
    }
}
