/*
 * Copies glTF asset extras whose names start with "MCX_" onto the object as tags, reading the rest
 * of each name as an ObjectTag.
 */
using EvviRex.Object.DataModel;
using EvviRex.Utils.glTf;
using Newtonsoft.Json.Linq;
namespace EvviRex.Object.Reader {
    public partial class GlTfReader : ObjectReader {
        private void CheckObjectTags() {
            if (_glTf.asset.extras == null) {
                return;
            }

            foreach (JProperty property in _glTf.asset.extras) {
                if (!property.Name.StartsWith("MCX_")) {
                    continue;
                }

                // Substring(4) drops the four-character prefix, so "MCX_X" parses as X; a
                // remainder that names no ObjectTag member makes Enum.Parse throw.
                ObjectTag objectTag = Enum.Parse<ObjectTag>(property.Name.Substring(4));
                string value = (string)property.Value;
                _obj.AddTag(objectTag, value);
            }
        }
    }
}
