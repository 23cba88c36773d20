/*
 * Base class for a processing step's arguments. It checks argument strings, supplies default
 * tooltip, type-description and GUID-lookup values, and can serve as its own code-completion
 * provider. The constructor registers each instance with the event distributor, and only the
 * finalizer unregisters it. Validation helpers split values on semicolons, check each part and
 * return a ValidationState with a message through an out parameter. Log messages carry the owning
 * step's name.
 */
using EvviRex.FSUtils;
using EvviRex.Interfaces;
using DigitalRune.Windows.TextEditor;
using DigitalRune.Windows.TextEditor.Completion;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

#pragma warning disable RECS0017 // Possible compare of value type with 'null'

namespace EvviRex.scenProc.Steps
{
  public abstract class StepArgument : AbstractCompletionDataProvider, ITransmitEventLogMessage
  {
    private readonly ProcStep procStep;
    private ImageList imageList;

    internal bool hasCodeCompletion;
    public string Description { get; set; }
    public StepArgumentType ArgumentType { get; set; }
    public string SampleName { get; set; }

    /// <summary>
    /// The step is stored for RaiseEventLogMessage, which reads its Name whenever a handler is
    /// attached.
    /// </summary>
    protected StepArgument(ProcStep step, StepArgumentType argumentType, bool codeCompletion)
    {
      this.procStep = step;
      this.ArgumentType = argumentType;
      this.hasCodeCompletion = codeCompletion;
      FillImageList();
      EventDistributor.Instance.RegisterComponent(this);
    }

    /// <summary>
    /// Registration lasts until the garbage collector finalizes the object, because nothing else
    /// here removes it.
    /// </summary>
    ~StepArgument()
    {
      EventDistributor.Instance.UnRegisterComponent(this); 
    }

    public abstract ValidationState Validate(string value, out string errorMessage);

    #region ITransmitEventLogMessage

    public event EventLogMessage EventLogMessage;

    #endregion

    public override ImageList ImageList => this.imageList;

    private void FillImageList()
    {
      this.imageList = new ImageList();
    }

    public override ICompletionData[] GenerateCompletionData(string fileName, TextArea textArea, char charTyped)
    {
      return null;
    }

    public virtual string GetTooltipText(string argumentValue)
    {
      return string.Empty;
    }

    public virtual Dictionary<string, string> GetGUIDDictionary()
    {
      return new Dictionary<string, string>();
    }

    /// <summary>
    /// Each enum name becomes one entry whose text and description are both the name, with image
    /// index 0.
    /// </summary>
    internal ICompletionData[] GetCompletionFromEnum<T>() where T : Enum
    {
      List<ICompletionData> completionDataList = new List<ICompletionData>();
      string[] names = Enum.GetNames(typeof(T));

      foreach (string name in names)
        completionDataList.Add(new DefaultCompletionData(name, name, 0));

      return completionDataList.ToArray();
    }

    public virtual ContextMenuType GetContextMenuType()
    {
      return ContextMenuType.None;
    }

    /// <summary>
    /// Returns this instance only when it was constructed with codeCompletion set to true;
    /// otherwise it returns null.
    /// </summary>
    public ICompletionDataProvider GetCodeCompletion()
    {
      if (this.hasCodeCompletion)
        return this;
      else
        return null;
    }

    /// <summary>
    /// Every non-empty text starts with a space.
    /// </summary>
    public string GetTypeDescription()
    {
      switch(ArgumentType)
      {
        case StepArgumentType.AttributeCategory:
          return " You need to specify the attribute type and the name, separated by a semicolon (;). Possible attribute types are: Double, Integer or String.";

        case StepArgumentType.LibraryClassGUID:
        case StepArgumentType.LibraryObjectGUID:
        case StepArgumentType.PolyBuildingGUID:
        case StepArgumentType.RoofGUID:
        case StepArgumentType.VegetationGUID:
          return " If you provide a list of GUIDs, separated by semicolons (;), scenProc will randomly assign one of the GUIDs from this list.";
          
        default:
          return string.Empty;
      }
    }
    #region Argument validations

    /// <summary>
    /// Parsing uses the invariant culture with NumberStyles.Any, so "1,000.5" reads as 1000.5
    /// whatever the local culture is. Zero is rejected only when canBeZero is false, so "0.0" then
    /// fails.
    /// </summary>
    internal ValidationState ValidateNumber(string value, bool canBeZero, out string errorMessage)
    {
      if (!double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out double dValue))
      {
        errorMessage = string.Format("Attribute {0} is not a valid number", value);
        return ValidationState.Error;
      }

      if (dValue == 0 && !canBeZero)
      {
        errorMessage = string.Format("Attribute {0} can not be zero", value);
        return ValidationState.Error;
      }

      errorMessage = string.Empty;
      return ValidationState.Valid;
    }

    /// <summary>
    /// With expectedArguments 3, "1;2;3" passes and "1;2" fails on count. With allowOne, "5" also
    /// passes. The first bad element stops the check and its message is returned. An empty string
    /// splits into one empty element, which fails to parse.
    /// </summary>
    internal ValidationState ValidateNumberList(string value, int expectedArguments, bool canBeZero, out string errorMessage, bool allowOne = false)
    {
      string[] numbers = value.Split(new char[] { ';' });

      if (numbers.Length == expectedArguments || (allowOne && numbers.Length == 1))
      {
        for (int i = 0; i < numbers.Length; i++)
          if (ValidateNumber(numbers[i], canBeZero, out errorMessage) == ValidationState.Error)
            return ValidationState.Error;

        errorMessage = string.Empty;
        return ValidationState.Valid;
      }

      errorMessage = string.Format("Argument {0} should provide {1} values", value, expectedArguments);
      return ValidationState.Error;
    }

    /// <summary>
    /// Unlike the number list check, this keeps going after a failure. The result is Error if any
    /// part fails, and the message is the one from the last invalid GUID.
    /// </summary>
    internal ValidationState ValidateGUIDList(string value, out string errorMessage)
    {
      ValidationState result = ValidationState.Valid;
      string[] guids = value.Split(new char[] { ';' });

      string message = string.Empty;

      foreach (string guidString in guids)
      {
        // try to parse guid...
        if (ValidateGUID(guidString, out errorMessage) == ValidationState.Error)
        {
          message = errorMessage;
          result = ValidationState.Error;
        }
      }

      errorMessage = message;
      return result;
    }

    /// <summary>
    /// Any exception thrown by the parser is turned into Error. DebuggerStepThrough makes the
    /// debugger step over this method.
    /// </summary>
    [DebuggerStepThrough]
    internal ValidationState ValidateGUID(string value, out string errorMessage)
    {
      try
      {
        GuidConverter.ParseGuid(value);
        errorMessage = string.Empty;
        return ValidationState.Valid;
      }
      catch
      {
        errorMessage = string.Format("Guid {0} is not valid", value);
        return ValidationState.Error;
      }
    }
    #endregion

    /// <summary>
    /// The message is sent only when a handler is attached, stamped with local time and with an
    /// empty final argument.
    /// </summary>
    internal void RaiseEventLogMessage(string message, EventLogLevel level)
    {
      if (this.EventLogMessage != null)
        this.EventLogMessage(message, this.procStep.Name, DateTime.Now, level, string.Empty);
    }

    #region static stuff

    /// <summary>
    /// Enum.Parse is case-sensitive here and throws on an unknown name.
    /// </summary>
    public static T GetEnumerationValue<T>(string value) where T : Enum
    {
      return (T)Enum.Parse(typeof(T), value);
    }

    /// <summary>
    /// Matching is exact and case-sensitive on each element: "A;B" contains B, but "A; B" does not,
    /// because of the space.
    /// </summary>
    public static bool ContainsEnumerationValue<T>(string argument, T val) where T : Enum
    {
      string[] values = argument.Split(new char[] { ';' });

      foreach (string v in values)
        if (v == val.ToString())
          return true;

      return false;
    }

    /// <summary>
    /// Each semicolon-separated part must equal an enum name exactly. The error message shows the
    /// whole value, not only the failing part.
    /// </summary>
    internal ValidationState ValidateAllowedEnumValues<T>(string value, string message, out string errorMessage) where T : Enum
    {
      string[] split = value.Split(new char[] { ';' });

      foreach (string s in split)
      {
        bool isValid = false;

        foreach (string name in Enum.GetNames(typeof(T)))
        {
          if (name == s)
          {
            isValid = true;
            break;
          }
        }

        if(!isValid)
        {
          errorMessage = string.Format("{0} is not a valid {1}", value, message);
          return ValidationState.Error;
        }
      }

      errorMessage = string.Empty;
      return ValidationState.Valid;
    }

    /// <summary>
    /// "QMID12NAME" has length 10, so Substring(4, 2) gives "12", which returns 12. "QMID3FOLDER"
    /// gives "3". "QMIDNAME" yields an empty string and returns 0, so 0 also stands for no match or
    /// a parse failure.
    /// </summary>
    public static int ExtractQMID(string option)
    {
      int result = 0;
      bool parse = false;

      if (option.StartsWith("QMID"))
      {
        if (option.EndsWith("NAME"))
          parse = int.TryParse(option.Substring(4, option.Length - 4 - 4), out result);
        else if (option.EndsWith("FOLDER"))
          parse = int.TryParse(option.Substring(4, option.Length - 4 - 6), out result);
      }

      if (parse)
        return result;
      else
        return 0;
    }

    #endregion
  }
}
