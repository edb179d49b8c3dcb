namespace MTGCoverViewConsts
{
    /// <summary>
    /// One file of the patch manifest: its name under persistentDataPath/res, its size in bytes
    /// and its MD5 checksum as lower-case hex.
    /// </summary>
    public class _FileInfo
    {
        public string filename;
        public int size;
        public string checksum;
    }
}
