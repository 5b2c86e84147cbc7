// Stand-in for Steamworks (Steamworks.NET), a platform service that is not rebuilt: a plain local
// replacement for the calls the game makes, not the Steam client or its API.
//
// SteamAPI.ClientRunning says whether a Steam client "runs". Default true: Init succeeds, so the
// game takes its Steam path (save file in remote storage under persistentDataPath/steam_remote/,
// stats, achievements and leaderboards in persistentDataPath/steam_userstats.json). A test or host
// sets it to false before the game first touches SteamManager to take the PlayerPrefs path.
// Results (Callback<T>, CallResult<T>) are queued and delivered by RunCallbacks, as with Steam.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool ClientRunning = true;

        internal static bool initialized;
        private static readonly List<System.Action> pending = new List<System.Action>();
        private static ulong lastCall;

        public static bool Init()
        {
            Shutdown();
            if (!ClientRunning) return false;
            initialized = true;
            SteamUserStats.Load();
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
            pending.Clear();
            SteamUserStats.Unload();
        }

        public static void RunCallbacks()
        {
            if (!initialized) return;
            System.Action[] due = pending.ToArray();
            pending.Clear();
            foreach (System.Action deliver in due) deliver();
        }

        internal static void Post(System.Action deliver)
        {
            pending.Add(deliver);
        }

        internal static SteamAPICall_t NewCall()
        {
            return new SteamAPICall_t(++lastCall);
        }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public enum EResult
    {
        k_EResultOK = 1,
    }

    // A handler for a result Steam broadcasts (not tied to one call).
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private static readonly List<Callback<T>> registered = new List<Callback<T>>();
        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        public void Unregister()
        {
            registered.Remove(this);
        }

        internal static void Broadcast(T data)
        {
            foreach (Callback<T> callback in registered.ToArray()) callback.func(data);
        }
    }

    // A handler for the result of one asynchronous call (the SteamAPICall_t given to Set).
    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private static readonly Dictionary<ulong, CallResult<T>> waiting = new Dictionary<ulong, CallResult<T>>();
        private readonly APIDispatchDelegate func;
        private ulong call;

        private CallResult(APIDispatchDelegate func) { this.func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall)
        {
            if (call != 0) waiting.Remove(call);
            call = hAPICall.m_SteamAPICall;
            if (call != 0) waiting[call] = this;
        }

        internal static void Complete(SteamAPICall_t hAPICall, T data)
        {
            CallResult<T> result;
            if (!waiting.Remove(hAPICall.m_SteamAPICall, out result)) return;
            result.call = 0;
            result.func(data, false);
        }
    }
}
