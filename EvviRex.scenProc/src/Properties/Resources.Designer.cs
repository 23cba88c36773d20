namespace EvviRex.scenProc.Properties {
    
    /// <summary>
    /// Images of the older editor's own resources (completion list icons).
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EvviRex.scenProc.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap document_properties => (global::System.Drawing.Bitmap)ResourceManager.GetObject("document_properties");
        
        internal static global::System.Drawing.Bitmap particulator => (global::System.Drawing.Bitmap)ResourceManager.GetObject("particulator");
        
        internal static global::System.Drawing.Bitmap roof4 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("roof4");
        
        internal static global::System.Drawing.Bitmap tree => (global::System.Drawing.Bitmap)ResourceManager.GetObject("tree");
        
        internal static global::System.Drawing.Bitmap field => (global::System.Drawing.Bitmap)ResourceManager.GetObject("field");
        
        internal static global::System.Drawing.Bitmap method => (global::System.Drawing.Bitmap)ResourceManager.GetObject("method");
        
        internal static global::System.Drawing.Bitmap extrude => (global::System.Drawing.Bitmap)ResourceManager.GetObject("extrude");
        
        internal static global::System.Drawing.Bitmap _object => (global::System.Drawing.Bitmap)ResourceManager.GetObject("object");
        
        internal static global::System.Drawing.Bitmap projection => (global::System.Drawing.Bitmap)ResourceManager.GetObject("projection");
        
        internal static global::System.Drawing.Bitmap fsx_logo => (global::System.Drawing.Bitmap)ResourceManager.GetObject("fsx_logo");
        
        internal static global::System.Drawing.Bitmap fs2004_logo => (global::System.Drawing.Bitmap)ResourceManager.GetObject("fs2004_logo");
        
        internal static global::System.Drawing.Bitmap p3d_logo => (global::System.Drawing.Bitmap)ResourceManager.GetObject("p3d_logo");
    }
}
