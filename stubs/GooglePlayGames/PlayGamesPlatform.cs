// Stand-in for Google Play Games services (GooglePlayGames), a sign-in and cloud save service that
// is not rebuilt: sign-in always succeeds as a local player, and saved games are files in the
// folder that StoreFolder names.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames
{
    public enum SavedGameRequestStatus
    {
        Success,
        InternalError,
    }

    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private bool authenticated;

        static PlayGamesPlatform()
        {
            Engine.OnReset += () => instance = null;
        }

        /// <summary>The folder that holds the cloud copies; a setting of the host.</summary>
        public static string StoreFolder { get; set; } = "cloud";

        public static PlayGamesPlatform Instance => instance;

        public static void Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("[play games] signed in");
            callback(true);
        }

        public bool IsAuthenticated() => authenticated;

        public void ReadBinaryData(string filename, Action<SavedGameRequestStatus, byte[]> callback)
        {
            var path = Path.Combine(StoreFolder, filename);
            callback(authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.InternalError,
                authenticated && File.Exists(path) ? File.ReadAllBytes(path) : null);
        }

        public void CommitUpdate(string filename, byte[] data, Action<SavedGameRequestStatus> callback)
        {
            if (!authenticated)
            {
                callback(SavedGameRequestStatus.InternalError);
                return;
            }
            Directory.CreateDirectory(StoreFolder);
            File.WriteAllBytes(Path.Combine(StoreFolder, filename), data);
            Debug.Log("[play games] cloud save written");
            callback(SavedGameRequestStatus.Success);
        }
    }
}
