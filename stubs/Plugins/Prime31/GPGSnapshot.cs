// Stand-in for Prime31's GPGSnapshot (a Google Play Games saved game) and its conflict policy.
namespace Prime31
{
    public enum GPGSnapshotConflictPolicy { MostRecentlyModified }

    public class GPGSnapshot
    {
        /// <summary>The saved bytes.</summary>
        public byte[] snapshotData;
    }
}
