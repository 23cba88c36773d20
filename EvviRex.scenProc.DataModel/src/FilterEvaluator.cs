/*
 * Compiles a filter string into a boolean Flee expression once, translating the older ';' syntax
 * first, and then answers MatchesFilter for one attribute set at a time. The constructor must
 * finish before MatchesFilter is used: it fixes the expression, the match-all shortcut and the
 * error flag, which are read on every call. MatchesFilter stores the attribute set in a shared
 * field that the value callback reads while the expression runs, converting each value to its
 * compiled type. The static helpers build filter strings and test whether they compile, without
 * creating an instance.
 */
using System.Diagnostics;
using System.Globalization;
using Flee.PublicTypes;
using EvviRex.Interfaces.Events;

namespace EvviRex.scenProc.DataModel;

/// <summary>
/// Compiles a filter once with Flee, then evaluates it per attribute set. Variable types come from
/// AttributeSummaryDictionary at compile time; values come from _currentAttributes at evaluation
/// time.
/// </summary>
public class FilterEvaluator : ITransmitEventLogMessages
{
    /// <summary>
    /// Selects the kind of placeholder attribute set the constructor installs before the first
    /// evaluation.
    /// </summary>
    public enum FilterObjectType
    {
        Feature,
        Cell
    }

    /// <summary>
    /// Stays null when the filter is "*" or fails to compile; MatchesFilter checks both cases
    /// before using it.
    /// </summary>
    private readonly IDynamicExpression _currentExpression;

    /// <summary>
    /// Shared by MatchesFilter and match_ResolveVariableValue, and changed only inside the lock.
    /// </summary>
    private Attributes _currentAttributes;

    private readonly object _lockObject = new object();

    /// <summary>
    /// Set only by the constructor; MatchesFilter tests it before MatchAll, so setting MatchAll
    /// later does not make a failed filter match.
    /// </summary>
    private readonly bool _inErrorState;

    public bool MatchAll { get; set; }

    public event EventLogMessages EventLogMessages;

    private void RaiseEventLogMessage(string message, EventLogLevel level)
    {
        // With no subscribers the message is dropped.
        EventLogMessages?.Invoke(new List<EventLogMessage>
        {
            new EventLogMessage(message, "FilterEvaluator", DateTime.Now, level, string.Empty)
        });
    }

    public FilterEvaluator(string filter, FilterObjectType type = FilterObjectType.Feature)
    {
        // Registration happens before any early return, so "*" filters are registered too.
        EventDistributor.Instance.RegisterComponent(this);
        // "*" compiles nothing and matches everything.
        if (filter == "*")
        {
            MatchAll = true;
            return;
        }
        if (type == FilterObjectType.Feature)
        {
            // Placeholder of the right kind until the first MatchesFilter call supplies real
            // attributes.
            _currentAttributes = new PointFeature(0.0, 0.0, 0.0);
        }
        else
        {
            _currentAttributes = new GridCell();
        }
        // Old syntax is rewritten before compiling, so FTYPE=POLYGON is compiled as
        // FTYPE="POLYGON".
        FilterTranslator filterTranslator = new FilterTranslator();
        if (filterTranslator.IsOldSyntax(filter))
        {
            filter = filterTranslator.UpdateSyntax(filter);
        }
        ExpressionContext expressionContext = new ExpressionContext();
        expressionContext.Imports.AddType(typeof(MathFunc));
        // The bool cast in MatchesFilter relies on the compiled result being boolean.
        expressionContext.Options.ResultType = typeof(bool);
        // Fixes '.' as the decimal separator whatever the machine culture is.
        expressionContext.Options.ParseCulture = new CultureInfo("en-US");
        VariableCollection variables = expressionContext.Variables;
        // Flee raises the type callback during compilation and the value callback during each
        // Evaluate.
        variables.ResolveVariableType += match_ResolveVariableType;
        variables.ResolveVariableValue += match_ResolveVariableValue;
        try
        {
            _currentExpression = expressionContext.CompileDynamic(filter);
        }
        catch (Exception ex)
        {
            RaiseEventLogMessage("Failed to parse filter: " + filter, EventLogLevel.Error);
            RaiseEventLogMessage(ex.Message, EventLogLevel.Error);
            // After a compile failure _currentExpression stays null and MatchesFilter returns
            // false for every input.
            _inErrorState = true;
        }
    }

    /// <summary>
    /// Prefixes an FTYPE condition in the same syntax as the filter. For new syntax, "A&gt;1" with
    /// POLYGON gives FTYPE="POLYGON" AND (A&gt;1). For old syntax it gives FTYPE=POLYGON;A&gt;1. An
    /// empty or "*" filter reduces to the FTYPE term alone.
    /// </summary>
    public static string LimitFilterToFeatureType(string filter, string featType, string cond1 = "", string cond2 = "")
    {
        FilterTranslator filterTranslator = new FilterTranslator();
        string joiner;
        string openParen;
        string closeParen;
        string typeValue;
        if (filterTranslator.IsOldSyntax(filter))
        {
            joiner = ";";
            openParen = "";
            closeParen = "";
            typeValue = featType;
        }
        else
        {
            joiner = " AND ";
            openParen = "(";
            closeParen = ")";
            typeValue = "\"" + featType + "\"";
        }
        string typeCondition = "FTYPE=" + typeValue;
        string limitedFilter;
        if (filter == "*" || string.IsNullOrEmpty(filter))
        {
            limitedFilter = typeCondition;
        }
        else if (filter.Contains(typeCondition) && !filter.Contains(" or ", StringComparison.OrdinalIgnoreCase))
        {
            limitedFilter = filter;
        }
        else
        {
            // In new syntax the parentheses keep an OR inside the filter from escaping the FTYPE
            // condition: A>1 OR B<2 becomes FTYPE="LINE" AND (A>1 OR B<2).
            limitedFilter = typeCondition + joiner + openParen + filter + closeParen;
        }
        // Extra conditions are appended without parentheses, using the same joiner.
        if (cond1 != string.Empty)
        {
            limitedFilter = limitedFilter + joiner + cond1;
        }
        if (cond2 != string.Empty)
        {
            limitedFilter = limitedFilter + joiner + cond2;
        }
        return limitedFilter;
    }

    /// <summary>
    /// The debugger does not step into this method, whose rejection path runs through a caught
    /// exception.
    /// </summary>
    [DebuggerStepThrough]
    public static bool ValidateFilter(string filter)
    {
        if (filter == "*")
        {
            return true;
        }
        try
        {
            // Uses the same options as the constructor but registers only a type resolver, since
            // nothing is evaluated. Any compile exception yields false without logging.
            ExpressionContext expressionContext = new ExpressionContext();
            expressionContext.Imports.AddType(typeof(MathFunc));
            expressionContext.Options.ResultType = typeof(bool);
            expressionContext.Options.ParseCulture = new CultureInfo("en-US");
            expressionContext.Variables.ResolveVariableType += validate_ResolveVariableType;
            expressionContext.CompileDynamic(filter);
        }
        catch
        {
            return false;
        }
        return true;
    }

    private static void validate_ResolveVariableType(object sender, ResolveVariableTypeEventArgs e)
    {
        Dictionary<string, AttributeSummary> summaries = AttributeSummaryDictionary.Instance.Dictionary;
        if (summaries.TryGetValue(e.VariableName, out var value))
        {
            e.VariableType = value.Type;
        }
        else
        {
            // An unknown name gets the AttributeMissing type, so the filter still compiles instead
            // of failing.
            e.VariableType = typeof(AttributeMissing);
        }
    }

    public bool MatchesFilter(Attributes attr)
    {
        // A failed compile takes priority over MatchAll.
        if (_inErrorState)
        {
            return false;
        }
        if (MatchAll)
        {
            return true;
        }
        // The value callback reads _currentAttributes during Evaluate. The lock stops concurrent
        // callers from swapping it mid-evaluation.
        lock (_lockObject)
        {
            _currentAttributes = attr;
            // Evaluate calls match_ResolveVariableValue for each variable, which reads the attr
            // just stored.
            return (bool)_currentExpression.Evaluate();
        }
    }

    private void match_ResolveVariableType(object sender, ResolveVariableTypeEventArgs e)
    {
        // Uses the same rule as validate_ResolveVariableType, so a filter that validates compiles
        // with the same variable types.
        e.VariableType = (AttributeSummaryDictionary.Instance.Dictionary.ContainsKey(e.VariableName) ? AttributeSummaryDictionary.Instance.Dictionary[e.VariableName].Type : typeof(AttributeMissing));
    }

    /// <summary>
    /// Converts the attribute to the type fixed at compile time. A missing attribute becomes a
    /// default instance of that type, so filters on absent attributes still evaluate.
    /// </summary>
    private void match_ResolveVariableValue(object sender, ResolveVariableValueEventArgs e)
    {
        object attribute = _currentAttributes.GetAttribute(e.VariableName);
        // The type must match exactly; any other type falls through to the conversions below.
        if (attribute.GetType() == e.VariableType)
        {
            e.VariableValue = attribute;
        }
        else if (attribute is AttributeMissing)
        {
            if (e.VariableType == typeof(AttributeString))
            {
                e.VariableValue = new AttributeString();
            }
            else if (e.VariableType == typeof(AttributeInteger))
            {
                e.VariableValue = new AttributeInteger();
            }
            else if (e.VariableType == typeof(AttributeDouble))
            {
                e.VariableValue = new AttributeDouble();
            }
            else
            {
                // A variable compiled as AttributeMissing receives a fresh AttributeMissing, so
                // the comparison still runs.
                if (e.VariableType != typeof(AttributeMissing))
                {
                    throw new NotSupportedException("unsupported variable type");
                }
                e.VariableValue = new AttributeMissing();
            }
        }
        else if (e.VariableType == typeof(AttributeInteger))
        {
            // Example: a filter compiled with HEIGHT as an integer, applied to a feature whose
            // HEIGHT is stored as a string, gets an AttributeInteger built from IntegerValue of
            // that string.
            if (attribute.GetType() == typeof(AttributeString))
            {
                e.VariableValue = new AttributeInteger((attribute as AttributeString).IntegerValue());
            }
            else if (attribute.GetType() == typeof(AttributeDouble))
            {
                e.VariableValue = new AttributeInteger((attribute as AttributeDouble).IntegerValue());
            }
        }
        else if (e.VariableType == typeof(AttributeDouble))
        {
            if (attribute.GetType() == typeof(AttributeString))
            {
                e.VariableValue = new AttributeDouble((attribute as AttributeString).DoubleValue());
            }
            else if (attribute.GetType() == typeof(AttributeInteger))
            {
                e.VariableValue = new AttributeDouble((attribute as AttributeInteger).DoubleValue());
            }
        }
        else if (e.VariableType == typeof(AttributeString))
        {
            if (attribute.GetType() == typeof(AttributeInteger))
            {
                e.VariableValue = new AttributeString((attribute as AttributeInteger).StringValue());
            }
            else if (attribute.GetType() == typeof(AttributeDouble))
            {
                e.VariableValue = new AttributeString((attribute as AttributeDouble).StringValue());
            }
        }
        else
        {
            // Reached when the attribute is present but the compiled type is none of the three
            // value types, for example AttributeMissing because the name was absent from the
            // dictionary at compile time; the exception leaves the callback during Evaluate.
            throw new NotSupportedException("unsupported attribute type");
        }
    }
}
