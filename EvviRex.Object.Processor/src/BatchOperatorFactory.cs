/*
 * Creates batch operators by reflection, filling constructor parameters from the three services it
 * holds. It also lists every BatchOperator subclass in the operator assembly, keyed by
 * description. To read that description, GetAvailableOperators creates each subclass once, so each
 * one needs a constructor whose parameters this factory can supply.
 */
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvviRex.Object.Processor
{
    public class BatchOperatorFactory
    {
        private readonly ITextureCache _textureCache;
        private readonly ITextureWriter _textureWriter;
        private readonly IRendererState _rendererState;

        public BatchOperatorFactory(ITextureCache textureCache, ITextureWriter textureWriter, IRendererState rendererState)
        {
            _textureCache = textureCache;
            _textureWriter = textureWriter;
            _rendererState = rendererState;
        }

        public BatchOperator GetBatchOperator(System.Type type)
        {
            // Only the first constructor that reflection returns is used, with arguments built by
            // GenerateConstructorArguments.
            var info = type.GetConstructors()[0];
            var constructorArguments = GenerateConstructorArguments(info);
            return (Activator.CreateInstance(type, constructorArguments!) as BatchOperator)!;
        }

        private object[] GenerateConstructorArguments(ConstructorInfo info)
        {
            var numberOfArguments = info.GetParameters().Length;
            var constructorArguments = new object[numberOfArguments];
            for (var i = 0; i < numberOfArguments; i++)
            {
                var type = info.GetParameters()[i].ParameterType;
                if (type == typeof(ITextureCache))
                {
                    constructorArguments[i] = _textureCache;
                }
                else if (type == typeof(ITextureWriter))
                {
                    constructorArguments[i] = _textureWriter;
                }
                else if (type == typeof(IRendererState))
                {
                    constructorArguments[i] = _rendererState;
                }
                else if (type == typeof(ObjectModel) || type == typeof(Scenery))
                {
                    constructorArguments[i] = null!;
                }
                else if (type == typeof(string))
                {
                    constructorArguments[i] = string.Empty;
                }
                else
                {
                    throw new NotSupportedException($"Type {type} is not supported.");
                }
            }
            return constructorArguments;
        }

        public Dictionary<string, System.Type> GetAvailableOperators()
        {
            var operators = new Dictionary<string, System.Type>();
            var assembly = Assembly.GetAssembly(typeof(BatchOperator))!;
            var baseType = typeof(BatchOperator);
            var types = assembly.GetTypes();
            foreach (var type in types)
            {
                // Every type in the assembly that derives from BatchOperator is created here,
                // whatever its namespace.
                if (baseType.IsAssignableFrom(type) && type != baseType)
                {
                    var batchOperator = GetBatchOperator(type);
                    // Two operators with the same description make Add throw ArgumentException.
                    operators.Add(batchOperator.Description, type);
                }
            }
            return SortDictionary(operators);
        }

        private static Dictionary<string, System.Type> SortDictionary(Dictionary<string, System.Type> operators)
        {
            var sortedOperators = new Dictionary<string, System.Type>();
            var sortedKeys = new List<string>(operators.Keys);
            // Keys are sorted with the default string comparer, which is culture-sensitive, and
            // then added again in that order.
            sortedKeys.Sort();
            foreach (var key in sortedKeys)
            {
                sortedOperators.Add(key, operators[key]);
            }
            return sortedOperators;
        }
    }
}
