// Stand-in for the Gamedonia SDK and server: connection, last error, reset of all Gamedonia state.
using System;

public static class Gamedonia
{
    public enum CredentialsType { Silent, GameCenter }

    /// <summary>What isInternetConnectionAvailable answers, and whether every other call can reach the server.</summary>
    public static bool InternetConnectionAvailable = true;

    static string _lastError;

    public static void isInternetConnectionAvailable(Action<bool> callback)
    {
        if (callback != null) callback(InternetConnectionAvailable);
    }

    /// <summary>The message of the last failed call; null when nothing has failed since the last Reset.</summary>
    public static string getLastError()
    {
        return _lastError;
    }

    /// <summary>Clears users, me, scripts, calls, collections and the last error; the connection flag goes back to true.</summary>
    public static void Reset()
    {
        InternetConnectionAvailable = true;
        _lastError = null;
        GamedoniaUsers.ResetState();
        GamedoniaScripts.ResetState();
        GamedoniaData.ResetState();
    }

    // Sets the last error; false when the server can't be reached.
    internal static bool CheckConnection()
    {
        if (!InternetConnectionAvailable) Fail("No internet connection available.");
        return InternetConnectionAvailable;
    }

    internal static void Fail(string message)
    {
        _lastError = message;
    }
}
