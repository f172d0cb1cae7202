/*
 * Hosts an ActiveX media viewer inside a WinForms Panel and drives it as an ISCameraBase camera.
 * Init builds the viewer and hooks events. The viewer is added to the panel only once the panel's
 * window handle exists. Connect then plays at once if the viewer already has a handle; otherwise
 * it waits for the viewer's HandleCreated event. PlayLive builds the stream URL from the Address,
 * MediaType, Username and Password camera properties, and starts playback. ToAddActiveX is a
 * designer form whose resources supply the viewer's saved OcxState.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CaldaVan.AxisMediaControl.Data;
using CaldaVan.CommonUtil;
using CaldaVan.VideoCommon;
using CaldaVan.WinForms.VideoView;

namespace CaldaVan.AxisMediaControl.Driver
{
    /// <summary>
    /// Most public methods dereference the panel and viewer, so Init must run first; Connect and
    /// Disconnect additionally expect the viewer to exist.
    /// </summary>
    public class AxisMediaControlCamera : ISCameraBase
    {
        /// <summary>
        /// Both fields are typed as Control; the private properties below cast them to their
        /// concrete types on every access.
        /// </summary>
        private Control videoViewerPanel;
        private Control videoViewer;

        /// <summary>
        /// The setter casts to Panel, so assigning any other Control throws InvalidCastException; a
        /// panel assigned before Init is reused instead of a new one being created.
        /// </summary>
        public override Control VideoViewerWinForms { get => _videoViewerPanel; set => _videoViewerPanel = (Panel)value; }

        private Panel _videoViewerPanel { get { return (Panel)videoViewerPanel; } set { videoViewerPanel = value; } }
        private AxAXISMEDIACONTROLLib.AxAxisMediaControl _videoViewerWF { get { return (AxAXISMEDIACONTROLLib.AxAxisMediaControl)videoViewer; } set { videoViewer = value; } }

        /// <summary>
        /// Enum.TryParse accepts a member name or a numeric string. Any value it rejects, including
        /// a null or missing property, falls back to idDefaultMediaStream.
        /// </summary>
        private AXISMEDIACONTROL_MediaType GetPropertyMediaType()
        {
            AXISMEDIACONTROL_MediaType mediaType;
            if (!Enum.TryParse(CameraProperty("MediaType"), out mediaType))
            {
                mediaType = AXISMEDIACONTROL_MediaType.idDefaultMediaStream;
            }

            return mediaType;
        }

        public AxisMediaControlCamera(LoggerBase logger = null) : base(logger)
        {
            _videoViewerPanel = null;
            _videoViewerWF = null;
        }

        /// <summary>
        /// The viewer is built only once: a second call finds it non-null and does nothing beyond
        /// base.Init. Any exception here is only logged, so fields set before the failure stay as
        /// they are.
        /// </summary>
        public override void Init()
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.Init()");

            base.Init();

            if (_videoViewerWF == null)
            {
                try
                {
                    if (_videoViewerPanel == null)
                    {
                        _videoViewerPanel = new Panel();
                    }

                    _videoViewerPanel.BackColor = Color.AliceBlue;

                    _videoViewerWF = new AxAXISMEDIACONTROLLib.AxAxisMediaControl();
                    // The resource manager is keyed on ToAddActiveX so that it reads the OcxState
                    // stored under that form's designer key.
                    ComponentResourceManager resources = new ComponentResourceManager(typeof(ToAddActiveX));

                    _videoViewerWF.OcxState = ((AxHost.State)(resources.GetObject("axAxisMediaControl1.OcxState")));
                    _videoViewerWF.Visible = true;
                    _videoViewerWF.Enabled = true;
                    _videoViewerWF.Name = "amc IS";
                    _videoViewerWF.TabIndex = 0;
                    _videoViewerWF.TabStop = false;

                    // The viewer is not added to the panel here; that waits until the panel gets a
                    // window handle.
                    _videoViewerPanel.HandleCreated += Panel_OnHandleCreated;

                    _videoViewerWF.OnError += AxisMediaControl_OnError;
                    _videoViewerWF.OnStatusChange += AxisMediaControl_OnStatusChange;
                    _videoViewerWF.OnMouseMove += AxisMediaControl_OnMouseMoveEventHandler;
                }
                catch (Exception ee)
                {
                    Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.Init: Exception when initializing _videoViewerWF. e = " + ee.Message);
                }
            }
        }


        /// <summary>
        /// The panel is released before the viewer; both references are cleared so a later Dispose
        /// call skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_videoViewerPanel != null)
                {
                    _videoViewerPanel.Dispose();
                    _videoViewerPanel = null;
                }
                if (_videoViewerWF != null)
                {
                    _videoViewerWF.Dispose();
                    _videoViewerWF = null;
                }
            }
            base.Dispose(disposing);
        }

        public override void ChangeCamera(object cameraInfo)
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.ChangeCamera( cameraInfo = " + cameraInfo.ToString() + " )");
            
            base.ChangeCamera(cameraInfo);
        }

        public override void ChangeSize(Size size)
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.ChangeSize( size = " + size.ToString() + " )" );

            base.ChangeSize( size );
            
            // Setting both sizes keeps the viewer filling the whole panel.
            _videoViewerPanel.Size = size;
            _videoViewerWF.Size = size;
        }

        public override void ChangeLocation(Point point)
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.ChangeLocation( point = " + point.ToString() + " )");

            base.ChangeLocation( point );

            _videoViewerPanel.Location = point;
            // The viewer is a child of the panel, so its location is relative to the panel and
            // stays at the origin while the panel moves.
            _videoViewerWF.Location = new Point(0, 0);
        }

        private string CompleteURL(string theMediaURL, AXISMEDIACONTROL_MediaType theMediaType)
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.CompleteURL( theMediaURL = " + theMediaURL + " theMediaType = " + theMediaType.ToString() + ")");
            string completeURL = theMediaURL;
            if (theMediaType == AXISMEDIACONTROL_MediaType.idDefaultMediaStream)
            {
                return completeURL;
            }

            if (!completeURL.EndsWith("/"))
            {
                completeURL += "/";
            }
            switch (theMediaType)
            {
                case AXISMEDIACONTROL_MediaType.idMJPEGStream:
                    completeURL += "axis-cgi/mjpg/video.cgi";
                    break;
                case AXISMEDIACONTROL_MediaType.idMPEG4Stream:
                    completeURL += "mpeg4/media.amp";
                    break;
                case AXISMEDIACONTROL_MediaType.idH264Stream:
                    completeURL += "axis-media/media.amp?videocodec=h264";
                    break;
                case AXISMEDIACONTROL_MediaType.idH265Stream:
                    completeURL += "axis-media/media.amp?videocodec=h265";
                    break;

            }
            completeURL = AddProperProtocolDesignation(completeURL, theMediaType);
            return completeURL;
        }

        private string AddProperProtocolDesignation( string theMediaURL, AXISMEDIACONTROL_MediaType theMediaType )
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.AddProperProtocolDesgnation( theMediaURL = " + theMediaURL + " theMediaType = " + theMediaType.ToString() + ")");
            if( theMediaURL.IndexOf( "://" ) >= 0 )
            {
                return theMediaURL;
            }

            string retVal = theMediaURL;
            switch (theMediaType)
            {
                case AXISMEDIACONTROL_MediaType.idMJPEGStream:
                    retVal = "http://" + retVal;
                    break;
                case AXISMEDIACONTROL_MediaType.idMPEG4Stream:
                case AXISMEDIACONTROL_MediaType.idH264Stream:
                case AXISMEDIACONTROL_MediaType.idH265Stream:
                    retVal = "axrtsphttp://" + retVal;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when a non-empty URL was handed to Play. Every failure reports
        /// NotStreaming and raises ConnectionLost, and callers store the result in IsConnected.
        /// </summary>
        private bool PlayLive()
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.PlayLive()");

            try
            {
                // The panel may have been resized before the viewer existed in it, so the viewer
                // is matched to it before playing.
                _videoViewerWF.Size = _videoViewerPanel.Size;
                string mediaURL = CameraProperty( "Address" );
                _videoViewerWF.MediaUsername = CameraProperty("Username");
                _videoViewerWF.MediaPassword = CameraProperty("Password");
                AXISMEDIACONTROL_MediaType mediaType = GetPropertyMediaType();
                _videoViewerWF.MediaURL = CompleteURL( mediaURL, mediaType );
            }
            catch ( Exception ee )
            {
                Logger.Write("Exception setting _videoViewerWF parameters: e = " + ee.Message);
                OnVideoStatus(this, new VideoStatusArgs("NotStreaming"));
                OnConnectionLost(this, new EventArgs());
                return false;
            }

            // The URL is read back from the viewer. An empty Address with the default media type
            // yields an empty URL and takes the failure branch.
            if (!string.IsNullOrEmpty(_videoViewerWF.MediaURL))
            {
                // Play the media
                _videoViewerWF.Play();
                OnVideoStatus(this, new VideoStatusArgs("Streaming"));
                OnStreaming(this, new EventArgs());
                return true;
            }
            else
            {
                // No "Media" to play so we should raise ConnectionLost event
                OnVideoStatus(this, new VideoStatusArgs("NotStreaming"));
                OnConnectionLost(this, new EventArgs());
                return false;
            }
        }

        /// <summary>
        /// Any current stream is stopped first, and only when the viewer has a handle. With an
        /// empty CameraName nothing is played, and the previous IsConnected value is returned.
        /// </summary>
        public override bool Connect(object parent)
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.Connect( parent = " + parent.ToString() + ")");

            if (_videoViewerWF.IsHandleCreated)
            {
                _videoViewerWF.Stop();
            }

            Parent = parent;

            if (!string.IsNullOrEmpty(CameraName))
            {

                _videoViewerWF.Visible = true;

                if (!_videoViewerWF.IsHandleCreated)
                {
                    // IsConnected is reported true before anything plays;
                    // AxisMediaControl_OnHandleCreated replaces it with PlayLive's result once the
                    // handle exists.
                    IsConnected = true;
                    Logger.Write("AxisMediaControlCamera.Connect: _videoViewerWF.IsHandleCreated = false. Waiting for a handle before Play can be issued.");
                    OnVideoStatus(this, new VideoStatusArgs("Waiting for Windows Handle."));
                    _videoViewerWF.HandleCreated += AxisMediaControl_OnHandleCreated;
                }
                else
                {
                    IsConnected = PlayLive();
                }

                // InPlaybackMode is cleared only when a camera name was present.
                InPlaybackMode = false;
            }

            return IsConnected;
        }


        public override void Disconnect()
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.Disconnect()");
           
            // A play still waiting for the window handle is cancelled, and Stop is skipped while the
            // control has no handle, as in Connect.
            _videoViewerWF.HandleCreated -= AxisMediaControl_OnHandleCreated;
            if (_videoViewerWF.IsHandleCreated)
            {
                _videoViewerWF.Stop();
            }
            _videoViewerWF.Visible = false;

            OnVideoStatus(this, new VideoStatusArgs("Disconnected"));

            base.Disconnect();
        }

        private void AxisMediaControl_OnMouseMoveEventHandler( object sender, AxAXISMEDIACONTROLLib._IAxisMediaControlEvents_OnMouseMoveEvent e )
        {
            // Hover is forwarded only when the reported point lies inside the control's client area.
            // Parent must be a VideoControl here.
            if( _videoViewerWF.ClientRectangle.Contains( new Point( e.fX, e.fY ) ) )
            {
                ((VideoControl)Parent).OnMouseHover( sender, new EventArgs());
            }
        }

        /// <summary>
        /// Unlike the mouse-move handler, this one checks for a null Parent before casting it to
        /// VideoControl.
        /// </summary>
        private void AxisMediaControl_MouseHover(object sender, EventArgs e)
        {
            Logger.Write("Call AxisMediaControl.Driver.AxisMediaControlCamera.AxisMediaControl_MouseHover(sender:" + sender.ToString() + ", e:" + e.ToString() + ")");
            if (Parent != null)
            {
                ((VideoControl)Parent).OnMouseHover(sender, e);
            }
        }

        /// <summary>
        /// Adding the viewer to a panel that already has a handle lets the viewer create its own
        /// handle, which in turn can fire the one-shot handler that Connect subscribed.
        /// </summary>
        private void Panel_OnHandleCreated(Object sender, EventArgs e)
        {
            Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.Panel_OnHandleCreated(sender:" + sender.ToString() + ", e:" + e.ToString() + ")");

            if (_videoViewerPanel.IsHandleCreated)
            {
                _videoViewerPanel.Controls.Add(_videoViewerWF);

                try
                {
                    // The property writes are guarded so that an error from the ActiveX control is
                    // only logged; the viewer stays in the panel either way.
                    _videoViewerWF.VideoRenderer = 0x10000;

                    // Starting from zero replaces any earlier Popups value, so the result is
                    // exactly 1|4|2 = 7.
                    _videoViewerWF.Popups = 0;
                    _videoViewerWF.Popups |= 1;
                    _videoViewerWF.Popups |= 4;
                    _videoViewerWF.Popups |= 2;
                }
                catch( Exception ee)
                {
                    Logger.Write("AxisMediaControl.Driver.AxisMediaControlCamera.Panel_OnHandleCreated: Error setting _videoViewerWF properties. e = " + ee.Message);
                }
            }
            else
            {
                Logger.Write("AxisMediaControl.Drver.AxisMediaControlCamera.Panel_OnHandleCreated: CRAP!!!!!! No handle yet.");
            }
        }

        /// <summary>
        /// An error is reported as a status text and clears IsConnected; no ConnectionLost event is
        /// raised here.
        /// </summary>
        private void AxisMediaControl_OnError( object sender, AxAXISMEDIACONTROLLib._IAxisMediaControlEvents_OnErrorEvent e )
        {
            Logger.Write( "AxisMediaControl.Drver.AxisMediaControlCamera.AxisMediaControl_OnError(sender:" + sender.ToString() + ", e:" + e.ToString() + ")");

            OnVideoStatus( this, new VideoStatusArgs( "Error: Error Code= " + e.theErrorCode.ToString() + " Error Info= " + e.theErrorInfo ));
            IsConnected = false;
        }

        private void AxisMediaControl_OnStatusChange( object sender, AxAXISMEDIACONTROLLib._IAxisMediaControlEvents_OnStatusChangeEvent e )
        {
            Logger.Write( "AxisMediaControl.Drver.AxisMediaControlCamera.AxisMediaControl_OnStatusChange(sender:" + sender.ToString() + ", e:" + e.ToString() + ")");

            // Streaming is raised only on a transition where bit 0x2 is set before and after, and
            // bit 0x10 goes from set to clear. For example, old 0x12 to new 0x02 fires, but old
            // 0x02 to new 0x02 does not.
            if (((e.theOldStatus & 0x2) > 0) &&
                ((e.theOldStatus & 0x10) > 0) &&
                ((e.theNewStatus & 0x2) > 0) &&
                ((e.theNewStatus & 0x10) == 0))
            { 
                OnStreaming(this, new EventArgs());
            }
        }

        private void AxisMediaControl_OnHandleCreated(Object sender, EventArgs e)
        {
            Logger.Write( "AxisMediaControl.Driver.AxisMediaControlCamera.AxisMediaControl_OnHandleCreated(sender:" + sender.ToString() + ", e:" + e.ToString() + ")");
            // Remove the event handler since it is one shot
            _videoViewerWF.HandleCreated -= AxisMediaControl_OnHandleCreated;

            IsConnected = PlayLive();
        }
    }

    /// <summary>
    /// Init never shows this form. It serves only as the type that ComponentResourceManager uses to
    /// find the saved "axAxisMediaControl1.OcxState" resource.
    /// </summary>
    public class ToAddActiveX : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private AxAXISMEDIACONTROLLib.AxAxisMediaControl axAxisMediaControl1;

        public ToAddActiveX()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the form's child controls are left
            // to base.Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToAddActiveX));
            this.axAxisMediaControl1 = new AxAXISMEDIACONTROLLib.AxAxisMediaControl();
            ((System.ComponentModel.ISupportInitialize)(this.axAxisMediaControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // axAxisMediaControl1
            // 
            this.axAxisMediaControl1.Enabled = true;
            this.axAxisMediaControl1.Location = new System.Drawing.Point(2, 2);
            this.axAxisMediaControl1.Name = "axAxisMediaControl1";
            this.axAxisMediaControl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axAxisMediaControl1.OcxState")));
            this.axAxisMediaControl1.Size = new System.Drawing.Size(497, 392);
            this.axAxisMediaControl1.TabIndex = 0;
            // 
            // ToAddActiveX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(499, 397);
            this.Controls.Add(this.axAxisMediaControl1);
            this.Name = "ToAddActiveX";
            this.Text = "To Add ActiveX";
            ((System.ComponentModel.ISupportInitialize)(this.axAxisMediaControl1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Gives direct access to the designer-created viewer instance on this form.
        /// </summary>
        public AxAXISMEDIACONTROLLib.AxAxisMediaControl AMC { get => axAxisMediaControl1; set => axAxisMediaControl1 = value; }
    }
}
