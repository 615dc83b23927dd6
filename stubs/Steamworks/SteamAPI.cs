// Stand-in for Steamworks.SteamAPI (not Steamworks.NET's code): written from the project's calls.
// The sign-in service stand-in: results are queued with the frame they were asked on and delivered by RunCallbacks
// on a later frame to every registered Callback of their type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static readonly List<Action<object>> handlers = new List<Action<object>>();
        private static readonly List<KeyValuePair<int, object>> pending = new List<KeyValuePair<int, object>>();

        /// <summary>Delivers, in order, every result queued on an earlier frame.</summary>
        public static void RunCallbacks()
        {
            List<object> due = new List<object>();
            pending.RemoveAll(entry =>
            {
                if (entry.Key >= EngineLoop.FrameCount)
                {
                    return false;
                }
                due.Add(entry.Value);
                return true;
            });
            foreach (object result in due)
            {
                foreach (Action<object> handler in handlers.ToArray())
                {
                    handler(result);
                }
            }
        }

        internal static void Register(Action<object> handler)
        {
            handlers.Add(handler);
        }

        internal static void Queue(object result)
        {
            pending.Add(new KeyValuePair<int, object>(EngineLoop.FrameCount, result));
        }

        internal static void ResetState()
        {
            handlers.Clear();
            pending.Clear();
            SteamUserStats.achievements.Clear();
            SteamUserStats.SetAchievementCalls = 0;
        }
    }
}
