/*
 * Declares the signatures of the events that EventDistributor relays. An ITransmit event, the
 * matching IReceive method and the distributor's own event of that kind must share one signature,
 * because RegisterComponent binds them to each other as method groups. Changing a parameter list
 * here therefore means changing the receiver interface and the distributor's On and Raise methods
 * as well.
 */
using System;
using System.Collections.Generic;

namespace EvviRex.Interfaces
{
    public delegate void DisplayLod(int lod);

    public delegate void AnimationState(bool running, double time);

    public delegate void HighlightSceneGraphNode(List<object> node);
    public delegate void HighlightMaterial(List<object> mats, List<object> secMats);

    /// <summary>
    /// This method is executed when an object is changed with the object editor
    /// </summary>
    public delegate void ObjectChanged(ObjectChangeLevel level, object obj, object sender, string changeDescription);

    /// <summary>
    /// This method is executed in scenery renderer when a scenery is loaded
    /// </summary>
    public delegate void SceneryChanged(SceneryChangeLevel level, object scen);

    public delegate void ImportObject(string filename);

    public delegate void ExportObject(ExporterParametersObject objectExporterParameters);

    public delegate void ExportScenery(ExporterParametersScenery sceneryExporterParameters);

    public delegate void PlacementChanged(object placement, object sender);

    public delegate void EventLogMessage(string message, string sender, DateTime time, EventLogLevel level, string action);

    public delegate void ExportFinished();

    public delegate void ProgressMessage(double progress, string activity);

    /// <summary>
    /// Every input for image generation travels as an argument; the distributor forwards them all
    /// unchanged and checks none of them.
    /// </summary>
    public delegate void GenerateImage(object obj, int width, int height, string filepath, TextureFormatWrite format, double rotateStep);

    public delegate void TriggerConfigurationReload(ConfigurationChange change);

    public delegate void RendererStateChanged();

    public delegate void SelectedNodeChanged(int index);

}
