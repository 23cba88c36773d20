/*
 * Declares one single-method receiver contract for each kind of event that EventDistributor
 * relays. RegisterComponent tests a component against each contract with as. On a match, it
 * attaches the declared method to the distributor event of the same kind. Implementing an
 * interface and registering the component is therefore all that is needed to start receiving. Each
 * method's parameters must stay identical to the matching delegate, because the method is bound as
 * a method group. The distributor implements all of these contracts as well, which is how it
 * receives from transmitters.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public interface IReceiveAnimationState
    {
        void OnAnimationStateChanged(bool running, double time);
    }

    public interface IReceiveDisplayLod
    {
        void OnDisplayLodChanged(int lod);
    }

    public interface IReceiveObjectChanged
    {
        /// <summary>
        /// obj and sender arrive as object, exactly as the transmitter passed them.
        /// </summary>
        void OnObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription);
    }

    public interface IReceiveSceneryChanged
    {
        void OnSceneryChanged(SceneryChangeLevel level, object scenery);
    }

    public interface IReceiveHighlightMaterial
    {
        void OnHighlightMaterialChanged(List<object> mats, List<object> secMats);
    }

    public interface IReceiveHighlightSceneGraphNode
    {
        void OnHighlightSceneGraphNodeChanged(List<object> node);
    }

    public interface IReceiveImportObject
    {
        void OnImportObject(string filename);
    }

    public interface IReceiveExportObject
    {
        void OnExportObject(ExporterParametersObject objectExporterParameters);
    }

    public interface IReceiveExportScenery
    {
        void OnExportScenery(ExporterParametersScenery sceneryExporterParameters);
    }

    public interface IReceivePlacementChanged
    {
        void OnPlacementChanged(object placement, object sender);
    }

    public interface IReceiveEventLogMessage
    {
        /// <summary>
        /// The receiver gets the transmitter's own time value, not the time of delivery.
        /// </summary>
        void OnEventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action);
    }

    public interface IReceiveExportFinished
    {
        void OnExportFinished();
    }

    public interface IReceiveProgressMessage
    {
        void OnProgressMessage(double progress, string activity);
    }

    public interface IReceiveGenerateImage
    {
        /// <summary>
        /// All image parameters arrive in one call; the distributor fills in none of them.
        /// </summary>
        void OnGenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep);
    }

    public interface IReceiveTriggerConfigurationReload
    {
        void OnTriggerConfigurationReload(ConfigurationChange change);
    }

    public interface IReceiveRendererStateChanged
    {
        void OnRendererStateChanged();
    }

    public interface IReceiveSelectedNodeChanged
    {
        void OnSelectedNodeChanged(int nodeIndex);
    }

    public interface IReceiveRepresentation
    {
        void OnRepresentationChanged(int representation);
    }

    public interface IReceiveLoadPreviewState
    {
        void OnLoadPreviewState(bool loading);
    }

    public interface IReceiveIncludeTextureSearchPath
    {
        /// <summary>
        /// The list is the same instance for every receiver of one raise.
        /// </summary>
        void OnIncludeTextureSearchPath(List<string> folders);
    }
}
