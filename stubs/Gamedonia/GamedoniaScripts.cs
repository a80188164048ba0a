// Stand-in for the Gamedonia SDK and server: server scripts and data collections, as registered by a host or test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class GamedoniaScripts
{
    static readonly Dictionary<string, Func<Dictionary<string, object>, object>> _handlers =
        new Dictionary<string, Func<Dictionary<string, object>, object>>();

    /// <summary>Every call that reached the server (connection up), in order; Parameters is a copy, or null when null was sent.</summary>
    public static readonly List<(string Name, Dictionary<string, object> Parameters)> Calls =
        new List<(string Name, Dictionary<string, object> Parameters)>();

    /// <summary>Registers (or replaces) the server script run under that name; a null handler removes it.</summary>
    public static void Register(string name, Func<Dictionary<string, object>, object> handler)
    {
        if (handler == null) _handlers.Remove(name);
        else _handlers[name] = handler;
    }

    public static void Run(string name, Dictionary<string, object> parameters, Action<bool, object> callback)
    {
        bool ok = false;
        object result = null;
        if (Gamedonia.CheckConnection())
        {
            Dictionary<string, object> sent = parameters == null ? null : new Dictionary<string, object>(parameters);
            Calls.Add((name, sent));
            Func<Dictionary<string, object>, object> handler;
            if (name == null || !_handlers.TryGetValue(name, out handler))
                Gamedonia.Fail("Run: no server script '" + name + "'.");
            else
            {
                try
                {
                    result = handler(sent);
                    ok = true;
                }
                catch (Exception e)
                {
                    Gamedonia.Fail("Run '" + name + "' failed: " + e.Message);
                }
            }
        }
        // Outside the try: an exception thrown by the caller's callback is not a script failure.
        if (callback != null) callback(ok, ok ? result : null);
    }

    internal static void ResetState()
    {
        _handlers.Clear();
        Calls.Clear();
    }
}

public static class GamedoniaData
{
    static readonly Dictionary<string, List<Dictionary<string, object>>> _collections =
        new Dictionary<string, List<Dictionary<string, object>>>();

    // { key : 'value' } -- key optionally quoted, value in single or double quotes.
    static readonly Regex KeyValueQuery = new Regex(@"^\{\s*(?:(\w+)|""(\w+)""|'(\w+)')\s*:\s*(?:'([^']*)'|""([^""]*)"")\s*\}$");
    static readonly Regex EmptyQuery = new Regex(@"^\{\s*\}$");

    /// <summary>Adds a row (kept by reference) to a collection, creating the collection on first use.</summary>
    public static void Add(string collection, Dictionary<string, object> row)
    {
        List<Dictionary<string, object>> rows;
        if (!_collections.TryGetValue(collection, out rows))
            _collections[collection] = rows = new List<Dictionary<string, object>>();
        rows.Add(row);
    }

    /// <summary>Answers the matching rows as shallow copies, in insertion order.</summary>
    public static void Search(string collection, string query, Action<bool, IList> callback)
    {
        bool ok = false;
        List<object> found = null;
        if (Gamedonia.CheckConnection())
        {
            string q = query == null ? null : query.Trim();
            Match m = q == null ? null : KeyValueQuery.Match(q);
            bool all = q != null && EmptyQuery.IsMatch(q);
            if (!all && (m == null || !m.Success))
                Gamedonia.Fail("Search: cannot parse query " + (query ?? "null") + ".");
            else
            {
                string key = all ? null : m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value;
                string value = all ? null : m.Groups[4].Value + m.Groups[5].Value;
                found = new List<object>();
                List<Dictionary<string, object>> rows;
                if (collection != null && _collections.TryGetValue(collection, out rows))
                    foreach (Dictionary<string, object> row in rows)
                    {
                        object v;
                        if (all || (row.TryGetValue(key, out v) && v != null && v.ToString() == value))
                            found.Add(new Dictionary<string, object>(row));
                    }
                ok = true;
            }
        }
        if (callback != null) callback(ok, found);
    }

    internal static void ResetState()
    {
        _collections.Clear();
    }
}
