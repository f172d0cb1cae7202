using System;

namespace CaldaVan.VideoCommon
{
    /// <summary>
    /// The status text a camera reports to its host.
    /// </summary>
    public class VideoStatusArgs : EventArgs
    {
        public VideoStatusArgs(string status)
        {
            Status = status;
        }

        public string Status { get; }
    }
}
