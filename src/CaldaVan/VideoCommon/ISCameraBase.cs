/*
 * Base class for camera drivers. It holds the current camera's properties, a logger, the
 * IsConnected and InPlaybackMode flags, and three events that subclasses raise through the
 * protected On* methods. A host calls ChangeCamera, then Init, ChangeSize or ChangeLocation,
 * Connect, Disconnect and Dispose. Here, ChangeCamera stores the properties and Disconnect clears
 * IsConnected. Init, ChangeSize, ChangeLocation and Dispose(bool) do nothing until a subclass
 * overrides them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CaldaVan.CommonUtil;

namespace CaldaVan.VideoCommon
{
    /// <summary>
    /// Base of every camera driver. The current camera is given through ChangeCamera as its
    /// properties by name (Name, Address, MediaType, Username, Password).
    /// </summary>
    public abstract class ISCameraBase : IDisposable
    {
        /// <summary>
        /// Starts empty, so every property, CameraName included, reads as null until ChangeCamera
        /// is called.
        /// </summary>
        private IDictionary<string, string> cameraProperties = new Dictionary<string, string>();

        protected ISCameraBase(LoggerBase logger)
        {
            // A null logger is replaced by a LoggerBase, which writes each line to standard
            // output.
            Logger = logger ?? new LoggerBase();
        }

        public event EventHandler<VideoStatusArgs> VideoStatus;
        public event EventHandler Streaming;
        public event EventHandler ConnectionLost;

        public LoggerBase Logger { get; }

        public abstract Control VideoViewerWinForms { get; set; }

        public string CameraName { get { return CameraProperty("Name"); } }

        public object Parent { get; set; }

        public bool IsConnected { get; protected set; }

        public bool InPlaybackMode { get; protected set; }

        /// <summary>
        /// A property the current camera lacks reads as null.
        /// </summary>
        public string CameraProperty(string name)
        {
            string value;
            return cameraProperties.TryGetValue(name, out value) ? value : null;
        }

        public virtual void Init()
        {
        }

        public virtual void ChangeCamera(object cameraInfo)
        {
            // Anything that is not an IDictionary<string, string> throws InvalidCastException
            // here. The caller's dictionary object itself is kept, so entries the caller changes
            // later show up through CameraProperty.
            cameraProperties = (IDictionary<string, string>)cameraInfo;
        }

        public virtual void ChangeSize(Size size)
        {
        }

        public virtual void ChangeLocation(Point point)
        {
        }

        public abstract bool Connect(object parent);

        public virtual void Disconnect()
        {
            // This only clears the flag. An override that does not call the base method leaves
            // IsConnected as it was.
            IsConnected = false;
        }

        protected void OnVideoStatus(object sender, VideoStatusArgs e)
        {
            // The sender is passed through as given rather than replaced by this. With no
            // subscribers, nothing happens.
            VideoStatus?.Invoke(sender, e);
        }

        protected void OnStreaming(object sender, EventArgs e)
        {
            Streaming?.Invoke(sender, e);
        }

        protected void OnConnectionLost(object sender, EventArgs e)
        {
            ConnectionLost?.Invoke(sender, e);
        }

        public void Dispose()
        {
            // Goes through the virtual overload, which is empty here, so subclasses release their
            // controls by overriding Dispose(bool).
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
