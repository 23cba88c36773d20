/*
 * Routes events between application components through one shared EventDistributor.
 * RegisterComponent checks a component against each transmit and receive interface. For a transmit
 * interface, the distributor adds its own On* handler to the component's event. For a receive
 * interface, it adds the component's handler to its own event of that kind. When a transmitter
 * fires, the On* handler calls the private Raise* method, which invokes the distributor's event
 * and so reaches every receiver of that kind. UnRegisterComponent removes the same subscriptions.
 * EventLogMessage is an immutable record of one log entry that travels in the EventLogMessages
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviRex.Interfaces.Events;

// after the namespace, so these names bind here before the older EvviRex.Interfaces copies
using EvviRex.Interfaces.Interfaces;

/// <summary>
/// Central hub that forwards events from transmitting components to receiving components
/// </summary>
public class EventDistributor : ITransmitObjectChanged, IReceiveObjectChanged, ITransmitSceneryChanged, IReceiveSceneryChanged,
    ITransmitHighlightMaterial, IReceiveHighlightMaterial, ITransmitDisplayLod, IReceiveDisplayLod,
    ITransmitAnimationState, IReceiveAnimationState, ITransmitImportObjects, IReceiveImportObjects,
    ITransmitExportObject, IReceiveExportObject, ITransmitExportScenery, IReceiveExportScenery,
    ITransmitPlacementChanged, IReceivePlacementChanged, ITransmitEventLogMessages, IReceiveEventLogMessages,
    ITransmitExportFinished, IReceiveExportFinished, ITransmitProgressMessage, IReceiveProgressMessage,
    ITransmitGenerateImage, IReceiveGenerateImage, ITransmitTriggerConfigurationReload, IReceiveTriggerConfigurationReload,
    ITransmitRendererStateChanged, IReceiveRendererStateChanged, ITransmitSelectedNodesChanged, IReceiveSelectedNodesChanged,
    ITransmitRepresentation, IReceiveRepresentation, ITransmitLoadPreviewState, IReceiveLoadPreviewState,
    ITransmitIncludeTextureSearchPath, IReceiveIncludeTextureSearchPath, ITransmitConvertTextures, IReceiveConvertTextures,
    ITransmitConvertSingleTexture, IReceiveConvertSingleTexture, ITransmitLocationUpdate, IReceiveLocationUpdate,
    ITransmitMoveTypeChanged, IReceiveMoveTypeChanged
{
    /// <summary>
    /// Backing field for Instance. It is null until the first read of Instance and again after each
    /// ResetInstance.
    /// </summary>
    private static EventDistributor? _instance;

    /// <summary>
    /// One event per message kind. Each holds the handlers of the receivers registered for that
    /// kind and is null while none are subscribed. The Raise* methods allow for that by using
    /// ?.Invoke.
    /// </summary>
    public event ObjectChanged? ObjectChanged;
    public event SceneryChanged? SceneryChanged;
    public event HighlightMaterial? HighlightMaterialChanged;
    public event DisplayLod? DisplayLodChanged;
    public event AnimationState? AnimationStateChanged;
    public event ImportObjects? ImportObjects;
    public event ExportObject? ExportObject;
    public event ExportScenery? ExportScenery;
    public event PlacementChanged? PlacementChanged;
    public event EventLogMessages? EventLogMessages;
    public event ExportFinished? ExportFinished;
    public event ProgressMessage? ProgressMessage;
    public event GenerateImage? GenerateImage;
    public event TriggerConfigurationReload? TriggerConfigurationReload;
    public event RendererStateChanged? RendererStateChanged;
    public event SelectedNodesChanged? SelectedNodesChanged;
    public event Representation? RepresentationChanged;
    public event LoadPreviewState? LoadPreviewState;
    public event IncludeTextureSearchPath? IncludeTextureSearchPath;
    public event ConvertTextures? ConvertTextures;
    public event ConvertSingleTexture? ConvertSingleTexture;
    public event LocationUpdate? LocationUpdate;
    public event MoveTypeChanged? MoveTypeChanged;

    /// <summary>
    /// Private, so the distributor can only be obtained through Instance, and transmitters and
    /// receivers meet on the same object.
    /// </summary>
    private EventDistributor()
    {
    }

    /// <summary>
    /// Drops the current instance so a new one is created on next access
    /// </summary>
    public static void ResetInstance()
    {
        // The subscriptions made so far stay on the dropped object. Components registered before
        // the reset remain wired to the old instance, and they must be passed to RegisterComponent
        // on the new one to take part in its events.
        _instance = null;
    }

    /// <summary>
    /// The shared instance
    /// </summary>
    public static EventDistributor Instance => _instance ??= new EventDistributor();

    /// <summary>
    /// Connects the component to the distributor for every transmit/receive interface it implements
    /// </summary>
    public void RegisterComponent(object component)
    {
        // Transmit side: the distributor's handler is added to the component's event, so the
        // component holds a reference to the distributor and each event it fires is forwarded. A
        // null argument, or an object implementing none of the interfaces, matches no pattern, and
        // nothing is subscribed. Registering the same component twice adds every handler twice, so
        // each event is then forwarded twice.
        if (component is ITransmitAnimationState transmitsAnimationState)
            transmitsAnimationState.AnimationStateChanged += OnAnimationStateChanged;
        if (component is ITransmitDisplayLod transmitsDisplayLod)
            transmitsDisplayLod.DisplayLodChanged += OnDisplayLodChanged;
        if (component is ITransmitRepresentation transmitsRepresentation)
            transmitsRepresentation.RepresentationChanged += OnRepresentationChanged;
        if (component is ITransmitLoadPreviewState transmitsLoadPreviewState)
            transmitsLoadPreviewState.LoadPreviewState += OnLoadPreviewState;
        if (component is ITransmitHighlightMaterial transmitsHighlightMaterial)
            transmitsHighlightMaterial.HighlightMaterialChanged += OnHighlightMaterialChanged;
        if (component is ITransmitObjectChanged transmitsObjectChanged)
            transmitsObjectChanged.ObjectChanged += OnObjectChanged;
        if (component is ITransmitSceneryChanged transmitsSceneryChanged)
            transmitsSceneryChanged.SceneryChanged += OnSceneryChanged;
        if (component is ITransmitImportObjects transmitsImportObjects)
            transmitsImportObjects.ImportObjects += OnImportObjects;
        if (component is ITransmitExportObject transmitsExportObject)
            transmitsExportObject.ExportObject += OnExportObject;
        if (component is ITransmitExportScenery transmitsExportScenery)
            transmitsExportScenery.ExportScenery += OnExportScenery;
        if (component is ITransmitPlacementChanged transmitsPlacementChanged)
            transmitsPlacementChanged.PlacementChanged += OnPlacementChanged;
        if (component is ITransmitEventLogMessages transmitsEventLogMessages)
            transmitsEventLogMessages.EventLogMessages += OnEventLogMessages;
        if (component is ITransmitExportFinished transmitsExportFinished)
            transmitsExportFinished.ExportFinished += OnExportFinished;
        if (component is ITransmitProgressMessage transmitsProgressMessage)
            transmitsProgressMessage.ProgressMessage += OnProgressMessage;
        if (component is ITransmitGenerateImage transmitsGenerateImage)
            transmitsGenerateImage.GenerateImage += OnGenerateImage;
        if (component is ITransmitTriggerConfigurationReload transmitsConfigurationReload)
            transmitsConfigurationReload.TriggerConfigurationReload += OnTriggerConfigurationReload;
        if (component is ITransmitRendererStateChanged transmitsRendererState)
            transmitsRendererState.RendererStateChanged += OnRendererStateChanged;
        if (component is ITransmitSelectedNodesChanged transmitsSelectedNodes)
            transmitsSelectedNodes.SelectedNodesChanged += OnSelectedNodesChanged;
        if (component is ITransmitIncludeTextureSearchPath transmitsTextureSearchPath)
            transmitsTextureSearchPath.IncludeTextureSearchPath += OnIncludeTextureSearchPath;
        if (component is ITransmitConvertTextures transmitsConvertTextures)
            transmitsConvertTextures.ConvertTextures += OnConvertTextures;
        if (component is ITransmitConvertSingleTexture transmitsConvertSingleTexture)
            transmitsConvertSingleTexture.ConvertSingleTexture += OnConvertSingleTexture;
        if (component is ITransmitLocationUpdate transmitsLocationUpdate)
            transmitsLocationUpdate.LocationUpdate += OnLocationUpdate;
        if (component is ITransmitMoveTypeChanged transmitsMoveType)
            transmitsMoveType.MoveTypeChanged += OnMoveTypeChanged;

        // Receive side: the component's handler is added to the distributor's event, so the
        // distributor keeps a reference to the component until UnRegisterComponent removes it. A
        // component that implements both the transmit and the receive interface of one kind gets
        // its own events back, because the forwarded event reaches all receivers of that kind.
        if (component is IReceiveAnimationState receivesAnimationState)
            AnimationStateChanged += receivesAnimationState.OnAnimationStateChanged;
        if (component is IReceiveDisplayLod receivesDisplayLod)
            DisplayLodChanged += receivesDisplayLod.OnDisplayLodChanged;
        if (component is IReceiveRepresentation receivesRepresentation)
            RepresentationChanged += receivesRepresentation.OnRepresentationChanged;
        if (component is IReceiveLoadPreviewState receivesLoadPreviewState)
            this.LoadPreviewState += receivesLoadPreviewState.OnLoadPreviewState;
        if (component is IReceiveHighlightMaterial receivesHighlightMaterial)
            HighlightMaterialChanged += receivesHighlightMaterial.OnHighlightMaterialChanged;
        // Receivers run one after another, in the order they were registered, on the thread of the
        // transmitter that fired. If one handler throws, the later handlers are skipped and the
        // exception travels back through On* and Raise* to the transmitter's invoke call.
        if (component is IReceiveObjectChanged receivesObjectChanged)
            this.ObjectChanged += receivesObjectChanged.OnObjectChanged;
        if (component is IReceiveSceneryChanged receivesSceneryChanged)
            this.SceneryChanged += receivesSceneryChanged.OnSceneryChanged;
        if (component is IReceiveImportObjects receivesImportObjects)
            this.ImportObjects += receivesImportObjects.OnImportObjects;
        if (component is IReceiveExportObject receivesExportObject)
            this.ExportObject += receivesExportObject.OnExportObject;
        if (component is IReceiveExportScenery receivesExportScenery)
            this.ExportScenery += receivesExportScenery.OnExportScenery;
        if (component is IReceivePlacementChanged receivesPlacementChanged)
            this.PlacementChanged += receivesPlacementChanged.OnPlacementChanged;
        if (component is IReceiveEventLogMessages receivesEventLogMessages)
            this.EventLogMessages += receivesEventLogMessages.OnEventLogMessages;
        if (component is IReceiveExportFinished receivesExportFinished)
            this.ExportFinished += receivesExportFinished.OnExportFinished;
        if (component is IReceiveProgressMessage receivesProgressMessage)
            this.ProgressMessage += receivesProgressMessage.OnProgressMessage;
        if (component is IReceiveGenerateImage receivesGenerateImage)
            this.GenerateImage += receivesGenerateImage.OnGenerateImage;
        if (component is IReceiveTriggerConfigurationReload receivesConfigurationReload)
            this.TriggerConfigurationReload += receivesConfigurationReload.OnTriggerConfigurationReload;
        if (component is IReceiveRendererStateChanged receivesRendererState)
            this.RendererStateChanged += receivesRendererState.OnRendererStateChanged;
        if (component is IReceiveSelectedNodesChanged receivesSelectedNodes)
            this.SelectedNodesChanged += receivesSelectedNodes.OnSelectedNodesChanged;
        if (component is IReceiveIncludeTextureSearchPath receivesTextureSearchPath)
            this.IncludeTextureSearchPath += receivesTextureSearchPath.OnIncludeTextureSearchPath;
        if (component is IReceiveConvertTextures receivesConvertTextures)
            this.ConvertTextures += receivesConvertTextures.OnConvertTextures;
        if (component is IReceiveConvertSingleTexture receivesConvertSingleTexture)
            this.ConvertSingleTexture += receivesConvertSingleTexture.OnConvertSingleTexture;
        if (component is IReceiveLocationUpdate receivesLocationUpdate)
            this.LocationUpdate += receivesLocationUpdate.OnLocationUpdate;
        if (component is IReceiveMoveTypeChanged receivesMoveType)
            this.MoveTypeChanged += receivesMoveType.OnMoveTypeChanged;
    }

    /// <summary>
    /// Disconnects the component from the distributor for every transmit/receive interface it implements
    /// </summary>
    public void UnRegisterComponent(object component)
    {
        // Mirrors RegisterComponent, interface by interface. Removing a method group takes away a
        // delegate equal to the one added, meaning the same target object and the same method, so
        // the same component instance must be passed. Removing a handler that was never added does
        // nothing. A component registered twice loses only one copy of each handler per call.
        if (component is ITransmitAnimationState transmitsAnimationState)
            transmitsAnimationState.AnimationStateChanged -= OnAnimationStateChanged;
        if (component is ITransmitDisplayLod transmitsDisplayLod)
            transmitsDisplayLod.DisplayLodChanged -= OnDisplayLodChanged;
        if (component is ITransmitRepresentation transmitsRepresentation)
            transmitsRepresentation.RepresentationChanged -= OnRepresentationChanged;
        if (component is ITransmitLoadPreviewState transmitsLoadPreviewState)
            transmitsLoadPreviewState.LoadPreviewState -= OnLoadPreviewState;
        if (component is ITransmitHighlightMaterial transmitsHighlightMaterial)
            transmitsHighlightMaterial.HighlightMaterialChanged -= OnHighlightMaterialChanged;
        if (component is ITransmitObjectChanged transmitsObjectChanged)
            transmitsObjectChanged.ObjectChanged -= OnObjectChanged;
        if (component is ITransmitSceneryChanged transmitsSceneryChanged)
            transmitsSceneryChanged.SceneryChanged -= OnSceneryChanged;
        if (component is ITransmitImportObjects transmitsImportObjects)
            transmitsImportObjects.ImportObjects -= OnImportObjects;
        if (component is ITransmitExportObject transmitsExportObject)
            transmitsExportObject.ExportObject -= OnExportObject;
        if (component is ITransmitExportScenery transmitsExportScenery)
            transmitsExportScenery.ExportScenery -= OnExportScenery;
        if (component is ITransmitPlacementChanged transmitsPlacementChanged)
            transmitsPlacementChanged.PlacementChanged -= OnPlacementChanged;
        if (component is ITransmitEventLogMessages transmitsEventLogMessages)
            transmitsEventLogMessages.EventLogMessages -= OnEventLogMessages;
        if (component is ITransmitExportFinished transmitsExportFinished)
            transmitsExportFinished.ExportFinished -= OnExportFinished;
        if (component is ITransmitProgressMessage transmitsProgressMessage)
            transmitsProgressMessage.ProgressMessage -= OnProgressMessage;
        if (component is ITransmitGenerateImage transmitsGenerateImage)
            transmitsGenerateImage.GenerateImage -= OnGenerateImage;
        if (component is ITransmitTriggerConfigurationReload transmitsConfigurationReload)
            transmitsConfigurationReload.TriggerConfigurationReload -= OnTriggerConfigurationReload;
        if (component is ITransmitRendererStateChanged transmitsRendererState)
            transmitsRendererState.RendererStateChanged -= OnRendererStateChanged;
        if (component is ITransmitSelectedNodesChanged transmitsSelectedNodes)
            transmitsSelectedNodes.SelectedNodesChanged -= OnSelectedNodesChanged;
        if (component is ITransmitIncludeTextureSearchPath transmitsTextureSearchPath)
            transmitsTextureSearchPath.IncludeTextureSearchPath -= OnIncludeTextureSearchPath;
        if (component is ITransmitConvertTextures transmitsConvertTextures)
            transmitsConvertTextures.ConvertTextures -= OnConvertTextures;
        if (component is ITransmitConvertSingleTexture transmitsConvertSingleTexture)
            transmitsConvertSingleTexture.ConvertSingleTexture -= OnConvertSingleTexture;
        if (component is ITransmitLocationUpdate transmitsLocationUpdate)
            transmitsLocationUpdate.LocationUpdate -= OnLocationUpdate;
        if (component is ITransmitMoveTypeChanged transmitsMoveType)
            transmitsMoveType.MoveTypeChanged -= OnMoveTypeChanged;

        // Taking the component's handlers off the distributor's events drops the distributor's
        // references to it. After this, events of these kinds no longer reach the component.
        if (component is IReceiveAnimationState receivesAnimationState)
            AnimationStateChanged -= receivesAnimationState.OnAnimationStateChanged;
        if (component is IReceiveDisplayLod receivesDisplayLod)
            DisplayLodChanged -= receivesDisplayLod.OnDisplayLodChanged;
        if (component is IReceiveRepresentation receivesRepresentation)
            RepresentationChanged -= receivesRepresentation.OnRepresentationChanged;
        if (component is IReceiveLoadPreviewState receivesLoadPreviewState)
            this.LoadPreviewState -= receivesLoadPreviewState.OnLoadPreviewState;
        if (component is IReceiveHighlightMaterial receivesHighlightMaterial)
            HighlightMaterialChanged -= receivesHighlightMaterial.OnHighlightMaterialChanged;
        if (component is IReceiveObjectChanged receivesObjectChanged)
            this.ObjectChanged -= receivesObjectChanged.OnObjectChanged;
        if (component is IReceiveSceneryChanged receivesSceneryChanged)
            this.SceneryChanged -= receivesSceneryChanged.OnSceneryChanged;
        if (component is IReceiveImportObjects receivesImportObjects)
            this.ImportObjects -= receivesImportObjects.OnImportObjects;
        if (component is IReceiveExportObject receivesExportObject)
            this.ExportObject -= receivesExportObject.OnExportObject;
        if (component is IReceiveExportScenery receivesExportScenery)
            this.ExportScenery -= receivesExportScenery.OnExportScenery;
        if (component is IReceivePlacementChanged receivesPlacementChanged)
            this.PlacementChanged -= receivesPlacementChanged.OnPlacementChanged;
        if (component is IReceiveEventLogMessages receivesEventLogMessages)
            this.EventLogMessages -= receivesEventLogMessages.OnEventLogMessages;
        if (component is IReceiveExportFinished receivesExportFinished)
            this.ExportFinished -= receivesExportFinished.OnExportFinished;
        if (component is IReceiveProgressMessage receivesProgressMessage)
            this.ProgressMessage -= receivesProgressMessage.OnProgressMessage;
        if (component is IReceiveGenerateImage receivesGenerateImage)
            this.GenerateImage -= receivesGenerateImage.OnGenerateImage;
        if (component is IReceiveTriggerConfigurationReload receivesConfigurationReload)
            this.TriggerConfigurationReload -= receivesConfigurationReload.OnTriggerConfigurationReload;
        if (component is IReceiveRendererStateChanged receivesRendererState)
            this.RendererStateChanged -= receivesRendererState.OnRendererStateChanged;
        if (component is IReceiveSelectedNodesChanged receivesSelectedNodes)
            this.SelectedNodesChanged -= receivesSelectedNodes.OnSelectedNodesChanged;
        if (component is IReceiveIncludeTextureSearchPath receivesTextureSearchPath)
            this.IncludeTextureSearchPath -= receivesTextureSearchPath.OnIncludeTextureSearchPath;
        if (component is IReceiveConvertTextures receivesConvertTextures)
            this.ConvertTextures -= receivesConvertTextures.OnConvertTextures;
        if (component is IReceiveConvertSingleTexture receivesConvertSingleTexture)
            this.ConvertSingleTexture -= receivesConvertSingleTexture.OnConvertSingleTexture;
        if (component is IReceiveLocationUpdate receivesLocationUpdate)
            this.LocationUpdate -= receivesLocationUpdate.OnLocationUpdate;
        if (component is IReceiveMoveTypeChanged receivesMoveType)
            this.MoveTypeChanged -= receivesMoveType.OnMoveTypeChanged;
    }

    /// <summary>
    /// Each kind uses this pair. The public On* method is the handler attached to transmitters in
    /// RegisterComponent, and it also fills the matching receive interface. It passes its arguments
    /// unchanged to the private Raise* method, which invokes the event only when at least one
    /// receiver is subscribed.
    /// </summary>
    private void RaisePlacementChanged(object placement, object sender)
    {
        this.PlacementChanged?.Invoke(placement, sender);
    }
    /// <summary>
    /// The sender argument is forwarded as given and not replaced by the distributor, so receivers
    /// see the component that raised the change.
    /// </summary>
    public void OnPlacementChanged(object placement, object sender)
    {
        RaisePlacementChanged(placement, sender);
    }

    private void RaiseSceneryChanged(SceneryChangeLevel level, object scenery)
    {
        this.SceneryChanged?.Invoke(level, scenery);
    }
    /// <summary>
    /// Carries only a level and the scenery object. Unlike ObjectChanged, there is no sender
    /// argument, so receivers cannot tell from the arguments which component raised it.
    /// </summary>
    public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
    {
        RaiseSceneryChanged(level, scenery);
    }

    private void RaiseObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
    {
        this.ObjectChanged?.Invoke(level, obj, sender, changeDescription);
    }
    /// <summary>
    /// All four arguments pass through in order: level, object, sender, then the change
    /// description. The description is not checked for null or empty here.
    /// </summary>
    public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
    {
        RaiseObjectChanged(level, obj, sender, changeDescription);
    }

    private void RaiseHighlightMaterialChanged(List<object> mats, List<object> secMats)
    {
        HighlightMaterialChanged?.Invoke(mats, secMats);
    }
    /// <summary>
    /// The same two List instances are handed to every receiver. A receiver that adds to or removes
    /// from a list changes what later receivers see.
    /// </summary>
    public void OnHighlightMaterialChanged(List<object> mats, List<object> secMats)
    {
        RaiseHighlightMaterialChanged(mats, secMats);
    }

    private void RaiseAnimationStateChanged(bool running, double time)
    {
        AnimationStateChanged?.Invoke(running, time);
    }
    /// <summary>
    /// The running flag and the time value are forwarded together in one call, so receivers always
    /// get both at once.
    /// </summary>
    public void OnAnimationStateChanged(bool running, double time)
    {
        RaiseAnimationStateChanged(running, time);
    }

    private void RaiseDisplayLodChanged(int lod)
    {
        DisplayLodChanged?.Invoke(lod);
    }
    /// <summary>
    /// The level number is forwarded without any range check, so receivers must handle values they
    /// do not expect.
    /// </summary>
    public void OnDisplayLodChanged(int lod)
    {
        RaiseDisplayLodChanged(lod);
    }

    private void RaiseRepresentationChanged(int representation)
    {
        RepresentationChanged?.Invoke(representation);
    }
    /// <summary>
    /// As with DisplayLod, the integer is forwarded unchecked.
    /// </summary>
    public void OnRepresentationChanged(int representation)
    {
        RaiseRepresentationChanged(representation);
    }

    private void RaiseLoadPreviewState(bool loading)
    {
        this.LoadPreviewState?.Invoke(loading);
    }
    /// <summary>
    /// A plain flag with no sender. Receivers get the same value in registration order.
    /// </summary>
    public void OnLoadPreviewState(bool loading)
    {
        RaiseLoadPreviewState(loading);
    }

    private void RaiseImportObjects(IEnumerable<string> filenames)
    {
        this.ImportObjects?.Invoke(filenames);
    }
    /// <summary>
    /// The sequence is passed through without being enumerated here. If it is a deferred query,
    /// each receiver that enumerates it runs the query again.
    /// </summary>
    public void OnImportObjects(IEnumerable<string> filenames)
    {
        RaiseImportObjects(filenames);
    }

    private void RaiseExportObject(ExporterParametersObject param)
    {
        this.ExportObject?.Invoke(param);
    }
    /// <summary>
    /// The parameter name differs from Raise's, but it is the same object, handed on without being
    /// copied.
    /// </summary>
    public void OnExportObject(ExporterParametersObject objectExporterParameters)
    {
        RaiseExportObject(objectExporterParameters);
    }

    private void RaiseExportScenery(ExporterParametersScenery param)
    {
        this.ExportScenery?.Invoke(param);
    }
    /// <summary>
    /// The scenery export parameters go to every receiver of this kind unchanged. If no receiver is
    /// registered, the request is silently dropped.
    /// </summary>
    public void OnExportScenery(ExporterParametersScenery sceneryExporterParameters)
    {
        RaiseExportScenery(sceneryExporterParameters);
    }

    private void RaiseEventLogMessage(List<EventLogMessage> log)
    {
        this.EventLogMessages?.Invoke(log);
    }
    /// <summary>
    /// One List of log entries is shared by all receivers, so its contents are whatever the
    /// transmitter and earlier receivers left in it.
    /// </summary>
    public void OnEventLogMessages(List<EventLogMessage> logMessages)
    {
        RaiseEventLogMessage(logMessages);
    }

    private void RaiseExportFinished()
    {
        this.ExportFinished?.Invoke();
    }
    /// <summary>
    /// Carries no arguments. Receivers learn only that an export finished, not which one.
    /// </summary>
    public void OnExportFinished()
    {
        RaiseExportFinished();
    }

    private void RaiseProgressMessage(double progress, string activity)
    {
        this.ProgressMessage?.Invoke(progress, activity);
    }
    /// <summary>
    /// The progress value is forwarded as given and is neither clamped nor validated. The activity
    /// text travels with it.
    /// </summary>
    public void OnProgressMessage(double progress, string activity)
    {
        RaiseProgressMessage(progress, activity);
    }

    private void RaiseGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep)
    {
        this.GenerateImage?.Invoke(obj, width, height, filepath, format, rotateStep);
    }
    /// <summary>
    /// The six arguments are passed in the same order to Raise and then to the GenerateImage event.
    /// Reordering them in one place without the others would pass values to the wrong parameters.
    /// </summary>
    public void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep)
    {
        RaiseGenerateImage(obj, width, height, filepath, format, rotateStep);
    }

    private void RaiseTriggerConfigurationReload(ConfigurationChange change)
    {
        this.TriggerConfigurationReload?.Invoke(change);
    }
    /// <summary>
    /// The ConfigurationChange value passes through unchanged, so each receiver decides for itself
    /// whether the change concerns it.
    /// </summary>
    public void OnTriggerConfigurationReload(ConfigurationChange change)
    {
        RaiseTriggerConfigurationReload(change);
    }

    private void RaiseRendererStateChanged()
    {
        this.RendererStateChanged?.Invoke();
    }
    /// <summary>
    /// Carries no arguments. Receivers must read the renderer state themselves after being
    /// notified.
    /// </summary>
    public void OnRendererStateChanged()
    {
        RaiseRendererStateChanged();
    }

    private void RaiseSelectedNodesChanged(List<object> nodes, bool highlight, object sender)
    {
        this.SelectedNodesChanged?.Invoke(nodes, highlight, sender);
    }
    /// <summary>
    /// The node list is shared with every receiver, and the sender is forwarded unchanged, as it is
    /// for ObjectChanged.
    /// </summary>
    public void OnSelectedNodesChanged(List<object> nodes, bool highlight, object sender)
    {
        RaiseSelectedNodesChanged(nodes, highlight, sender);
    }

    private void RaiseIncludeTextureSearchPath(List<string> folders)
    {
        this.IncludeTextureSearchPath?.Invoke(folders);
    }
    /// <summary>
    /// The folder list is the transmitter's own List instance, shared by all receivers.
    /// </summary>
    public void OnIncludeTextureSearchPath(List<string> folders)
    {
        RaiseIncludeTextureSearchPath(folders);
    }

    private void RaiseConvertTextures(ConvertTexturesParameters convertTexturesParameters)
    {
        this.ConvertTextures?.Invoke(convertTexturesParameters);
    }
    /// <summary>
    /// The parameters object arrives with the defaults from ConvertTexturesParameters for any
    /// property the transmitter did not set.
    /// </summary>
    public void OnConvertTextures(ConvertTexturesParameters parameters)
    {
        RaiseConvertTextures(parameters);
    }

    private void RaiseConvertSingleTexture(ConvertSingleTextureParameters convertSingleTextureParameters)
    {
        this.ConvertSingleTexture?.Invoke(convertSingleTextureParameters);
    }
    /// <summary>
    /// If no receiver is registered for this kind, the request is silently dropped.
    /// </summary>
    public void OnConvertSingleTexture(ConvertSingleTextureParameters parameters)
    {
        RaiseConvertSingleTexture(parameters);
    }

    private void RaiseLocationUpdate(double x, double y, double z, LocationType locationType, LocationUpdateType locationUpdateType)
    {
        this.LocationUpdate?.Invoke(x, y, z, locationType, locationUpdateType);
    }
    /// <summary>
    /// The three coordinates and both location enums pass through in order, unchanged.
    /// </summary>
    public void OnLocationUpdate(double x, double y, double z, LocationType locationType, LocationUpdateType locationUpdateType)
    {
        RaiseLocationUpdate(x, y, z, locationType, locationUpdateType);
    }

    private void RaiseMoveTypeChanged(MoveType moveType, int selectedNodeIndex, object sender)
    {
        this.MoveTypeChanged?.Invoke(moveType, selectedNodeIndex, sender);
    }
    /// <summary>
    /// The selected node index is forwarded without a bounds check, and the sender is forwarded
    /// unchanged.
    /// </summary>
    public void OnMoveTypeChanged(MoveType moveType, int selectedNodeIndex, object sender)
    {
        RaiseMoveTypeChanged(moveType, selectedNodeIndex, sender);
    }
}

/// <summary>
/// Status messages regarding a log message
/// </summary>
public class EventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action)
    : EventArgs
{


    /// <summary>
	/// The custom message
	/// </summary>
	public string Message { get; } = message;

    /// <summary>
    /// The Time when it was logged
    /// </summary>
    public DateTime Time { get; } = time;


    /// <summary>
    /// The importance level assigned 
    /// </summary>
    public EventLogLevel Level { get; } = level;


    /// <summary>
    /// A string to define the sender
    /// </summary>
    public string Sender { get; } = sender;

    /// <summary>
    /// action that triggered this log message
    /// </summary>
    public string Action { get; } = action;
}
