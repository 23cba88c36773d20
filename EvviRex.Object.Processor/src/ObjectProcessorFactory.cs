/*
 * Creates object processors from an ObjectProcessorType by looking up a concrete type and
 * constructing it through reflection. The texture cache given to the factory is the only kind of
 * constructor argument it can supply. An unmapped processor type, or a constructor needing any
 * other parameter type, throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;

namespace EvviRex.Object.Processor
{
    public class ObjectProcessorFactory : IObjectProcessorFactory
    {
        private ITextureCache mTextureCache;
        private readonly Dictionary<ObjectProcessorType, Type> _typeMapping;

        public ObjectProcessorFactory(ITextureCache textureCache)
        {
            mTextureCache = textureCache;
            // Only these five processor types can be created; a new processor needs an entry here
            // and a constructor whose parameters are all ITextureCache.
            _typeMapping = new Dictionary<ObjectProcessorType, Type>()
            {
                { ObjectProcessorType.SetAlphaTextures, typeof(SetMaterialForAlphaTextures) },
                { ObjectProcessorType.SetFinalAlpha, typeof(SetMaterialFinalAlpha) },
                { ObjectProcessorType.TextureConverter, typeof(TextureConverter) },
                { ObjectProcessorType.EmissiveTextureWhiteColor, typeof(EmissiveTextureWhiteColor) },
                { ObjectProcessorType.VerticalFlipDdsTextureMapping, typeof(VerticalFlipDdsTextureMapping) },
            };
        }

        public IObjectProcessor CreateObjectProcessor(ObjectProcessorType processType)
        {
            if (!_typeMapping.TryGetValue(processType, out Type type))
            {
                throw new NotSupportedException($"{processType} is not supported");
            }
            return CreateObjectProcessor(type);
        }

        private IObjectProcessor CreateObjectProcessor(Type processType)
        {
            // Takes the first public constructor that reflection returns; reflection does not
            // guarantee an order, so a type with several constructors may not get the intended
            // one.
            var info = processType.GetConstructors()[0];
            object[] args = GenerateConstructorArguments(info);
            // The as-cast yields null if the created type does not implement IObjectProcessor.
            return Activator.CreateInstance(processType, args) as IObjectProcessor;
        }

        private object[] GenerateConstructorArguments(System.Reflection.ConstructorInfo info)
        {
            // A parameterless constructor yields an empty array, which CreateInstance accepts.
            int numArgs = info.GetParameters().Length;
            var result = new object[numArgs];
            for (int i = 0; i < numArgs; i++)
            {
                Type paramType = info.GetParameters()[i].ParameterType;
                if (paramType == typeof(ITextureCache))
                {
                    result[i] = mTextureCache;
                }
                else
                {
                    throw new NotSupportedException($"Type {paramType} is not supported.");
                }
            }
            return result;

        }
    }
}
