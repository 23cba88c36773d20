namespace EvviRex.ModelConverterX.UI.Properties
{
    /// <summary>
    /// The program's images (toolbar and button icons), looked up in Properties/Resources.resx.
    /// </summary>
    public class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// The constructor is internal; everything is reached through static members.
        /// </summary>
        internal Resources()
        {
        }

        /// <summary>
        /// The manager is created on first use. Its base name must match the namespace and file
        /// name of the embedded .resx.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new System.Resources.ResourceManager("EvviRex.ModelConverterX.UI.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// ResourceManager.GetObject returns null for an unknown name, so a missing image comes
        /// back as null rather than throwing.
        /// </summary>
        private static Bitmap GetBitmap(string name) => (Bitmap)ResourceManager.GetObject(name);

        /// <summary>
        /// Property names match the resource keys exactly, including case and underscores.
        /// </summary>
        public static Bitmap add => GetBitmap("add");
        public static Bitmap delete => GetBitmap("delete");
        public static Bitmap display_name => GetBitmap("display_name");
        public static Bitmap document_save => GetBitmap("document_save");
        public static Bitmap edit_redo => GetBitmap("edit_redo");
        public static Bitmap edit_undo => GetBitmap("edit_undo");
        public static Bitmap go_next => GetBitmap("go_next");
        public static Bitmap go_previous => GetBitmap("go_previous");
        public static Bitmap package_add => GetBitmap("package_add");
        public static Bitmap pencil_delete => GetBitmap("pencil_delete");
        public static Bitmap plugin_edit => GetBitmap("plugin_edit");
        public static Bitmap power_two => GetBitmap("power_two");
        public static Bitmap shape_move_front => GetBitmap("shape_move_front");
        public static Bitmap stop => GetBitmap("stop");
        public static Bitmap toolbarCompare => GetBitmap("toolbarCompare");
    }
}
