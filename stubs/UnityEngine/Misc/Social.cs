// Stand-in for the engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active platform's local user (a plug-in's Activate sets it); with none, sign-in is refused.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser refusing = new RefusingLocalUser();

        // The local user of the platform a plug-in activated; null until then.
        internal static ILocalUser active;

        public static ILocalUser localUser { get { return active ?? refusing; } }

        sealed class RefusingLocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                callback?.Invoke(false);
            }

            public void Authenticate(Action<bool, string> callback)
            {
                callback?.Invoke(false, "No user is signed in here.");
            }
        }
    }
}
