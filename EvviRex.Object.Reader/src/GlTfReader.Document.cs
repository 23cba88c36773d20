/*
 * Parses glTF JSON text, loads its buffers in order and then walks the default scene, or scene 0
 * when none is named. The scene is walked a second time with the flag set to true only when the
 * bone index mapping has entries. Skins, attached platforms, collision parts and object tags are
 * post-processed after the scene passes.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Numerics;

namespace EvviRex.Object.Reader;

public partial class GlTfReader : ObjectReader
{
    private void ProcessGlTf(string json, string filename)
    {
        // Starts each document with an empty accessor cache.
        _accessorCache = [];

        try
        {
            _glTf = JObject.Parse(json);
        }
        catch (Exception ex)
        {
            RaiseLogEvent($"Failed to parse glTF file: {ex.Message}", EventLogLevel.Error);
            return; // Exit if parsing fails
        }

        CheckExtensions();

        if (_glTf.buffers != null)
        {

            // Buffers are handled in array order, and the first failure abandons the whole load.
            foreach (var bufferJson in _glTf.buffers)
            {
                if (!ProcessBuffer(bufferJson, filename))
                {
                    return; // Exit if buffer processing fails
                }
            }
        }
        else if (_buffers.Count > 0 && _glTf.accessors != null)
        {
            RaiseLogEvent("No buffers specified in glTF file", EventLogLevel.Warning);
        }

        ScanBones();
        // The scene index is cast from _glTf.scene; when no default scene is named, the first scene is used.
        var sceneIndex = (int?)_glTf.scene ?? 0;
        ProcessScene(_glTf.scenes[sceneIndex], false);
        // An empty bone mapping means a single scene pass.
        if (_boneIndexMapping.Count > 0)
        {
            ProcessScene(_glTf.scenes[sceneIndex], true);
        }
        // These steps run only once both scene passes have finished.
        PostProcessSkins();
        PostProcessAttachedPlatforms();
        PostProcessCollisionParts();
        CheckObjectTags();
    }
}
