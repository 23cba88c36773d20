using EvviRex.Interfaces.Events;
using EvviRex.Utils.FS;
using DigitalRune.Windows.TextEditor.GUI;
using DigitalRune.Windows.TextEditor.GUI.Completion;
using System.Globalization;
using System.Windows.Forms;

namespace EvviRex.scenProc.Steps.Arguments;

/// <summary>
/// Abstract base class for step arguments.
/// </summary>
public abstract class StepArgument : AbstractCompletionDataProvider,
    ITransmitEventLogMessages
{
    readonly ProcStep _procStep;

    /// <summary>
    /// Event to send an <see cref="EventLogMessage" />.
    /// </summary>
    public event EventLogMessages? EventLogMessages;

    /// <summary>
    /// Type of argument this object describes.
    /// </summary>
    public StepArgumentType ArgumentType { get; set; }

    /// <summary>
    /// Description of the argument.
    /// </summary>
    /// <remarks>
    /// The description parameter is read from the scenProcProcessDescription.csv.
    /// </remarks>
    public string Description { get; set; }

    /// <summary>
    /// Name of the sample.
    /// </summary>
    /// <remarks>
    /// The name of the sample is parsed from the comment above the sample in
    /// the scenProcSamples.sps sample file.
    /// </remarks>
    public string SampleName { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="StepArgument" /> class.
    /// </summary>
    /// <param name="step">The <see cref="ProcStep"/> object this instance is bound to.</param>
    /// <param name="argumentType">The type of argument this object describes.</param>
    /// <param name="codeCompletion"><c>True</c> if code completion should
    /// be offered.</param>
    protected StepArgument(ProcStep step, StepArgumentType argumentType, bool codeCompletion)
    {
        // The step is kept only to tag log messages with its name in RaiseEventLogMessage.
        _procStep = step;
        ArgumentType = argumentType;
        _hasCodeCompletion = codeCompletion;
        // Each argument gets its own empty image list; completion entries use image index 0 and no
        // images are ever added here.
        FillImageList();

        // Register receiver
        EventDistributor.Instance.RegisterComponent(this);
    }

    /// <summary>
    /// Method to perform validation of the input.
    /// </summary>
    /// <param name="value">Value to be validated.</param>
    /// <param name="errorMessage">Description of error if any given.</param>
    /// <returns><see cref="ValidationState" />.</returns>
    public abstract ValidationState Validate(string value, out string errorMessage);

    /// <summary>
    /// Finalizer.
    /// </summary>
    ~StepArgument()
    {
        // Unregistration happens only when the finalizer runs, so an argument stays registered
        // until it is garbage collected.
        EventDistributor.Instance.UnRegisterComponent(this);
    }

    readonly bool _hasCodeCompletion;
    ImageList? _imageList;

    /// <summary>
    /// Image list for the data provider.
    /// </summary>
    public override ImageList ImageList
    {
        get { return _imageList; }
    }

    /// <summary>
    /// Fill the image list.
    /// </summary>
    private void FillImageList()
    {
        _imageList = new ImageList();
    }

    /// <inheritdoc />
    public override ICompletionData[] GenerateCompletionData(string fileName,
                                                     TextArea textArea,
                                                     char charTyped)
    {
        // Subclasses that pass true for code completion override this; the base offers no entries.
        return null;
    }

    /// <summary>
    /// Gets the tooltip for a selected argument.
    /// </summary>
    /// <param name="argumentValue">Selected argument.</param>
    /// <returns>Tooltip string.</returns>
    public virtual string GetTooltipText(string argumentValue)
    {
        return string.Empty;
    }

    /// <summary>
    /// Gets a dictionary of object names and corresponding GUIDs.
    /// </summary>
    /// <returns>Dictionary.</returns>
    public virtual Dictionary<string, string> GetGuidDictionary()
    {
        // Empty by default; only GUID-backed arguments return a real name lookup.
        return [];
    }

    /// <summary>
    /// Gets code completion data from an enumeration.
    /// </summary>
    /// <typeparam name="T">Enumeration type.</typeparam>
    /// <returns>Array of code completion objects.</returns>
    /// <remarks>The enumeration argument will be read from the code completion.</remarks>
    internal static ICompletionData[] GetCompletionFromEnum<T> () where T : Enum
    {
        var allValues = new List<ICompletionData>();
        string[] values;

        // Completion uses the declared enum names, which are also the only strings
        // ValidateAllowedEnumValues accepts.
        values = Enum.GetNames(typeof(T));
        foreach (var s in values)
        {
            allValues.Add(new DefaultCompletionData(s, s, 0));
        }
        return [.. allValues];
    }

    /// <summary>
    /// Gets the type of the context menu associated with the selected item.
    /// </summary>
    /// <returns>Type of context menu.</returns>
    public virtual ContextMenuType GetContextMenuType()
    {
        return ContextMenuType.None;
    }

    /// <summary>
    /// Get the instance reference of the code completion provider of this argument.
    /// </summary>
    /// <returns>Code completion provider.</returns>
    public ICompletionDataProvider GetCodeCompletion()
    {
        // Returning null tells the editor this argument has no completion, even though the object
        // itself is a provider.
        if (_hasCodeCompletion)
        {
            return this;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns additional information of how to specify the argument, dependent on
    /// its argument type. This is typically used in a tooltip.
    /// </summary>
    /// <returns>String containing the information.</returns>
    public string GetTypeDescription()
    {
        switch (ArgumentType)
        {
            case StepArgumentType.AttributeCategory:
                // The leading space lets this text be appended directly after the description in a
                // tooltip.
                return " You need to specify the attribute type and the name, " +
                    "separated by a semicolon (;). Possible attribute types are: " +
                    "Double, Integer or String.";
            case StepArgumentType.LibraryClassGUID:
            case StepArgumentType.LibraryObjectGUID:
            case StepArgumentType.PolyBuildingGUID:
            case StepArgumentType.RoofGUID:
            case StepArgumentType.VegetationGUID:
                return " If you provide a list of GUIDs, separated by " +
                    "semicolons (;), scenProc will randomly assign one of the GUIDs " +
                    "from this list.";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Validate the given value to be a number. If not, raise an event logging
    /// the error message.
    /// </summary>
    /// <param name="value">Value to be checked.</param>
    /// <param name="canBeZero">Determines whether zero is allowed.</param>
    /// <param name="errorMessage">Output error message if any.</param>
    /// <returns><list type="bullet">
    /// <item> <term>0</term> <description>Valid</description></item>
    /// <item> <term>-1</term> <description>Invalid</description></item>
    /// </list>
    /// </returns>
    internal static ValidationState ValidateNumber(string value, bool canBeZero,
                                                   out string errorMessage)
    {
        // NumberStyles.Any with invariant info accepts a dot decimal separator, thousands
        // separators, exponents and currency symbols regardless of the user's locale, so "1,000.5"
        // parses as 1000.5.
        if (double.TryParse(value, NumberStyles.Any,
                            NumberFormatInfo.InvariantInfo, out double number) is false)
        {
            errorMessage = "Attribute " + value + " is not a valid number";
            return ValidationState.Error;
        }

        // Only an exact zero is rejected; values such as -0.0 also compare equal to zero and are
        // rejected.
        if (number == 0 && canBeZero == false)
        {
            errorMessage = "Attribute " + value + " can not be zero";
            return ValidationState.Error;
        }

        errorMessage = string.Empty;
        return ValidationState.Valid;
    }

    /// <summary>
    /// Validate the given value to be a number list.
    /// </summary>
    /// <param name="value">Attribute.</param>
    /// <param name="expectedArguments">Begin of pattern to identify a number list.</param>
    /// <param name="canBeZero">Determines whether zero is allowed</param>
    /// <param name="errorMessage">Output error message.</param>
    /// <param name="allowOne">Determines whether it's OK to supply just one
    /// parameter instead of the number of expected arguments.</param>
    /// <returns><list type="bullet">
    /// <item> <term>0</term> <description>Valid</description></item>
    /// <item> <term>-1</term> <description>Invalid</description></item>
    /// </list>
    /// </returns>
    internal ValidationState ValidateNumberList(string value,
                                                int expectedArguments,
                                                bool canBeZero,
                                                out string errorMessage,
                                                bool allowOne = false)
    {
        // An empty string splits into one empty element, so it passes the count check when
        // allowOne is set or one value is expected, and then fails as a number.
        var splitValue = value.Split(';');

        // For example, with expectedArguments 3, "1;2;3" is checked element by element, "5" passes
        // only when allowOne is true, and "1;2" is rejected before any parsing.
        if (splitValue.Length == expectedArguments ||
            (allowOne && splitValue.Length == 1))
        {
            for (int i = 0; i < splitValue.Length; i++)
            {
                if (ValidateNumber(splitValue[i], canBeZero, out errorMessage) ==
                    ValidationState.Error)
                {
                    // errorMessage already holds the message for the first bad element from
                    // ValidateNumber.
                    return ValidationState.Error;
                }
            }
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
        else
        {
            errorMessage = "Argument " + value +
                " should provide " + expectedArguments + " values";
            return ValidationState.Error;
        }
    }

    /// <summary>
    /// Validates a list of GUIDs.
    /// </summary>
    /// <param name="value">String to be validated. This string
    /// can consist of one or more GUIDs separated by semicolons.</param>
    /// <param name="errorMessage">Output error message.</param>
    /// <returns><list type="bullet">
    /// <item> <term>0</term> <description>Valid</description></item>
    /// <item> <term>-1</term> <description>Invalid</description></item>
    /// </list>
    /// </returns>
    internal ValidationState ValidateGuidList(string value,
                                              out string errorMessage)
    {
        ValidationState result;
        var splitvalue = value.Split(';');
        result = ValidationState.Valid;
        string lastError = string.Empty;
        // Unlike the number list, every element is checked; when several fail only the message of
        // the last bad GUID is reported.
        foreach (var guid in splitvalue)
        {
            if (ValidateGuid(guid, out errorMessage) == ValidationState.Error)
            {
                lastError = errorMessage;
                result = ValidationState.Error;
            }
        }
        errorMessage = lastError;
        return result;
    }

    /// <summary>
    /// Validates a GUID.
    /// </summary>
    /// <param name="value">String to be validated. This string
    /// should contain one GUIDs.</param>
    /// <param name="errorMessage">Output error message.</param>
    /// <returns><list type="bullet">
    /// <item> <term>0</term> <description>Valid</description></item>
    /// <item> <term>-1</term> <description>Invalid</description></item>
    /// </list>
    /// </returns>
    [System.Diagnostics.DebuggerStepThrough]
    internal static ValidationState ValidateGuid(string value, out string errorMessage)
    {
        try
        {
            // Any exception from parsing counts as invalid, so the catch also covers null input.
            // The attribute keeps the debugger from stepping into this expected-failure path.
            GuidConverter.ParseGuid(value);
            errorMessage = string.Empty;
            return ValidationState.Valid;
        }
        catch
        {
            errorMessage = "Guid " + value + " is not valid";
            return ValidationState.Error;
        }
    }

    /// <summary>
    /// Sends an event log message to the event handler.
    /// </summary>
    /// <param name="message">Message to be sent</param>
    /// <param name="level">Log level</param>
    internal void RaiseEventLogMessage(string message, EventLogLevel level)
    {
        List<EventLogMessage> messages;
        // The delegate is copied so that a handler removed between the null check and the call
        // cannot cause a null invocation.
        EventLogMessages? handler = EventLogMessages;

        if (handler != null)
        {
            messages = new List<EventLogMessage>{
                new EventLogMessage(message,
                                    _procStep.Name,
                                    DateTime.Now, level, string.Empty)
            };
            handler(messages);
        }
    }

    /// <summary>
    /// Get the enumeration value corresponding to the string from the
    /// enumeration.
    /// </summary>
    /// <typeparam name="T">Some enumeration type.</typeparam>
    /// <param name="value">String.</param>
    /// <returns>An enumeration value.</returns>
    public static T GetEnumerationValue<T>(string value) where T : Enum
    {
        // Parsing is case-sensitive and throws on unknown names; callers should validate first.
        return (T)Enum.Parse(typeof(T), value);
    }

    /// <summary>
    /// Check whether the enumeration value corresponding to the string from the
    /// enumeration or its string value are part of an argument
    /// (which may be semicolon separated).
    /// </summary>
    /// <typeparam name="T">Some enumeration type.</typeparam>
    /// <param name="argument">Argument string to be checked.</param>
    /// <param name="val">Enumeration value.</param>
    /// <returns><c>True</c> if argument contains a value.</returns>
    public static bool ContainsEnumerationValue<T>(string argument, T val) where T : Enum
    {
        var values = argument.Split(';');

        foreach (var v in values)
        {
            // The comparison is exact and case-sensitive against the enum name; numeric strings
            // never match.
            if (v == val.ToString())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Validate a given list of enumeration values against the
    /// enumeration.
    /// </summary>
    /// <typeparam name="T">Enumeration type.</typeparam>
    /// <param name="value">String to be checked.</param>
    /// <param name="message">Message to be output.</param>
    /// <param name="errorMessage">Output error message.</param>
    /// <returns><list type="bullet">
    /// <item> <term>0</term> <description>Valid</description></item>
    /// <item> <term>-1</term> <description>Invalid</description></item>
    /// </list>
    /// </returns>
    internal static ValidationState ValidateAllowedEnumValues<T>(string value,
                                                            string message,
                                                            out string errorMessage) where T : Enum
    {
        bool found;
        var splitVal = value.Split(';');
        foreach (var s1 in splitVal)
        {
            found = false;
            // The comparison is exact and case-sensitive, and an empty element (for example from a
            // trailing ";") is rejected. The error reports the whole value, not just the bad
            // element.
            var values = Enum.GetNames(typeof(T));
            foreach (var s2 in values)
            {
                if (s2 == s1)
                {
                    found = true;
                    break;
                }
            }
            if (found is false)
            {
                errorMessage = value + " is not a valid " + message;
                return ValidationState.Error;
            }
        }

        errorMessage = string.Empty;
        return ValidationState.Valid;
    }

    /// <summary>
    /// Extracts the QM id from the option.
    /// </summary>
    /// <param name="option">String from which a QM ID is to be extracted.</param>
    /// <returns>QM ID.</returns>
    public static int ExtractQmid(string option)
    {
        string tmp;
        int qmid = 0;
        bool success = false;
        if (option.StartsWith("QMID"))
        {
            if (option.EndsWith("NAME"))
            {
                // The prefix "QMID" is 4 characters and "NAME" is 4 characters, so 8 are removed
                // in total. For example, "QMID12NAME" gives "12". "QMIDNAME" yields an empty
                // middle, which fails to parse and returns 0.
                tmp = option.Substring(4, option.Length - 8);
                success = int.TryParse(tmp, out qmid);
            }
            else if (option.EndsWith("FOLDER"))
            {
                // The suffix "FOLDER" is 6 characters, giving 4 + 6 = 10. For example,
                // "QMID7FOLDER" gives 7.
                tmp = option.Substring(4, option.Length - 10);
                success = int.TryParse(tmp, out qmid);
            }
        }
        // Zero doubles as the result for options without a parsable QM ID.
        return success ? qmid : 0;
    }
}
