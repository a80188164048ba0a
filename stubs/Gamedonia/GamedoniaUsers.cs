// Stand-in for the Gamedonia SDK and server: users, credentials, profiles.
using System;
using System.Collections.Generic;

public class Credentials
{
    public string google_token_id;
    public string gamecenter_id;
    /// <summary>Set for users created by a Silent Authenticate (this device's id).</summary>
    public string device_id;
}

public class GDUser
{
    public Credentials credentials;
    public Dictionary<string, object> profile = new Dictionary<string, object>();
}

public class GDUserProfile
{
    public Dictionary<string, object> profile = new Dictionary<string, object>();
}

public static class GamedoniaUsers
{
    class UserRecord
    {
        public GDUserProfile Profile;
        public List<Credentials> Credentials = new List<Credentials>();
    }

    public const string DefaultDeviceId = "this-device";

    /// <summary>The id a Silent Authenticate logs in with (settable by a host or test).</summary>
    public static string DeviceId = DefaultDeviceId;

    static readonly List<UserRecord> _users = new List<UserRecord>();
    static UserRecord _current;

    /// <summary>The logged-in user's profile as a server reply: a copy, as GetMe answers; null before login.</summary>
    public static GDUserProfile me
    {
        get { return _current == null ? null : Reply(_current); }
    }

    /// <summary>The logged-in user's profile as the server stores it, for a host's or test's server scripts; null before login.</summary>
    public static Dictionary<string, object> StoredProfile
    {
        get { return _current == null ? null : _current.Profile.profile; }
    }

    /// <summary>
    /// The callback runs before Authenticate returns; the real SDK answers only after a round trip
    /// to the server.
    /// </summary>
    public static void Authenticate(Gamedonia.CredentialsType type, Dictionary<string, object> credentials, Action<bool> callback)
    {
        bool ok = false;
        if (Gamedonia.CheckConnection())
        {
            Credentials wanted = new Credentials();
            if (type == Gamedonia.CredentialsType.Silent)
                wanted.device_id = DeviceId;
            else
                wanted.gamecenter_id = Value(credentials, "gamecenter_id");

            UserRecord user = Find(wanted);
            if (user == null && type == Gamedonia.CredentialsType.Silent && !string.IsNullOrEmpty(DeviceId))
                user = Add(wanted, null);
            if (user == null)
                Gamedonia.Fail("Authenticate (" + type + "): no such user.");
            else
            {
                _current = user;
                ok = true;
            }
        }
        if (callback != null) callback(ok);
    }

    public static void CreateUser(GDUser user, Action<bool> callback)
    {
        bool ok = false;
        if (Gamedonia.CheckConnection())
        {
            if (user == null || user.credentials == null || !HasAny(user.credentials))
                Gamedonia.Fail("CreateUser: no credentials.");
            else if (Find(user.credentials) != null)
                Gamedonia.Fail("CreateUser: a user with these credentials already exists.");
            else
            {
                Add(user.credentials, user.profile);
                ok = true;
            }
        }
        if (callback != null) callback(ok);
    }

    public static void LoginUserWithGoogle(string googleTokenId, Action<bool> callback)
    {
        bool ok = false;
        if (Gamedonia.CheckConnection())
        {
            UserRecord user = Find(new Credentials { google_token_id = googleTokenId });
            if (user == null)
                Gamedonia.Fail("LoginUserWithGoogle: no user with that Google token.");
            else
            {
                _current = user;
                ok = true;
            }
        }
        if (callback != null) callback(ok);
    }

    public static void LinkUser(Credentials credentials, Action<bool, GDUserProfile> callback)
    {
        bool ok = false;
        if (Gamedonia.CheckConnection() && LoggedIn("LinkUser"))
        {
            UserRecord owner = credentials == null ? null : Find(credentials);
            if (credentials == null || !HasAny(credentials))
                Gamedonia.Fail("LinkUser: no credentials.");
            else if (owner != null && owner != _current)
                Gamedonia.Fail("LinkUser: these credentials belong to another user.");
            else
            {
                _current.Credentials.Add(Copy(credentials));
                ok = true;
            }
        }
        if (callback != null) callback(ok, ok ? Reply(_current) : null);
    }

    public static void UpdateUser(Dictionary<string, object> profile, Action<bool> callback, bool overwrite = false)
    {
        bool ok = false;
        if (Gamedonia.CheckConnection() && LoggedIn("UpdateUser"))
        {
            if (profile == null)
                Gamedonia.Fail("UpdateUser: no profile.");
            else
            {
                Dictionary<string, object> stored = _current.Profile.profile;
                if (overwrite) stored.Clear();
                foreach (KeyValuePair<string, object> entry in profile)
                    stored[entry.Key] = CopyValue(entry.Value);
                ok = true;
            }
        }
        if (callback != null) callback(ok);
    }

    public static void GetMe(Action<bool, GDUserProfile> callback)
    {
        bool ok = Gamedonia.CheckConnection() && LoggedIn("GetMe");
        if (callback != null) callback(ok, ok ? Reply(_current) : null);
    }

    internal static void ResetState()
    {
        _users.Clear();
        _current = null;
        DeviceId = DefaultDeviceId;
    }

    static bool LoggedIn(string call)
    {
        if (_current == null) Gamedonia.Fail(call + ": nobody is logged in.");
        return _current != null;
    }

    static UserRecord Add(Credentials credentials, Dictionary<string, object> profile)
    {
        UserRecord user = new UserRecord();
        user.Profile = new GDUserProfile();
        if (profile != null) user.Profile.profile = (Dictionary<string, object>)CopyValue(profile);
        user.Credentials.Add(Copy(credentials));
        _users.Add(user);
        return user;
    }

    // A server reply: a copy of the stored profile, its lists and dictionaries copied too.
    static GDUserProfile Reply(UserRecord user)
    {
        return new GDUserProfile { profile = (Dictionary<string, object>)CopyValue(user.Profile.profile) };
    }

    // Values cross the wire as copies: a dictionary or list is copied, entry by entry.
    static object CopyValue(object value)
    {
        Dictionary<string, object> dictionary = value as Dictionary<string, object>;
        if (dictionary != null)
        {
            Dictionary<string, object> copy = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> entry in dictionary)
                copy[entry.Key] = CopyValue(entry.Value);
            return copy;
        }
        List<object> list = value as List<object>;
        return list != null ? list.ConvertAll(CopyValue) : value;
    }

    // The user owning any of the given (non-empty) credentials, or null.
    static UserRecord Find(Credentials wanted)
    {
        foreach (UserRecord user in _users)
            foreach (Credentials c in user.Credentials)
                if (Same(wanted.google_token_id, c.google_token_id) || Same(wanted.gamecenter_id, c.gamecenter_id)
                    || Same(wanted.device_id, c.device_id))
                    return user;
        return null;
    }

    static bool Same(string wanted, string stored)
    {
        return !string.IsNullOrEmpty(wanted) && wanted == stored;
    }

    static bool HasAny(Credentials c)
    {
        return !string.IsNullOrEmpty(c.google_token_id) || !string.IsNullOrEmpty(c.gamecenter_id)
            || !string.IsNullOrEmpty(c.device_id);
    }

    static Credentials Copy(Credentials c)
    {
        return new Credentials { google_token_id = c.google_token_id, gamecenter_id = c.gamecenter_id, device_id = c.device_id };
    }

    static string Value(Dictionary<string, object> d, string key)
    {
        object v;
        return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : null;
    }
}
