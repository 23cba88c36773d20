using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using System.Windows.Forms;

namespace EvviRex.Object.Writer;

/// <summary>
/// Base class for scenery writers.
/// </summary>
public abstract class SceneryWriter : ISceneryWriter, ITransmitEventLogMessages, ITransmitProgressMessage
{
    /// <summary>
    /// File extensions supported by this writer.
    /// </summary>
    public string[] Extensions { get; }

    /// <summary>
    /// File type descriptions supported by this writer.
    /// </summary>
    public string[] Descriptions { get; }

    /// <summary>
    /// Short file formats supported by this writer.
    /// </summary>
    public ShortFormat[] ShortFormats { get; }

    /// <summary>
    /// Do the writers of the individual file types support multiple representations (LOD1 and LOD3)
    /// </summary>
    private MultipleRepresentationSupport[] HasMultipleRepresentationSupport { get; }

    /// <summary>
    /// Default constructor.
    /// </summary>
    /// <param name="extensions">File extensions.</param>
    /// <param name="descriptions">File type descriptions.</param>
    /// <param name="shortFormats">Short file formats.</param>
    /// <param name="hasMultipleRepresentationSupport">Do the different file formats reater multiple representations?</param>
    protected SceneryWriter(string[] extensions, string[] descriptions, ShortFormat[] shortFormats, MultipleRepresentationSupport[] hasMultipleRepresentationSupport)
    {
        // The four arrays are parallel: index i in each describes the same format, and lookups
        // below rely on that.
        Extensions = extensions;
        Descriptions = descriptions;
        ShortFormats = shortFormats;
        HasMultipleRepresentationSupport = hasMultipleRepresentationSupport;
        // Paired with the unregister call in the finalizer.
        EventDistributor.Instance.RegisterComponent(this);
    }

    /// <summary>
    /// Default destructor.
    /// </summary>
    ~SceneryWriter()
    {
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    /// <summary>
    /// Raise an event to the GUI and / or command line interface. Preferred way to give visual feedbaci for writing issues
    /// </summary>
    /// <param name="visualFeedback">Should feedback be shown in GUI? To decide internally.</param>
    /// <param name="message">The message to acknowledge. Also writen to command line, to decide internally.</param>
    protected void RaiseFeedback(bool visualFeedback, string message)
    {
        if (visualFeedback)
        {
            // Shows a modal error box; without visual feedback the same text is only logged as an
            // error.
            MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else
        {
            RaiseLogEvent(message, EventLogLevel.Error);
        }
    }

    /// <summary>
    /// Raise a log event for the GUI.
    /// </summary>
    /// <param name="message">The message to log.</param>
    /// <param name="level">The level of event.</param>
    /// <param name="sender">The sender of the message.</param>
    protected void RaiseLogEvent(string message, EventLogLevel level, string sender = "")
    {
        if (string.IsNullOrEmpty(sender))
        {
            // Defaults to the runtime type name, e.g. "SceneryPackageWriter".
            sender = GetType().Name;
        }

        // With no subscriber the message is dropped.
        EventLogMessages?.Invoke(new List<EventLogMessage> { new EventLogMessage(message, sender, DateTime.Now, level, string.Empty) });
    }

    /// <summary>
    /// Progress event.
    /// </summary>
    /// <param name="progress">The progress of the event.</param>
    protected void RaiseProgressEvent(double progress)
    {
        string className = GetType().Name;
        // Cuts the last six characters, e.g. SceneryPackageWriter gives "Writing ScenePackage"; a
        // type name shorter than six characters throws.
        ProgressMessage?.Invoke(progress, "Writing " + className.Substring(0, className.Length - "Writer".Length));
    }

    /// <inheritdoc/>
    public event EventLogMessages EventLogMessages;

    /// <inheritdoc/>
    public event ProgressMessage ProgressMessage;

    /// <inheritdoc/>
    public bool SupportsFormat(ShortFormat format)
    {
        return ShortFormats.Contains(format);
    }

    /// <inheritdoc/>
    public MultipleRepresentationSupport SupportsMultipleRepresentations(ShortFormat format)
    {
        for (int i = 0; i < ShortFormats.Length; i++)
        {
            if (ShortFormats[i] == format)
            {
                // Assumes HasMultipleRepresentationSupport is at least as long as ShortFormats.
                return HasMultipleRepresentationSupport[i];
            }
        }

        return MultipleRepresentationSupport.None; // Format not found
    }


    /// <inheritdoc/>
    public bool SupportsShadowModel(ShortFormat format)
    {
        for (int i = 0; i < ShortFormats.Length; i++)
        {
            if (ShortFormats[i] == format)
            {
                // Any level of multiple representation support counts as shadow model support.
                return HasMultipleRepresentationSupport[i] != MultipleRepresentationSupport.None;
            }
        }

        return false; // Format not found
    }

    /// <summary>
    /// Write a file of a specific short format.
    /// </summary>
    /// <param name="filename">The name of the file.</param>
    /// <param name="scenery">the scene that needs to be saved.</param>
    /// <param name="format">The short file format.</param>
    public void Write(string filename, Scenery scenery, ShortFormat format)
    {
        // Check folder permissions
        string folder = Path.GetDirectoryName(filename);

        // Each failed precondition logs and returns before any progress event or write happens.
        if (!Utils.FolderCanWrite.HasWriteAccessToFolder(folder))
        {
            RaiseLogEvent("No permission to write in folder " + folder, EventLogLevel.Error);
            return;
        }

        if (Utils.FileLocked.IsFileLocked(filename, FileAccess.ReadWrite))
        {
            RaiseLogEvent(Utils.FileLocked.ErrorMessage(filename), EventLogLevel.Error);
            return;
        }

        // Passes false, so problems are logged rather than shown in a message box.
        if (!CheckSettingsCorrectForUsage(false, format))
        {
            return;
        }

        RaiseLogEvent("Starting writing of file " + filename, EventLogLevel.Information);
        RaiseProgressEvent(0);

        // If this throws, neither the finish message nor the progress value 1 is raised.
        WriteFormat(filename, scenery, format);

        RaiseLogEvent("Finished writing of file " + filename, EventLogLevel.Information);
        RaiseProgressEvent(1);
    }

    /// <summary>
    /// Write a file of a specific short format.
    /// </summary>
    /// <param name="filename">The name of the file.</param>
    /// <param name="scenery">the scene that needs to be saved.</param>
    /// <param name="format">The short file format.</param>
    protected abstract void WriteFormat(string filename, Scenery scenery, ShortFormat format);

    /// <summary>
    /// Check if the settings are correct for a writer to do the job.
    /// </summary>
    /// <param name="visualFeedback">Should user feedback be shown in GUI? To decide internally.</param>
    /// <param name="format">Format to be used</param>
    /// <returns>True if they are OK, otherwise false.</returns>
    public virtual bool CheckSettingsCorrectForUsage(bool visualFeedback, ShortFormat format)
    {
        // Base rule accepts every format; writers with requirements override it.
        return true;
    }
}
