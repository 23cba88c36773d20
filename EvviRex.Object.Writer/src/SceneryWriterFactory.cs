/*
 * Builds one instance of each concrete SceneryWriter type found in the assembly that defines
 * SceneryWriter. For each type, it takes the first constructor reflection reports and fills that
 * constructor's parameters from the texture searcher and cache given to the factory. A
 * parameterless constructor gets an empty argument list.
 */
using System.Reflection;

using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Object.Writer
{
    /// <summary>
    /// The scenery twin of ObjectWriterFactory: creates every SceneryWriter of this assembly,
    /// handing the texture searcher or cache to constructors that take them.
    /// </summary>
    public class SceneryWriterFactory
    {
        /// <summary>
        /// Passed to every writer constructor that asks for an ITextureSearcher; the factory does
        /// not check it for null.
        /// </summary>
        private readonly ITextureSearcher _textureSearcher;
        private readonly ITextureCache _textureCache;

        public SceneryWriterFactory(ITextureSearcher textureSearcher, ITextureCache textureCache)
        {
            _textureSearcher = textureSearcher;
            _textureCache = textureCache;
        }

        public List<SceneryWriter> CreateAllWriters()
        {
            var list = new List<SceneryWriter>();
            // Only this one assembly is scanned, so writers defined elsewhere are not created.
            foreach (var type in Assembly.GetAssembly(typeof(SceneryWriter))!.GetTypes())
            {
                if (typeof(SceneryWriter).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    // Parameters are matched by exact type. Any other parameter type throws
                    // NotSupportedException and stops the whole list from being built.
                    var arguments = type.GetConstructors()[0].GetParameters()
                        .Select(p => p.ParameterType == typeof(ITextureSearcher) ? (object)_textureSearcher
                            : p.ParameterType == typeof(ITextureCache) ? _textureCache
                            : throw new NotSupportedException($"Type {p.ParameterType} is not supported."))
                        .ToArray();
                    list.Add((SceneryWriter)Activator.CreateInstance(type, arguments));
                }
            }

            return list;
        }
    }
}
