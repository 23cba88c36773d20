namespace EvviRex.ObjectWriter
{
    /// <summary>
    /// Write and CheckSettingsCorrectForUsage both take a subWriterIndex, so the caller picks the
    /// sub-writer on every call.
    /// </summary>
    internal interface IObjectWriter
    {
        void Write(string fileName, ObjectModel3D.ObjectModel objectModel, int subWriterIndex);
        string[] GetExtension();
        string[] GetDescription();
        bool CheckSettingsCorrectForUsage(bool giveVisualFeedback, int subWriterIndex);
    }

    /// <summary>
    /// Same members as IObjectWriter, except that Write takes a Scenery rather than an ObjectModel.
    /// </summary>
    internal interface ISceneryWriter
    {
        void Write(string fileName, ObjectModel3D.Scenery scenery, int subWriterIndex);
        string[] GetExtension();
        string[] GetDescription();
        bool CheckSettingsCorrectForUsage(bool giveVisualFeedback, int subWriterIndex);
    }
}
