// Stand-in for Prime31's GPGManager: the Google Play Games events, fired by the stand-in PlayGameServices one frame after the request.
using System;

namespace Prime31
{
    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
        public static event Action<string> loadSnapshotFailedEvent;
        public static event Action saveSnapshotSucceededEvent;
        public static event Action<string> saveSnapshotFailedEvent;

        internal static void AuthenticationSucceeded(string playerId) { authenticationSucceededEvent?.Invoke(playerId); }
        internal static void AuthenticationFailed(string error) { authenticationFailedEvent?.Invoke(error); }
        internal static void LoadSnapshotSucceeded(GPGSnapshot snapshot) { loadSnapshotSucceededEvent?.Invoke(snapshot); }
        internal static void LoadSnapshotFailed(string error) { loadSnapshotFailedEvent?.Invoke(error); }
        internal static void SaveSnapshotSucceeded() { saveSnapshotSucceededEvent?.Invoke(); }
        internal static void SaveSnapshotFailed(string error) { saveSnapshotFailedEvent?.Invoke(error); }
    }
}
