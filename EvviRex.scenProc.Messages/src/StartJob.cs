/*
 * A START_JOB message carrying a script, a time limit and user variables, written as '|'-separated
 * fields with a count before the variable list.
 */
using System.Text;

namespace EvviRex.scenProc.Messages;

public class StartJob : WorkerMessage
{
    public StartJob(string topic) : base("START_JOB", topic)
    {
        UserVariables = [];
        MaximumDurationSeconds = -1;
    }

    public string Script { get; set; }
    public string[] UserVariables { get; set; }
    public int MaximumDurationSeconds { get; set; }

    public override string ToString()
    {
        var sb = new StringBuilder();

        //format: START_JOB|Script|maximumDurationSeconds|numberOfUserVariables|userVariable1|userVariable2...
        sb.Append($"{Name}|{Script}|{MaximumDurationSeconds}|{UserVariables.Length}");
        // Script and the variables must not contain '|', because FromString splits on it and reads
        // fields by position.
        foreach (var s in UserVariables)
            sb.Append($"|{s}");

        return sb.ToString();
    }

    public override WorkerMessage FromString(string msg, string topic)
    {
        var split = msg.Split('|');
        var sj = new StartJob(topic);
        sj.Script = split[1];
        sj.MaximumDurationSeconds = Convert.ToInt32(split[2]);
        // Positions are fixed: 1 is the script, 2 the duration and 3 the count, with variables
        // starting at 4; for example "START_JOB|s|60|2|a|b" yields variables a and b.
        var cUserVariables = Convert.ToInt32(split[3]);
        sj.UserVariables = new string[cUserVariables];
        for (var i = 0; i < cUserVariables; i++) sj.UserVariables[i] = split[4 + i];

        return sj;
    }
}
