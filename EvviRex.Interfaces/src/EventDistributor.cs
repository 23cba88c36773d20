/*
 * Relays application events between components that hold no references to each other. A single
 * shared EventDistributor attaches its public On methods to the events of each component that
 * implements an ITransmit interface. It also attaches the On method of each component that
 * implements an IReceive interface to its own event of the same kind. A raise by a transmitter
 * runs the distributor's On method, which calls the private Raise method, which invokes the
 * distributor's event. That event then calls every registered receiver synchronously, in
 * registration order, on the raising thread. Components are only connected when they are
 * registered on the same instance, and only disconnected through UnRegisterComponent on that
 * instance.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    /// <summary>
    /// The class implements both halves of every pair. Its On methods fulfil the IReceive contracts
    /// and its events fulfil the ITransmit contracts. A component can therefore call
    /// Instance.OnSomething directly instead of raising its own event, and the call reaches the
    /// same receivers.
    /// </summary>
    public class EventDistributor : ITransmitObjectChanged, IReceiveObjectChanged,
                                           ITransmitSceneryChanged, IReceiveSceneryChanged,
                                           ITransmitHighlightMaterial, IReceiveHighlightMaterial,
                                           ITransmitHighlightSceneGraphNode, IReceiveHighlightSceneGraphNode,
                                           ITransmitDisplayLod, IReceiveDisplayLod,
                                           ITransmitAnimationState, IReceiveAnimationState,
                                           ITransmitImportObject, IReceiveImportObject,
                                           ITransmitExportObject, IReceiveExportObject,
                                           ITransmitExportScenery, IReceiveExportScenery,
                                           ITransmitPlacementChanged, IReceivePlacementChanged,
                                           ITransmitEventLogMessage, IReceiveEventLogMessage,
                                           ITransmitExportFinished, IReceiveExportFinished,
                                           ITransmitProgressMessage, IReceiveProgressMessage,
                                           ITransmitGenerateImage, IReceiveGenerateImage,
                                           ITransmitTriggerConfigurationReload, IReceiveTriggerConfigurationReload,
                                           ITransmitRendererStateChanged, IReceiveRendererStateChanged,
                                           ITransmitSelectedNodeChanged, IReceiveSelectedNodeChanged,
                                           ITransmitRepresentation, IReceiveRepresentation,
                                           ITransmitLoadPreviewState, IReceiveLoadPreviewState,
                                           ITransmitIncludeTextureSearchPath, IReceiveIncludeTextureSearchPath
    {
        // Backing field for Instance. It is null until Instance is first read and again after
        // ResetInstance. All wiring lives on the object stored here, so replacing it leaves new
        // callers with no connections.
        private static EventDistributor _instance;

        // This are the events, that are transmitted by transmitters like scenery or object renderers
        // They are needed so that the data-containers can specify which view components they must inform
        // The view components must also be transmitters, so that means also several methods to listen for any changes
        public event ObjectChanged ObjectChanged;
        public event SceneryChanged SceneryChanged;
        public event HighlightMaterial HighlightMaterialChanged;
        public event HighlightSceneGraphNode HighlightSceneGraphNodeChanged;
        public event DisplayLod DisplayLodChanged;
        public event AnimationState AnimationStateChanged;
        public event ImportObject ImportObject;
        public event ExportObject ExportObject;
        public event ExportScenery ExportScenery;
        public event PlacementChanged PlacementChanged;
        public event EventLogMessage EventLogMessage;
        public event ExportFinished ExportFinished;
        public event ProgressMessage ProgressMessage;
        public event GenerateImage GenerateImage;
        public event TriggerConfigurationReload TriggerConfigurationReload;
        public event RendererStateChanged RendererStateChanged;
        public event SelectedNodeChanged SelectedNodeChanged;
        // Carries an int, as RaiseRepresentationChanged shows; transmitters raise it under this
        // same name, RepresentationChanged.
        public event Representation RepresentationChanged;
        // Carries a bool loading flag, as RaiseLoadPreviewState shows; the event has the same name
        // as its delegate type.
        public event LoadPreviewState LoadPreviewState;
        public event IncludeTextureSearchPath IncludeTextureSearchPath;

        // Private constructor, because from outside no instance must be retrieved
        private EventDistributor()
        {

        }

        // Only clears the static reference. The old instance keeps all its subscriptions, so
        // components registered on it stay connected to each other through it. The next read of
        // Instance builds an empty distributor, so components must be registered again to talk
        // through it. UnRegisterComponent on the new instance does not cut links held by the old
        // one.
        public static void ResetInstance()
        {
            _instance = null;
        }

        // This data container must be singleton, to ensure that the distribution of the events work
        // correctly. When the components get registered, it must be sure that they are
        // registering at the correct class
        public static EventDistributor Instance
        {
            get
            {
                // The instance is created on the first read, so no wiring can exist before some
                // code asks for Instance.
                if (_instance == null)
                {
                    // The new object is stored before it is returned, so every later read returns
                    // this same object until ResetInstance runs.
                    return _instance = new EventDistributor();
                }
                else
                {
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Registers (when it should receive them) and registers (when it should transmit) events to the DataContainer
        /// </summary>
        public void RegisterComponent(object component)
        {
            // Each block casts with as, which yields null both for a null component and for one
            // that lacks the interface. A component is therefore wired only for the kinds it
            // implements, and a null argument does nothing at all. Calling this twice with the
            // same component attaches every handler twice, and each raise is then delivered twice.
            ITransmitAnimationState animationStateTransmitter = component as ITransmitAnimationState;
            if (animationStateTransmitter != null)
            {
                // Transmitter side: the component's event gets the distributor's handler. For
                // example, a component raising AnimationStateChanged(true, 1.5) runs
                // OnAnimationStateChanged(true, 1.5), which re-raises it to every
                // IReceiveAnimationState attached further down.
                animationStateTransmitter.AnimationStateChanged += OnAnimationStateChanged;
            }

            ITransmitDisplayLod displayLodTransmitter = component as ITransmitDisplayLod;
            if (displayLodTransmitter != null)
            {
                // A DisplayLodChanged(2) from this component reaches OnDisplayLodChanged(2), then
                // the distributor's DisplayLodChanged event with the same 2; the value's range is
                // not checked.
                displayLodTransmitter.DisplayLodChanged += OnDisplayLodChanged;
            }

            ITransmitRepresentation representationTransmitter = component as ITransmitRepresentation;
            if (representationTransmitter != null)
            {
                // Representation values arrive as an int and are passed on unchanged.
                representationTransmitter.RepresentationChanged += OnRepresentationChanged;
            }

            ITransmitLoadPreviewState loadPerviewStateTransmitter = component as ITransmitLoadPreviewState;
            if (loadPerviewStateTransmitter != null)
            {
                // The bool loading flag from this component reaches every LoadPreviewState
                // receiver through OnLoadPreviewState.
                loadPerviewStateTransmitter.LoadPreviewState += OnLoadPreviewState;
            }

            ITransmitHighlightSceneGraphNode highlightSceneGraphNodeTransmitter = component as ITransmitHighlightSceneGraphNode;
            if (highlightSceneGraphNodeTransmitter != null)
            {
                // The node list raised here is the same reference that receivers get; the
                // distributor makes no copy on the way.
                highlightSceneGraphNodeTransmitter.HighlightSceneGraphNodeChanged += OnHighlightSceneGraphNodeChanged;
            }

            ITransmitHighlightMaterial highlightMaterialTransmitter = component as ITransmitHighlightMaterial;
            if (highlightMaterialTransmitter != null)
            {
                // Both lists, mats and secMats, reach each receiver as the same two references the
                // transmitter passed.
                highlightMaterialTransmitter.HighlightMaterialChanged += OnHighlightMaterialChanged;
            }

            ITransmitObjectChanged objectChangedTransmitter = component as ITransmitObjectChanged;
            if (objectChangedTransmitter != null)
            {
                // The sender argument is forwarded untouched. A component registered as both
                // transmitter and receiver of ObjectChanged is called back with its own change.
                objectChangedTransmitter.ObjectChanged += OnObjectChanged;
            }

            ITransmitSceneryChanged sceneryChangedTransmitter = component as ITransmitSceneryChanged;
            if (sceneryChangedTransmitter != null)
            {
                // Scenery changes carry a SceneryChangeLevel and the scenery object, and both are
                // relayed as given.
                sceneryChangedTransmitter.SceneryChanged += OnSceneryChanged;
            }

            ITransmitImportObject importObjectTransmitter = component as ITransmitImportObject;
            if (importObjectTransmitter != null)
            {
                // An import request is only a filename string here; the distributor neither checks
                // it nor opens it.
                importObjectTransmitter.ImportObject += OnImportObject;
            }
            ITransmitExportObject exportObjectTransmitter = component as ITransmitExportObject;
            if (exportObjectTransmitter != null)
            {
                // An export request carries one ExporterParametersObject, and that same reference
                // is handed to every export receiver.
                exportObjectTransmitter.ExportObject += OnExportObject;
            }

            ITransmitExportScenery exportSceneryTransmitter = component as ITransmitExportScenery;
            if (exportSceneryTransmitter != null)
            {
                // Same pattern with ExporterParametersScenery; when several receivers are
                // registered, each of them gets the request.
                exportSceneryTransmitter.ExportScenery += OnExportScenery;
            }

            ITransmitPlacementChanged placementChangedTransmitter = component as ITransmitPlacementChanged;
            if (placementChangedTransmitter != null)
            {
                // Placement and sender travel together to every placement receiver.
                placementChangedTransmitter.PlacementChanged += OnPlacementChanged;
            }

            ITransmitEventLogMessage eventLogMessageTransmitter = component as ITransmitEventLogMessage;
            if (eventLogMessageTransmitter != null)
            {
                // Log messages keep the DateTime the transmitter supplied; the distributor stamps
                // no time of its own.
                eventLogMessageTransmitter.EventLogMessage += OnEventLogMessage;
            }

            ITransmitExportFinished exportFinishedTransmitter = component as ITransmitExportFinished;
            if (exportFinishedTransmitter != null)
            {
                // ExportFinished has no arguments, so receivers cannot tell from it which export
                // ended.
                exportFinishedTransmitter.ExportFinished += OnExportFinished;
            }
            ITransmitProgressMessage progressMessageTransmitter = component as ITransmitProgressMessage;
            if (progressMessageTransmitter != null)
            {
                // Progress is a double passed as given; no clamping or scaling happens here.
                progressMessageTransmitter.ProgressMessage += OnProgressMessage;
            }
            ITransmitGenerateImage generateImageTransmitter = component as ITransmitGenerateImage;
            if (generateImageTransmitter != null)
            {
                // Image requests go out with width, height, path, format and rotateStep exactly as
                // raised.
                generateImageTransmitter.GenerateImage += OnGenerateImage;
            }
            ITransmitTriggerConfigurationReload configurationReloadTransmitter = component as ITransmitTriggerConfigurationReload;
            if (configurationReloadTransmitter != null)
            {
                // A ConfigurationChange value such as ReloadSteps is forwarded to every reload
                // receiver; the distributor reloads nothing itself.
                configurationReloadTransmitter.TriggerConfigurationReload += OnTriggerConfigurationReload;
            }

            ITransmitRendererStateChanged rendererStateChangedTransmitter = component as ITransmitRendererStateChanged;
            if (rendererStateChangedTransmitter != null)
            {
                // This event has no arguments; it only tells receivers that a change happened.
                rendererStateChangedTransmitter.RendererStateChanged += OnRendererStateChanged;
            }

            ITransmitSelectedNodeChanged selectedNodeChangedTransmitter = component as ITransmitSelectedNodeChanged;
            if (selectedNodeChangedTransmitter != null)
            {
                // The selected index is an int. For example, 3 from this component reaches every
                // IReceiveSelectedNodeChanged as 3, with no bounds check.
                selectedNodeChangedTransmitter.SelectedNodeChanged += OnSelectedNodeChanged;
            }

            ITransmitIncludeTextureSearchPath includeTextureSearchPathTransmitter = component as ITransmitIncludeTextureSearchPath;
            if (includeTextureSearchPathTransmitter != null)
            {
                // The folder list reference is forwarded, so all receivers share one List<string>
                // instance.
                includeTextureSearchPathTransmitter.IncludeTextureSearchPath += OnIncludeTextureSearchPath;
            }

            // Receiver side: the component's handler is added to the distributor's own event.
            // Handlers run in the order they were added across all components, so the first
            // receiver registered for a kind hears each raise first. An exception thrown by one
            // receiver propagates back through Raise and On to the transmitter, and later
            // receivers of that raise are not called.
            IReceiveAnimationState animationStateReceiver = component as IReceiveAnimationState;
            if (animationStateReceiver != null)
            {
                // The handler is bound as a method group, so the receiver's method must match the
                // AnimationState delegate exactly.
                this.AnimationStateChanged += animationStateReceiver.OnAnimationStateChanged;
            }

            IReceiveDisplayLod displayLodReceiver = component as IReceiveDisplayLod;
            if (displayLodReceiver != null)
            {
                // A component that also transmits DisplayLod hears its own LOD changes here, after
                // it raises them.
                this.DisplayLodChanged += displayLodReceiver.OnDisplayLodChanged;
            }

            IReceiveRepresentation representationReceiver = component as IReceiveRepresentation;
            if (representationReceiver != null)
            {
                // Receives the int passed to OnRepresentationChanged, by whichever route it
                // arrived.
                this.RepresentationChanged += representationReceiver.OnRepresentationChanged;
            }

            IReceiveLoadPreviewState loadPerviewStateReceiver = component as IReceiveLoadPreviewState;
            if (loadPerviewStateReceiver != null)
            {
                // Receives the bool that any transmitter passed, or that was passed to
                // OnLoadPreviewState directly.
                this.LoadPreviewState += loadPerviewStateReceiver.OnLoadPreviewState;
            }

            IReceiveHighlightSceneGraphNode selectSubObjectReceiver = component as IReceiveHighlightSceneGraphNode;
            if (selectSubObjectReceiver != null)
            {
                // Attaches the receiver's OnHighlightSceneGraphNodeChanged to
                // HighlightSceneGraphNodeChanged.
                this.HighlightSceneGraphNodeChanged += selectSubObjectReceiver.OnHighlightSceneGraphNodeChanged;
            }

            IReceiveHighlightMaterial highlightMaterialReceiver = component as IReceiveHighlightMaterial;
            if (highlightMaterialReceiver != null)
            {
                // Every highlight receiver gets the same two list references, so changes one
                // receiver makes to them are visible to the receivers called after it.
                this.HighlightMaterialChanged += highlightMaterialReceiver.OnHighlightMaterialChanged;
            }

            IReceiveObjectChanged objectChangedReceiver = component as IReceiveObjectChanged;
            if (objectChangedReceiver != null)
            {
                // obj and sender reach each receiver as the same references the transmitter
                // passed.
                this.ObjectChanged += objectChangedReceiver.OnObjectChanged;
            }

            IReceiveSceneryChanged sceneryChangedReceiver = component as IReceiveSceneryChanged;
            if (sceneryChangedReceiver != null)
            {
                // Scenery receivers are called once per raise, in the order they were registered.
                this.SceneryChanged += sceneryChangedReceiver.OnSceneryChanged;
            }

            IReceiveImportObject importObjectReceiver = component as IReceiveImportObject;
            if (importObjectReceiver != null)
            {
                // If several components implement IReceiveImportObject, each one is asked to
                // import the same filename.
                this.ImportObject += importObjectReceiver.OnImportObject;
            }
            IReceiveExportObject exportObjectReceiver = component as IReceiveExportObject;
            if (exportObjectReceiver != null)
            {
                // If more than one component implements IReceiveExportObject, every one of them
                // runs for each export request.
                this.ExportObject += exportObjectReceiver.OnExportObject;
            }

            IReceiveExportScenery exportSceneryReceiver = component as IReceiveExportScenery;
            if (exportSceneryReceiver != null)
            {
                // Each registered scenery exporter gets every ExporterParametersScenery raised.
                this.ExportScenery += exportSceneryReceiver.OnExportScenery;
            }

            IReceivePlacementChanged placementChangedReceiver = component as IReceivePlacementChanged;
            if (placementChangedReceiver != null)
            {
                // Placement receivers get both the placement and the sender the transmitter named.
                this.PlacementChanged += placementChangedReceiver.OnPlacementChanged;
            }

            IReceiveEventLogMessage eventLogMessageReceiver = component as IReceiveEventLogMessage;
            if (eventLogMessageReceiver != null)
            {
                // Every registered log receiver gets every message whatever its EventLogLevel; no
                // filtering happens here.
                this.EventLogMessage += eventLogMessageReceiver.OnEventLogMessage;
            }
            IReceiveExportFinished exportFinishedReceiver = component as IReceiveExportFinished;
            if (exportFinishedReceiver != null)
            {
                // The receiver's handler takes no arguments, matching the ExportFinished delegate.
                this.ExportFinished += exportFinishedReceiver.OnExportFinished;
            }
            IReceiveProgressMessage progressMessageReceiver = component as IReceiveProgressMessage;
            if (progressMessageReceiver != null)
            {
                // Progress receivers run on the raising thread, within the transmitter's own call.
                this.ProgressMessage += progressMessageReceiver.OnProgressMessage;
            }
            IReceiveGenerateImage generateImageReceiver = component as IReceiveGenerateImage;
            if (generateImageReceiver != null)
            {
                // The image request is handed to each generate-image receiver in turn.
                this.GenerateImage += generateImageReceiver.OnGenerateImage;
            }
            IReceiveTriggerConfigurationReload configurationReloadReceiver = component as IReceiveTriggerConfigurationReload;
            if (configurationReloadReceiver != null)
            {
                // Reload receivers get the ConfigurationChange value and decide what to reload.
                this.TriggerConfigurationReload += configurationReloadReceiver.OnTriggerConfigurationReload;
            }
            IReceiveRendererStateChanged rendererStateChangedReceiver = component as IReceiveRendererStateChanged;
            if (rendererStateChangedReceiver != null)
            {
                // Attaches the no-argument OnRendererStateChanged handler.
                this.RendererStateChanged += rendererStateChangedReceiver.OnRendererStateChanged;
            }

            IReceiveSelectedNodeChanged selectedNodeChangedReceiver = component as IReceiveSelectedNodeChanged;
            if (selectedNodeChangedReceiver != null)
            {
                // Receives the index passed to OnSelectedNodeChanged; note that its parameter is
                // named nodeIndex there.
                this.SelectedNodeChanged += selectedNodeChangedReceiver.OnSelectedNodeChanged;
            }

            IReceiveIncludeTextureSearchPath includeTextureSearchPathReceiver = component as IReceiveIncludeTextureSearchPath;
            if (includeTextureSearchPathReceiver != null)
            {
                // Receivers get the folder list exactly as the transmitter raised it.
                this.IncludeTextureSearchPath += includeTextureSearchPathReceiver.OnIncludeTextureSearchPath;
            }


        }

        /// <summary>
        /// Unregisters (when it should receive them) and unregisters (when it should transmit) events to the DataContainer
        /// </summary>
        public void UnRegisterComponent(object component)
        {
            // Mirrors RegisterComponent block for block, using -= instead of +=. Removing a
            // handler that is not attached has no effect, so unregistering an unknown or null
            // component changes nothing. Each call removes one attachment, so a component
            // registered twice needs two calls before it is fully disconnected.
            ITransmitAnimationState animationStateTransmitter = component as ITransmitAnimationState;
            if (animationStateTransmitter != null)
            {
                // Removal matches by method and target object, so it only detaches from the
                // distributor this method is called on.
                animationStateTransmitter.AnimationStateChanged -= OnAnimationStateChanged;
            }

            ITransmitDisplayLod displayLodTransmitter = component as ITransmitDisplayLod;
            if (displayLodTransmitter != null)
            {
                displayLodTransmitter.DisplayLodChanged -= OnDisplayLodChanged;
            }

            ITransmitRepresentation representationTransmitter = component as ITransmitRepresentation;
            if (representationTransmitter != null)
            {
                // Stops this component's RepresentationChanged raises from reaching other
                // components.
                representationTransmitter.RepresentationChanged -= OnRepresentationChanged;
            }

            ITransmitLoadPreviewState loadPerviewStateTransmitter = component as ITransmitLoadPreviewState;
            if (loadPerviewStateTransmitter != null)
            {
                loadPerviewStateTransmitter.LoadPreviewState -= OnLoadPreviewState;
            }

            ITransmitHighlightSceneGraphNode highlightSceneGraphNodeTransmitter = component as ITransmitHighlightSceneGraphNode;
            if (highlightSceneGraphNodeTransmitter != null)
            {
                highlightSceneGraphNodeTransmitter.HighlightSceneGraphNodeChanged -= OnHighlightSceneGraphNodeChanged;
            }

            ITransmitHighlightMaterial highlightMaterialTransmitter = component as ITransmitHighlightMaterial;
            if (highlightMaterialTransmitter != null)
            {
                highlightMaterialTransmitter.HighlightMaterialChanged -= OnHighlightMaterialChanged;
            }

            ITransmitObjectChanged objectChangedTransmitter = component as ITransmitObjectChanged;
            if (objectChangedTransmitter != null)
            {
                // After this, ObjectChanged raises from the component stay inside the component.
                objectChangedTransmitter.ObjectChanged -= OnObjectChanged;
            }

            ITransmitSceneryChanged sceneryChangedTransmitter = component as ITransmitSceneryChanged;
            if (sceneryChangedTransmitter != null)
            {
                sceneryChangedTransmitter.SceneryChanged -= OnSceneryChanged;
            }

            ITransmitImportObject importObjectTransmitter = component as ITransmitImportObject;
            if (importObjectTransmitter != null)
            {
                importObjectTransmitter.ImportObject -= OnImportObject;
            }
            ITransmitExportObject exportObjectTransmitter = component as ITransmitExportObject;
            if (exportObjectTransmitter != null)
            {
                exportObjectTransmitter.ExportObject -= OnExportObject;
            }

            ITransmitExportScenery exportSceneryTransmitter = component as ITransmitExportScenery;
            if (exportSceneryTransmitter != null)
            {
                exportSceneryTransmitter.ExportScenery -= OnExportScenery;
            }

            ITransmitPlacementChanged placementChangedTransmitter = component as ITransmitPlacementChanged;
            if (placementChangedTransmitter != null)
            {
                placementChangedTransmitter.PlacementChanged -= OnPlacementChanged;
            }

            ITransmitEventLogMessage eventLogMessageTransmitter = component as ITransmitEventLogMessage;
            if (eventLogMessageTransmitter != null)
            {
                // Log messages from this component are no longer relayed once this line runs.
                eventLogMessageTransmitter.EventLogMessage -= OnEventLogMessage;
            }
            ITransmitExportFinished exportFinishedTransmitter = component as ITransmitExportFinished;
            if (exportFinishedTransmitter != null)
            {
                exportFinishedTransmitter.ExportFinished -= OnExportFinished;
            }
            ITransmitProgressMessage progressMessageTransmitter = component as ITransmitProgressMessage;
            if (progressMessageTransmitter != null)
            {
                progressMessageTransmitter.ProgressMessage -= OnProgressMessage;
            }
            ITransmitGenerateImage generateImageTransmitter = component as ITransmitGenerateImage;
            if (generateImageTransmitter != null)
            {
                generateImageTransmitter.GenerateImage -= OnGenerateImage;
            }
            ITransmitTriggerConfigurationReload configurationReloadTransmitter = component as ITransmitTriggerConfigurationReload;
            if (configurationReloadTransmitter != null)
            {
                configurationReloadTransmitter.TriggerConfigurationReload -= OnTriggerConfigurationReload;
            }

            ITransmitRendererStateChanged rendererStateChangedTransmitter = component as ITransmitRendererStateChanged;
            if (rendererStateChangedTransmitter != null)
            {
                rendererStateChangedTransmitter.RendererStateChanged -= OnRendererStateChanged;
            }

            ITransmitSelectedNodeChanged selectedNodeChangedTransmitter = component as ITransmitSelectedNodeChanged;
            if (selectedNodeChangedTransmitter != null)
            {
                selectedNodeChangedTransmitter.SelectedNodeChanged -= OnSelectedNodeChanged;
            }

            ITransmitIncludeTextureSearchPath includeTextureSearchPathTransmitter = component as ITransmitIncludeTextureSearchPath;
            if (includeTextureSearchPathTransmitter != null)
            {
                includeTextureSearchPathTransmitter.IncludeTextureSearchPath -= OnIncludeTextureSearchPath;
            }

            IReceiveAnimationState animationStateReceiver = component as IReceiveAnimationState;
            if (animationStateReceiver != null)
            {
                // Equality of delegates is by target object and method, so the new delegate
                // created here matches the one added at registration and removes it.
                this.AnimationStateChanged -= animationStateReceiver.OnAnimationStateChanged;
            }

            IReceiveDisplayLod displayLodReceiver = component as IReceiveDisplayLod;
            if (displayLodReceiver != null)
            {
                this.DisplayLodChanged -= displayLodReceiver.OnDisplayLodChanged;
            }

            IReceiveRepresentation representationReceiver = component as IReceiveRepresentation;
            if (representationReceiver != null)
            {
                this.RepresentationChanged -= representationReceiver.OnRepresentationChanged;
            }

            IReceiveLoadPreviewState loadPerviewStateReceiver = component as IReceiveLoadPreviewState;
            if (loadPerviewStateReceiver != null)
            {
                this.LoadPreviewState -= loadPerviewStateReceiver.OnLoadPreviewState;
            }

            IReceiveHighlightSceneGraphNode selectSubObjectReceiver = component as IReceiveHighlightSceneGraphNode;
            if (selectSubObjectReceiver != null)
            {
                this.HighlightSceneGraphNodeChanged -= selectSubObjectReceiver.OnHighlightSceneGraphNodeChanged;
            }

            IReceiveHighlightMaterial highlightMaterialReceiver = component as IReceiveHighlightMaterial;
            if (highlightMaterialReceiver != null)
            {
                this.HighlightMaterialChanged -= highlightMaterialReceiver.OnHighlightMaterialChanged;
            }

            IReceiveObjectChanged objectChangedReceiver = component as IReceiveObjectChanged;
            if (objectChangedReceiver != null)
            {
                // The component stops hearing object changes, including its own.
                this.ObjectChanged -= objectChangedReceiver.OnObjectChanged;
            }

            IReceiveSceneryChanged sceneryChangedReceiver = component as IReceiveSceneryChanged;
            if (sceneryChangedReceiver != null)
            {
                this.SceneryChanged -= sceneryChangedReceiver.OnSceneryChanged;
            }

            IReceiveImportObject importObjectReceiver = component as IReceiveImportObject;
            if (importObjectReceiver != null)
            {
                this.ImportObject -= importObjectReceiver.OnImportObject;
            }
            IReceiveExportObject exportObjectReceiver = component as IReceiveExportObject;
            if (exportObjectReceiver != null)
            {
                this.ExportObject -= exportObjectReceiver.OnExportObject;
            }

            IReceiveExportScenery exportSceneryReceiver = component as IReceiveExportScenery;
            if (exportSceneryReceiver != null)
            {
                this.ExportScenery -= exportSceneryReceiver.OnExportScenery;
            }

            IReceivePlacementChanged placementChangedReceiver = component as IReceivePlacementChanged;
            if (placementChangedReceiver != null)
            {
                this.PlacementChanged -= placementChangedReceiver.OnPlacementChanged;
            }

            IReceiveEventLogMessage eventLogMessageReceiver = component as IReceiveEventLogMessage;
            if (eventLogMessageReceiver != null)
            {
                // The component stops receiving log messages from every transmitter.
                this.EventLogMessage -= eventLogMessageReceiver.OnEventLogMessage;
            }
            IReceiveExportFinished exportFinishedReceiver = component as IReceiveExportFinished;
            if (exportFinishedReceiver != null)
            {
                this.ExportFinished -= exportFinishedReceiver.OnExportFinished;
            }
            IReceiveProgressMessage progressMessageReceiver = component as IReceiveProgressMessage;
            if (progressMessageReceiver != null)
            {
                this.ProgressMessage -= progressMessageReceiver.OnProgressMessage;
            }
            IReceiveGenerateImage generateImageReceiver = component as IReceiveGenerateImage;
            if (generateImageReceiver != null)
            {
                this.GenerateImage -= generateImageReceiver.OnGenerateImage;
            }
            IReceiveTriggerConfigurationReload configurationReloadReceiver = component as IReceiveTriggerConfigurationReload;
            if (configurationReloadReceiver != null)
            {
                this.TriggerConfigurationReload -= configurationReloadReceiver.OnTriggerConfigurationReload;
            }
            IReceiveRendererStateChanged rendererStateChangedReceiver = component as IReceiveRendererStateChanged;
            if (rendererStateChangedReceiver != null)
            {
                this.RendererStateChanged -= rendererStateChangedReceiver.OnRendererStateChanged;
            }

            IReceiveSelectedNodeChanged selectedNodeChangedReceiver = component as IReceiveSelectedNodeChanged;
            if (selectedNodeChangedReceiver != null)
            {
                this.SelectedNodeChanged -= selectedNodeChangedReceiver.OnSelectedNodeChanged;
            }

            IReceiveIncludeTextureSearchPath includeTextureSearchPathReceiver = component as IReceiveIncludeTextureSearchPath;
            if (includeTextureSearchPathReceiver != null)
            {
                // The component no longer gets texture folder lists.
                this.IncludeTextureSearchPath -= includeTextureSearchPathReceiver.OnIncludeTextureSearchPath;
            }

        }

        // Raise methods read the event once through ?., so the call does nothing when no receivers
        // are registered. The single read also means a concurrent unsubscribe cannot turn the
        // event to null between the check and the call.
        private void RaisePlacementChanged(object placement, object sender)
        {
            PlacementChanged?.Invoke(placement, sender);
        }

        #region ChangeFunctions

        // Public entry used both as the handler attached to transmitters and as the
        // IReceivePlacementChanged method; it only forwards to the private raise.
        public void OnPlacementChanged(object placement, object sender)
        {
            RaisePlacementChanged(placement, sender);
        }

        private void RaiseSceneryChanged(SceneryChangeLevel level, object scen)
        {
            // Invokes all scenery receivers with the level and the object unchanged.
            SceneryChanged?.Invoke(level, scen);
        }

        /// <summary>
        /// Is executed, when a scenery is changed by the scenery editor
        /// </summary>
        public void OnSceneryChanged(SceneryChangeLevel level, object scenery)
        {
            RaiseSceneryChanged(level, scenery);
        }

        private void RaiseObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            // Passes all four arguments on; a receiver throwing here stops the rest and surfaces
            // to the transmitter.
            ObjectChanged?.Invoke(level, obj, sender, changeDescription);
        }

        /// <summary>
        /// Is executed, when the model is changed by the objecteditor
        /// </summary>
        public void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription)
        {
            RaiseObjectChanged(level, obj, sender, changeDescription);
        }

        private void RaiseHighlightMaterialChanged(List<object> mats, List<object> secMats)
        {
            // Both lists go out together in one invocation per receiver.
            HighlightMaterialChanged?.Invoke(mats, secMats);
        }
        /// <summary>
        /// Is executed, when new materials shall be highlighted
        /// </summary>
        public void OnHighlightMaterialChanged(List<object> mats, List<object> secMats)
        {
            RaiseHighlightMaterialChanged(mats, secMats);
        }

        private void RaiseHighlightSceneGraphNodeChanged(List<object> node)
        {
            // The node list goes out unchanged.
            HighlightSceneGraphNodeChanged?.Invoke(node);
        }

        /// <summary>
        /// is executed when a scene graph node shall be highlighted
        /// </summary>
        public void OnHighlightSceneGraphNodeChanged(List<object> node)
        {
            RaiseHighlightSceneGraphNodeChanged(node);
        }

        private void RaiseAnimationStateChanged(bool running, double time)
        {
            // Both values pass through as received; for example, (false, 0.0) reaches receivers as
            // (false, 0.0).
            AnimationStateChanged?.Invoke(running, time);
        }
        /// <summary>
        /// Is executed when the run state of an animated node has changed
        /// </summary>
        /// <param name="running"></param>
        public void OnAnimationStateChanged(bool running, double time)
        {
            RaiseAnimationStateChanged(running, time);
        }

        private void RaiseDisplayLodChanged(int lod)
        {
            // The lod number goes out unchanged, with no range check.
            DisplayLodChanged?.Invoke(lod);
        }
        /// <summary>
        /// Is executed when a new LOD is selected
        /// </summary>
        public void OnDisplayLodChanged(int lod)
        {
            RaiseDisplayLodChanged(lod);
        }

        private void RaiseRepresentationChanged(int representation)
        {
            // With no representation receivers, the ?. makes this a no-op.
            RepresentationChanged?.Invoke(representation);
        }

        public void OnRepresentationChanged(int representation)
        {
            // Relays the int representation to RepresentationChanged receivers.
            RaiseRepresentationChanged(representation);
        }

        private void RaiseLoadPreviewState(bool loading)
        {
            // The loading flag goes out unchanged to LoadPreviewState receivers.
            LoadPreviewState?.Invoke(loading);
        }

        public void OnLoadPreviewState(bool loading)
        {
            // Can be called directly, for example with true before a preview loads, without the
            // caller implementing a transmitter interface.
            RaiseLoadPreviewState(loading);
        }

        private void RaiseImportObject(string filename)
        {
            // The filename is forwarded even if it is null or empty.
            ImportObject?.Invoke(filename);
        }
        /// <summary>
        /// Is executed when a stand alone object file shall be imported
        /// </summary>
        public void OnImportObject(string filename)
        {
            RaiseImportObject(filename);
        }

        private void RaiseExportObject(ExporterParametersObject param)
        {
            // Hands the same parameter object to every export receiver.
            ExportObject?.Invoke(param);
        }

        public void OnExportObject(ExporterParametersObject objectExporterParameters)
        {
            // Entry point for object export requests, whether they come from a transmitter or from
            // a direct call.
            RaiseExportObject(objectExporterParameters);
        }

        private void RaiseExportScenery(ExporterParametersScenery param)
        {
            // Hands the same scenery parameter object to every scenery export receiver.
            ExportScenery?.Invoke(param);
        }

        public void OnExportScenery(ExporterParametersScenery sceneryExporterParameters)
        {
            RaiseExportScenery(sceneryExporterParameters);
        }

        private void RaiseEventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action)
        {
            // All five log fields pass through; time is not replaced.
            EventLogMessage?.Invoke(message, sender, time, level, action);
        }

        public void OnEventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action)
        {
            // Entry point for log messages from transmitters such as a scenery processor.
            RaiseEventLogMessage(message, sender, time, level, action);
        }

        private void RaiseExportFinished()
        {
            // Calls each receiver with no arguments.
            ExportFinished?.Invoke();
        }

        public void OnExportFinished()
        {
            // With no receivers registered, nothing happens.
            RaiseExportFinished();
        }

        private void RaiseProgressMessage(double progress, string activity)
        {
            // Progress and activity text are forwarded without change.
            ProgressMessage?.Invoke(progress, activity);
        }

        public void OnProgressMessage(double progress, string activity)
        {
            RaiseProgressMessage(progress, activity);
        }

        private void RaiseGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep)
        {
            // All six image arguments are forwarded in their original order.
            GenerateImage?.Invoke(obj, width, height, filepath, format, rotateStep);
        }
        
        public void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep)
        {
            RaiseGenerateImage(obj, width, height, filepath, format, rotateStep);
        }

        private void RaiseTriggerConfigurationReload(ConfigurationChange change)
        {
            // Passes the ConfigurationChange value to reload receivers.
            TriggerConfigurationReload?.Invoke(change);
        }

        public void OnTriggerConfigurationReload(ConfigurationChange change)
        {
            // Relays only the request; the reload itself happens in the receivers.
            RaiseTriggerConfigurationReload(change);
        }

        private void RaiseRendererStateChanged()
        {
            // Calls each receiver with no arguments.
            RendererStateChanged?.Invoke();
        }
        
        public void OnRendererStateChanged()
        {
            RaiseRendererStateChanged();
        }

        private void RaiseSelectedNodeChanged(int index)
        {
            // The index goes out exactly as received.
            SelectedNodeChanged?.Invoke(index);
        }

        /// <summary>
        /// Is executed, when the nodeindex to highlight changed.
        /// </summary>
        /// <param name="nodeIndex">The current sceneGraphnode index</param>
        public void OnSelectedNodeChanged(int nodeIndex)
        {
            RaiseSelectedNodeChanged(nodeIndex);
        }

        private void RaiseIncludeTextureSearchPath(List<string> folders)
        {
            // All receivers share the same folder list instance.
            IncludeTextureSearchPath?.Invoke(folders);
        }

        /// <summary>
        /// Is executed, when the additional texture paths have changed.
        /// </summary>
        /// <param name="folders">All the folders to include in search path.</param>
        public void OnIncludeTextureSearchPath(List<string> folders)
        {
            // Entry point for changes to the extra texture search folders.
            RaiseIncludeTextureSearchPath(folders);
        }

        #endregion

    }
}
