namespace EvviRex.Utils.Properties
{
    /// <summary>
    /// Strings of UtilsResource.resx: the animation variable table FSVariablesInfo reads and the
    /// build revision the error report shows.
    /// </summary>
    public class UtilsResource
    {
        static global::System.Resources.ResourceManager resourceMan;

        internal UtilsResource()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("EvviRex.Utils.Properties.UtilsResource", typeof(UtilsResource).Assembly);

        /// <summary>
        /// Tab-separated rows: offset, GUID (0 for none), name, type, default value, time, start
        /// angle, end angle, description. Lines starting with '#' are comments.
        /// </summary>
        public static string VariableInfo => ResourceManager.GetString("VariableInfo");

        public static string rev => ResourceManager.GetString("rev");

        public static string lastrev => ResourceManager.GetString("lastrev");
    }
}
