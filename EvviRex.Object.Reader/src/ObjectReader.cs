/*
 * Defines the shared base for format readers. A caller runs Read, which calls the subclass's
 * ReadFormat and then its CleanUp, reporting start and end through log and progress events. Unless
 * SkipOptimizations is set or nothing was read, Read then prepares every object model in the
 * scenery: it fills in a missing path and name, applies the setting-driven fixes, cleans the
 * model, and runs the post processors that a factory added through AddPostProcessor. It optimizes
 * the scene graph last and drops models left without nodes. Each instance registers with the
 * shared EventDistributor when it is built and unregisters when it is finalized.
 */
using System;
using System.Collections.Generic;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using ObjectModel = EvviRex.Object.DataModel.ObjectModel;

namespace EvviRex.Object.Reader;

public abstract class ObjectReader : ITransmitEventLogMessages, ITransmitProgressMessage
{
    /// <summary>
    /// The post-processor list always starts empty, so the processors named by PostProcessingTypes
    /// only run after something calls AddPostProcessor for each one, as the factory does.
    /// </summary>
    protected ObjectReader(bool hasParentReader, string[] extensions, string[] descriptions, ShortFormat[] shortFormats, ObjectProcessorType[] postProcessingTypes, bool disallowAnimationExport, TextureLayoutStyle textureLayout, bool skipOptimizations=false, bool readsTextureCache=false)
    {
        HasParentReader = hasParentReader;
        Extensions = extensions;
        Descriptions = descriptions;
        ShortFormats = shortFormats;
        PostProcessingTypes = postProcessingTypes;
        PostProcessing = [];
        DisallowAnimationExportFromFormat = disallowAnimationExport;
        TextureLayoutStyle = textureLayout;
        SkipOptimizations = skipOptimizations;
        DoesReadTextureCache = readsTextureCache;
        EventDistributor.Instance.RegisterComponent(this);
    }
    
    
    internal abstract Scenery? ReadFormat(string filename, List<string>? liveries=null);
    
    
    public abstract bool CanRead(string filename);
    internal abstract void CleanUp();

    #region Events Shot

    public event EventLogMessages? EventLogMessages;
    public event ProgressMessage? ProgressMessage;

    /// <summary>
    /// Destructor to unregister from <see cref="EventDistributor.Instance"/> 
    /// </summary>
    ~ObjectReader()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    protected void RaiseLogEvent(string message, EventLogLevel level)
    {
        // Each log event carries one message, tagged with the concrete reader's type name as its
        // source.
        EventLogMessages?.Invoke([new EventLogMessage(message, GetType().Name, DateTime.Now, level, string.Empty)]);
    }

    protected void RaiseProgressEvent(double progress)
    {
        var name = GetType().Name;
        // The range drops the last six characters of the type name, so "ObjReader" gives "Reading
        // Obj"; a type name shorter than six characters would make the range throw.
        ProgressMessage?.Invoke(progress, $"Reading {name[..^6]}");
    }

    #endregion Events Shot

    public bool HasParentReader { get; }

    public string[] Extensions { get; }
    
    public string[] Descriptions { get; }
    public ShortFormat[] ShortFormats { get; }

    internal TextureLayoutStyle TextureLayoutStyle { get; set; }
    
    internal bool DisallowAnimationExportFromFormat { get; set; }

    internal ObjectProcessorType[] PostProcessingTypes { get; }
    
    
    public void AddPostProcessor(IObjectProcessor processor)
    {
        PostProcessing.Add(processor);
    }

    /// <summary>
    /// Processors run in the order they were added, each changing the same model in place.
    /// </summary>
    internal void PerformPostProcessing(ObjectModel obj)
    {
        RaiseLogEvent($"Starting post processing of object", EventLogLevel.Information);
        foreach (var p in PostProcessing)
        {
            p.Perform(obj);
        } 
        RaiseLogEvent($"Finished post processing of object", EventLogLevel.Information);
    }
    
    private List<IObjectProcessor> PostProcessing { get; }

    internal bool SkipOptimizations { get; }

    #region Loading Objects

    /// <summary>
    /// Reads the object from file. 
    /// </summary>
    /// <param name="filename">Filename to read.</param>
    /// <param name="liveries">List of liveries found.</param>
    /// <returns><see cref="Scenery"/> read from filename.</returns>
    public Scenery? Read(string filename, List<string>? liveries=null)
    {
        RaiseLogEvent($"Starting reading of file {filename}", EventLogLevel.Information);
        RaiseProgressEvent(0);
        // CleanUp runs right after ReadFormat, so it also runs when the optimization steps below
        // are skipped.
        var scenery =  ReadFormat(filename, liveries);
        RaiseLogEvent($"Finished reading objects", EventLogLevel.Information);
        RaiseProgressEvent(1);
        CleanUp();
        
        // When skipping, Path is not set either, so the caller gets the scenery exactly as
        // ReadFormat built it.
        if (SkipOptimizations || scenery == null)
        {
            return scenery;
        }
        
        scenery.Path = filename;
        var objectModels = scenery.ObjectModelList;
        var objectCount = objectModels.Count;

        // The loop walks from the last index down, so that if RemoveItem removes from this same
        // list, the indices still to be visited are not shifted.
        for (var i = objectCount - 1; i >= 0; i--)
        {
            var obj = objectModels[i];
            
            if (string.IsNullOrEmpty(obj.FilePath))
            {
                obj.FilePath = filename;
            }
            // The total count and index are passed so that several unnamed models from one file
            // get distinct numbered names.
            SetObjectName(obj, filename, objectCount, i);
            obj.ActiveLod = obj.GetHighestLod();
            obj.MakeAttachpointNamesUnique();
            
            if (ObjectReaderSettings.Default.ReplaceEffectsByLights)
            {
                obj.ReplaceEffectsByLights();
            }

            if (ObjectReaderSettings.Default.NormalizeTextureCoordinates)
            {
                obj.NormalizeTextureCoordinates();
            }

            if (DisallowAnimationExportFromFormat)
            {
                obj.DisallowAnimationExport = obj.HasComplexAnimations();
            }

            // Only a model that gave no layout of its own takes the reader's default.
            if (obj.TextureLayoutStyle == TextureLayoutStyle.NotSpecified)
            {
                obj.TextureLayoutStyle = TextureLayoutStyle;
            }

            // Cleaning happens before post processing and scene graph optimization, but its log is
            // reported only if the model survives with at least one node.
            var cleanLog = PerformCleanUp(obj);
            PerformPostProcessing(obj);
            obj.OptimizeSceneGraph();

            // A model emptied by cleaning, post processing or optimization is removed from the
            // scenery without any event.
            if (obj.NodeList.Count == 0)
            {
                scenery.RemoveItem(obj);
            }
            else
            {
                ReportCleanLog(cleanLog, obj.Name);
            }
        }
        return scenery;
    }

    /// <summary>
    /// Returns an empty list without touching the model when clean-up is turned off in the
    /// settings; otherwise it returns the model's own clean-up log.
    /// </summary>
    private List<string> PerformCleanUp(ObjectModel obj)
    {
        var cleanLog = new List<string>();
        if (!ObjectReaderSettings.Default.PerformCleanUp)
        {
            return cleanLog;
        }

        if (ObjectReaderSettings.Default.DebugMode)
        {
            RaiseLogEvent($"Cleaning object: {obj.Name} - {obj.Guid}", EventLogLevel.Information);
        }
        
        return obj.CleanUp();
    }

    /// <summary>
    /// A null or empty log produces no events at all, so no header is written for models with
    /// nothing to report.
    /// </summary>
    private void ReportCleanLog(List<string>? cleanLog, string name)
    {
        if (cleanLog == null || cleanLog.Count == 0)
        {
            return;
        }
        
        RaiseLogEvent($"Cleaning object: {name}", EventLogLevel.Information);
        
        foreach (var s in cleanLog)
        {
            RaiseLogEvent(s, EventLogLevel.Information);
        }
    }

    /// <summary>
    /// An existing name is kept. For file "tower.mdl" with three models, the unnamed model at index
    /// 2 becomes "tower002", while a single model is just "tower".
    /// </summary>
    private static void SetObjectName(ObjectModel obj, string filename, int numObjModel, int i)
    {
        if (!string.IsNullOrEmpty(obj.Name))
        {
            return;
        }
        
        var name = System.IO.Path.GetFileNameWithoutExtension(filename);
        if (numObjModel > 1)
        {
            obj.Name = $"{name}{i:000}";
        }
        else
        {
            obj.Name = name;
        }
    }
    #endregion Loading Objects

    public bool DoesReadTextureCache { get; set; }
}
