/*
 * Declares the enumerations the renderer uses for interaction modes, axes, render and view modes,
 * and node groups.
 */
using OpenTK;
using EvviRex.Utils;

namespace EvviRex.Object.Renderer
{
    public enum InteractionMode { Navigate, Select, Update, AddLight, AddEffect }
    public enum InteractionSubMode { None, Move, Rotate }
    public enum Axis { X, Y, Z }
    /// <summary>
    /// Each enum's member order sets its integer values, so inserting a member shifts the values of
    /// every member after it.
    /// </summary>
    public enum RenderMode { Wireframe, Colored, Textured, Textured_Night, Normal_Inspect, TexMap_Inspect, TexDistortion, BoneWeight_Inspect }
    public enum ViewMode { FreeRotate, Left, Right, Front, Back, Top, Bottom }
    public enum RenderNodes { NonAlpha, Alpha, Shadow }
}
