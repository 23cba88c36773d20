/*
 * Parses a glTF JSON document, loads each of its buffers, then processes the selected scene
 * followed by attached platforms and collision parts, stopping early if parsing or any buffer
 * fails.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.ObjectModel;
using EvviRex.ObjectModel.Basic;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EvviRex.ObjectReader
{
    public partial class glTFReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        private void ProcessglTF(string json, string filename)
        {
            // Each call starts with an empty accessor cache, so entries from a previously read
            // file are discarded.
            accessorCache = new Dictionary<int, object[]>();

            try
            {
                glTF = JObject.Parse(json);
            }
            catch (Exception ex)
            {
                // A parse failure is logged and ends processing, so nothing else is read.
                RaiseLogEvent($"Failed to parse glTF file: {ex.Message}", EventLogLevel.Error);
                return;
            }
            this.CheckExtensions();

            if (this.glTF.buffers != null)
            {
                foreach (var buffer in this.glTF.buffers)
                {
                    // The first buffer that fails stops the whole read, so no scene is processed.
                    if (!this.ProcessBuffer(buffer, filename))
                    {
                        return;
                    }
                }
            }
            else
            {
                // Missing buffers only produce a warning, and scene processing still goes ahead.
                RaiseLogEvent("No buffers specified in glTF file", EventLogLevel.Warning);
            }


            // The top-level scene value is an index into the scenes array; without one the first
            // scene is used.
            int node = (int?)this.glTF.scene ?? 0;
            this.ProcessScene(this.glTF.scenes[node]);
            // Attached platforms and then collision parts are handled only after the scene has
            // been processed.
            this.ProcessAttachedPlatforms();
            this.ProcessCollisionParts();
        }
    }
}
