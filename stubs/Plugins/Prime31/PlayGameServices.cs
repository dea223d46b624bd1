// Stand-in for Prime31's PlayGameServices: sign-in to a local stand-in player; its snapshots are kept in files of one cloud folder that
// every device of this machine shares (GAME_GOOGLE_PLAY_CLOUD, default GooglePlayGamesCloud in the temp folder).
using System;
using System.IO;
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        private const string m_playerId = "g01000000000000000001";
        private static bool m_signedIn;

        /// <summary>This device's folder: it holds the "account" file while the player stays signed in on this device.</summary>
        private static string Folder { get { return Path.Combine(Application.persistentDataPath, "GooglePlayGames"); } }

        /// <summary>The account's cloud: the folder of the snapshots, shared by the devices signed in to it.</summary>
        private static string Cloud { get { return Environment.GetEnvironmentVariable("GAME_GOOGLE_PLAY_CLOUD") ?? Path.Combine(Path.GetTempPath(), "GooglePlayGamesCloud"); } }

        /// <summary>Interactive sign-in: the stand-in player signs in (answer in the next frame).</summary>
        public static void authenticate()
        {
            StandInCallbacks.Later(() =>
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllText(Path.Combine(Folder, "account"), m_playerId);
                m_signedIn = true;
                GPGManager.AuthenticationSucceeded(m_playerId);
            });
        }

        /// <summary>Signs in without UI when this device signed in before and did not sign out (answer in the next frame).</summary>
        public static void attemptSilentAuthentication()
        {
            StandInCallbacks.Later(() =>
            {
                m_signedIn = File.Exists(Path.Combine(Folder, "account"));
                if (m_signedIn) { GPGManager.AuthenticationSucceeded(m_playerId); }
                else { GPGManager.AuthenticationFailed("SIGN_IN_REQUIRED"); }
            });
        }

        public static void signOut()
        {
            if (File.Exists(Path.Combine(Folder, "account"))) { File.Delete(Path.Combine(Folder, "account")); }
            m_signedIn = false;
        }

        public static bool isSignedIn() { return m_signedIn; }

        /// <summary>Reads the named snapshot's file (answer in the next frame).</summary>
        public static void loadSnapshot(string name)
        {
            StandInCallbacks.Later(() =>
            {
                string file = Path.Combine(Cloud, name + ".snapshot");
                if (!m_signedIn) { GPGManager.LoadSnapshotFailed("SIGN_IN_REQUIRED"); }
                else if (!File.Exists(file)) { GPGManager.LoadSnapshotFailed("Snapshot " + name + " not found"); }
                else { GPGManager.LoadSnapshotSucceeded(new GPGSnapshot { snapshotData = File.ReadAllBytes(file) }); }
            });
        }

        /// <summary>Writes the named snapshot's file (the last write wins, so no conflict to resolve; answer in the next frame).</summary>
        public static void saveSnapshot(string name, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy, long playedTime, long progressValue)
        {
            byte[] copy = (byte[])data.Clone();
            StandInCallbacks.Later(() =>
            {
                string file = Path.Combine(Cloud, name + ".snapshot");
                if (!m_signedIn) { GPGManager.SaveSnapshotFailed("SIGN_IN_REQUIRED"); }
                else if (!createIfMissing && !File.Exists(file)) { GPGManager.SaveSnapshotFailed("Snapshot " + name + " not found"); }
                else
                {
                    Directory.CreateDirectory(Cloud);
                    File.WriteAllBytes(file, copy);
                    GPGManager.SaveSnapshotSucceeded();
                }
            });
        }
    }
}
