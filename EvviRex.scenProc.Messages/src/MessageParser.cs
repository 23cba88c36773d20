/*
 * Turns received text into typed messages. The constructor keeps one reflected prototype per
 * concrete WorkerMessage type from the loaded assemblies, keyed by Name. Parse calls FromString on
 * the prototype whose Name matches the text before the first '|'.
 */
using System.Reflection;

namespace EvviRex.scenProc.Messages;

public class MessageParser
{
    private Dictionary<string, WorkerMessage> messageDict;

    public MessageParser()
    {
        InitMessageDict();
    }

    private void InitMessageDict()
    {
        messageDict = new Dictionary<string, WorkerMessage>();
        var tType = typeof(WorkerMessage);
        var tTypes = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(s => s.GetTypes())
            .Where(p => tType.IsAssignableFrom(p));

        foreach (var type in tTypes)
            if (!type.IsAbstract)
            {
                var constructors = type.GetConstructors();
                if (constructors.Length != 0)
                {
                    object[] arguments = { "Any" };
                    // Takes the first public constructor and passes one string, the topic, as its
                    // only argument.
                    var m = (WorkerMessage)constructors[0].Invoke(arguments);
                    messageDict.Add(m.Name, m);
                }
            }
    }

    public WorkerMessage Parse(string message, string topic)
    {
        var split = message.Split('|');
        if (messageDict.ContainsKey(split[0]))
            try
            {
                // Exceptions from FromString, such as StartJob text with missing fields, become
                // null.
                return messageDict[split[0]].FromString(message, topic);
            }
            catch
            {
                return null;
            }

        return null;
    }
}
