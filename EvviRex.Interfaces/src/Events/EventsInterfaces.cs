using System.Collections.Generic;

namespace EvviRex.Interfaces.Events;

/// <summary>
/// Delegate to support synchronized SceneGraph window and 3D window.
/// 
///   SceneGraph window sends which nodes are at the mouse that pointed at 3D window.
///   
///   3D window highlights them.
///   
/// Synchronized SceneGraph window and 3D window.
/// <br />Do not run all of LoadScene when jump between SceneGraph window and 3D window.
/// <br />For that it just sends which nodes are selected.
/// </summary>
public delegate void SelectedNodeChanged(int nodeIndex);

/// <summary>
/// Delegate to support synchronized SceneGraph window and 3D window.
/// 
///   SceneGraph window sends which nodes are at the mouse that pointed at 3D window.
///   
///   3D window highlights them.
///   
/// Tell 3D window which nodes are at the mouse that pointed at SceneGraph window.
/// <br />3D window highlights them.
/// </summary>
public delegate void HighlightSceneGraphNode(List<object> node);

/// <summary>
/// Interface to support synchronized SceneGraph window and 3D window.
/// 
///   SceneGraph window sends which nodes are at the mouse that pointed at 3D window.
///   
///   3D window highlights them.
///   
/// Interface to get SelectedNodeChanged events out of 3DWindow and SceneGraph Window.
/// <br />Keeps SceneGraph and 3DWindow synchronized.
/// See <see cref="SelectedNodeChanged"/> for details.
/// </summary>
public interface ITransmitSelectedNodeChanged
{
  /// <summary>
  /// Raised with the index of the newly selected node so the other window can update its selection
  /// without reloading the whole scene. Subscribers are invoked synchronously on the raising
  /// thread, and the event is null when nobody has subscribed.
  /// </summary>
  event SelectedNodeChanged SelectedNodeChanged;
}

/// <summary>
/// Interface to support synchronized SceneGraph window and 3D window.
/// 
///   SceneGraph window sends which nodes are at the mouse that pointed at 3D window.
///   
///   3D window highlights them.
///   
/// Interface to get HighlightSceneGraphNodeChanged events out of SceneGraph Window.
/// <br />Keeps SceneGraph and 3DWindow synchronized.
/// See <see cref="HighlightSceneGraphNode"/> for details.
/// </summary>
public interface ITransmitHighlightSceneGraphNode
{
  /// <summary>
  /// Carries the nodes under the mouse, typed as object, so receivers must cast each entry to the
  /// node type they expect. The list may be empty.
  /// </summary>
  event HighlightSceneGraphNode HighlightSceneGraphNodeChanged;
}

/// <summary>
/// Synchronized SceneGraph window and 3D window.
/// <br />Do not run all of LoadScene when jump between SceneGraph window and 3D window.
/// <br />For that it just sends which nodes are selected.
/// </summary>
public interface IReceiveSelectedNodeChanged
{
  /// <summary>
  /// Receivers should only update their selection here. Raising the selection event back from
  /// inside this handler could bounce between the two windows.
  /// </summary>
  void OnSelectedNodeChanged(int nodeIndex);
}

/// <summary>
/// Tell 3D window which nodes are at the mouse that pointed at SceneGraph window.
/// 3D window highlights them.
/// See <see cref="HighlightSceneGraphNode"/> for details.
/// </summary>
public interface IReceiveHighlightSceneGraphNode
{
  /// <summary>
  /// Handles the highlight list sent from the SceneGraph window; the 3D window highlights these
  /// nodes.
  /// </summary>
  void OnHighlightSceneGraphNodeChanged(List<object> node);
}
