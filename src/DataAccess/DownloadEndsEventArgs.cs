using System;
using dlytmusic.ViewModel;

namespace dlytmusic.DataAccess
{
    // Raised by a DLitem when its download ends
    public delegate void NewWebTableRowEventHandler(DLitem src, DownloadEndsEventArgs ea);

    public class DownloadEndsEventArgs : EventArgs
    {
        public bool wascanceled { get; set; }
        public bool waserror { get; set; }
    }
}
