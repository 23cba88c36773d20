namespace EvviRex.scenProc.Editor.Properties {
    
    /// <summary>
    /// Images of the editor's own resources (texture filter editor toolbar).
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EvviRex.scenProc.Editor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap image_add {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("image_add")));
            }
        }
        
        internal static global::System.Drawing.Bitmap image_delete {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("image_delete")));
            }
        }
    }
}
