namespace dlytmusic.DataAccess
{
    // The states of a queued download, in the order that it goes through them
    public enum DownloadState
    {
        Waiting,
        Downloading,
        Converting,
        Done
    }
}
