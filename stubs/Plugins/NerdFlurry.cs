// Stand-in for the Flurry analytics plugin (NerdFlurry); it does the plain thing only: keeps sessions and events and prints them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every instance writes to the one static events log; the session state is the instance's own.
/// </summary>
public class NerdFlurry
{
    public class Entry
    {
        public string eventId;
        public Dictionary<string, string> parameters;
        public bool timed;
        /// <summary>True for an EndTimedEvent call, false for a LogEvent call.</summary>
        public bool ended;
    }

    public static List<Entry> events = new List<Entry>();

    public bool sessionOpen;
    public string apiKey;

    public void StartSession(string apiKey)
    {
        this.apiKey = apiKey;
        sessionOpen = true;
        Debug.Log("Flurry: session started");
    }

    public void EndSession()
    {
        sessionOpen = false;
        Debug.Log("Flurry: session ended");
    }

    public void LogEvent(string eventId, bool timed)
    {
        LogEvent(eventId, null, timed);
    }

    public void LogEvent(string eventId, Dictionary<string, string> parameters, bool timed)
    {
        Add(eventId, parameters, timed, false);
        Debug.Log("Flurry: event " + eventId + (timed ? " (timed)" : "") + Describe(parameters));
    }

    public void EndTimedEvent(string eventId)
    {
        EndTimedEvent(eventId, null);
    }

    public void EndTimedEvent(string eventId, Dictionary<string, string> parameters)
    {
        Add(eventId, parameters, true, true);
        Debug.Log("Flurry: timed event ended " + eventId + Describe(parameters));
    }

    private static void Add(string eventId, Dictionary<string, string> parameters, bool timed, bool ended)
    {
        Entry e = new Entry();
        e.eventId = eventId;
        e.parameters = parameters == null ? null : new Dictionary<string, string>(parameters);
        e.timed = timed;
        e.ended = ended;
        events.Add(e);
    }

    private static string Describe(Dictionary<string, string> parameters)
    {
        if (parameters == null || parameters.Count == 0) return "";
        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, string> p in parameters)
        {
            parts.Add(p.Key + "=" + p.Value);
        }
        return " {" + string.Join(", ", parts) + "}";
    }
}
