// Stand-in for the analytics service: each event, with its parameters, goes to the log. No
// analytics service is reached.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnalyticsManager
{
    static AnalyticsManager _instance;

    public static AnalyticsManager Instance
    {
        get { return _instance ?? (_instance = new AnalyticsManager()); }
    }

    public void LogEvent(string eventName)
    {
        Debug.Log("[analytics] " + eventName);
    }

    public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
    {
        string text = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("[analytics] " + eventName + " {" + text + "}");
    }

    static readonly int[] _coinGroups = { 0, 100, 500, 1000, 2500, 5000, 10000, 25000 };

    /// <summary>The range a coin count falls in, such as "0", "1-100" or "25000+".</summary>
    public static string CointToGroup(int coins)
    {
        if (coins <= 0) return "0";
        for (int i = 1; i < _coinGroups.Length; i++)
        {
            if (coins <= _coinGroups[i]) return (_coinGroups[i - 1] + 1) + "-" + _coinGroups[i];
        }
        return _coinGroups[_coinGroups.Length - 1] + "+";
    }
}
