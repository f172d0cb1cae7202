/*
 * xUnit tests for AxisMediaControlCamera, with the AxAxisMediaControl from AxAXISMEDIACONTROLLib
 * as its viewer. xUnit builds a new instance for each test, so every test starts with a fresh
 * camera, logger and lists. The constructor records each VideoStatus text in statuses, and the
 * names of the Streaming, ConnectionLost and view MouseHover events in raised. The helpers Shown
 * and Connected follow the host's order: ChangeCamera, Init, window-handle creation, then Connect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using AxAXISMEDIACONTROLLib;
using CaldaVan.AxisMediaControl.Driver;
using CaldaVan.CommonUtil;
using CaldaVan.WinForms.VideoView;
using Xunit;

namespace CaldaVan.Tests
{
    public class AxisMediaControlCameraTests
    {
        /// <summary>
        /// Keeps log lines in a list instead of writing them, so tests can assert on what the
        /// driver logged.
        /// </summary>
        private class ListLogger : LoggerBase
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string line) { Lines.Add(line); }
        }

        private readonly ListLogger logger = new ListLogger();
        private readonly List<string> statuses = new List<string>();
        private readonly List<string> raised = new List<string>();
        private readonly VideoControl view = new VideoControl();
        private readonly AxisMediaControlCamera camera;

        public AxisMediaControlCameraTests()
        {
            camera = new AxisMediaControlCamera(logger);
            camera.VideoStatus += (sender, e) => statuses.Add(e.Status);
            camera.Streaming += (sender, e) => raised.Add("Streaming");
            camera.ConnectionLost += (sender, e) => raised.Add("ConnectionLost");
            view.MouseHover += (sender, e) => raised.Add("MouseHover");
        }

        private static Dictionary<string, string> Camera(string name, string address, string mediaType)
        {
            // Username and password are always "user" and "pass", which ConnectPlaysTheLiveStream
            // checks on the viewer.
            return new Dictionary<string, string> { { "Name", name }, { "Address", address }, { "MediaType", mediaType }, { "Username", "user" }, { "Password", "pass" } };
        }

        // Init, then the panel gets its window handle, as when the host shows it.
        private AxAxisMediaControl Shown()
        {
            camera.Init();
            // Reading Handle forces the panel's window handle to be created, as showing it on
            // screen would. The value itself is not used. AxAxisMediaControl's Play and Stop throw
            // until a handle exists.
            IntPtr handle = camera.VideoViewerWinForms.Handle;
            return (AxAxisMediaControl)camera.VideoViewerWinForms.Controls[0];
        }

        private AxAxisMediaControl Connected(string address, string mediaType)
        {
            camera.ChangeCamera(Camera("Lobby", address, mediaType));
            AxAxisMediaControl control = Shown();
            camera.Connect(view);
            return control;
        }

        [Fact]
        public void InitBuildsTheViewerOnceInTheHostsPanel()
        {
            Panel panel = new Panel();
            camera.VideoViewerWinForms = panel;
            // Calling Init twice must still leave one child control and one Panel_OnHandleCreated
            // log line, with no logged exception.
            camera.Init();
            camera.Init();
            IntPtr handle = panel.Handle;

            Assert.Same(panel, camera.VideoViewerWinForms);
            Assert.Equal(Color.AliceBlue, panel.BackColor);
            Assert.Single(panel.Controls);
            Assert.Single(logger.Lines, line => line.Contains("Panel_OnHandleCreated("));
            Assert.DoesNotContain(logger.Lines, line => line.Contains("Exception"));
            // A panel supplied by the host is kept and given an AliceBlue background. A control
            // that is not accepted, such as a Label, makes the setter throw InvalidCastException.
            Assert.Throws<InvalidCastException>(() => camera.VideoViewerWinForms = new Label());
        }

        [Fact]
        public void ShownViewerSetsRendererAndPopups()
        {
            AxAxisMediaControl control = Shown();

            Assert.Equal(0x10000, control.VideoRenderer);
            Assert.Equal(1 | 2 | 4, control.Popups);
        }

        [Fact]
        public void ConnectPlaysTheLiveStream()
        {
            AxAxisMediaControl control = Connected("cam.local", "idMJPEGStream");

            Assert.True(camera.IsConnected);
            Assert.Equal("user", control.MediaUsername);
            Assert.Equal("pass", control.MediaPassword);
            Assert.Equal("http://cam.local/axis-cgi/mjpg/video.cgi", control.MediaURL);
            Assert.Equal(new[] { "Streaming" }, statuses);
            Assert.Equal(new[] { "Streaming" }, raised);
        }

        [Theory]
        [InlineData("idDefaultMediaStream", "cam.local", "cam.local")]
        [InlineData("NoSuchType", "cam.local", "cam.local")]
        [InlineData("idMPEG4Stream", "cam.local/", "axrtsphttp://cam.local/mpeg4/media.amp")]
        [InlineData("idH264Stream", "cam.local", "axrtsphttp://cam.local/axis-media/media.amp?videocodec=h264")]
        [InlineData("idH265Stream", "cam.local", "axrtsphttp://cam.local/axis-media/media.amp?videocodec=h265")]
        [InlineData("idH264Stream", "rtsp://cam.local", "rtsp://cam.local/axis-media/media.amp?videocodec=h264")]
        public void StreamUrlFollowsTheMediaType(string mediaType, string address, string url)
        {
            Assert.Equal(url, Connected(address, mediaType).MediaURL);
        }

        [Fact]
        public void ConnectWithAnEmptyUrlLosesTheConnection()
        {
            camera.ChangeCamera(Camera("Lobby", "", "idDefaultMediaStream"));
            Shown();

            // With an empty address, Connect returns false, reports "NotStreaming" and raises
            // ConnectionLost rather than Streaming.
            Assert.False(camera.Connect(view));
            Assert.Equal(new[] { "NotStreaming" }, statuses);
            Assert.Equal(new[] { "ConnectionLost" }, raised);
        }

        [Fact]
        public void ConnectWithoutCameraNameStartsNothing()
        {
            AxAxisMediaControl control = Connected("cam.local", null);
            // After a camera with no Name, Connect still returns true but starts nothing: the URL
            // stays that of the earlier camera and no second status is reported.
            camera.ChangeCamera(Camera(null, "other.local", null));

            Assert.True(camera.Connect(view));
            Assert.Equal("cam.local", control.MediaURL);
            Assert.Equal(new[] { "Streaming" }, statuses);
        }

        [Fact]
        public void ConnectBeforeTheWindowHandleWaitsAndThenPlays()
        {
            camera.ChangeCamera(Camera("Lobby", "cam.local", null));
            camera.Init();

            // Before the viewer has a handle, Connect returns true and only reports that it is
            // waiting. Creating the handle then starts playing, which appends "Streaming".
            Assert.True(camera.Connect(view));
            Assert.Equal(new[] { "Waiting for Windows Handle." }, statuses);

            IntPtr handle = camera.VideoViewerWinForms.Handle;
            Assert.Equal(new[] { "Waiting for Windows Handle.", "Streaming" }, statuses);
            Assert.Equal("cam.local", ((AxAxisMediaControl)camera.VideoViewerWinForms.Controls[0]).MediaURL);
        }

        [Fact]
        public void DisconnectStopsAndHidesTheViewer()
        {
            AxAxisMediaControl control = Connected("cam.local", null);
            camera.Disconnect();

            Assert.False(control.Visible);
            Assert.False(camera.IsConnected);
            Assert.Equal("Disconnected", statuses[statuses.Count - 1]);
        }

        [Fact]
        public void DisconnectBeforeTheWindowHandleCancelsTheWaitingPlay()
        {
            camera.ChangeCamera(Camera("Lobby", "cam.local", null));
            camera.Init();
            camera.Connect(view);
            camera.Disconnect();
            IntPtr handle = camera.VideoViewerWinForms.Handle;
            // Both handles are created after Disconnect. The expected statuses then show that the
            // waiting play was dropped and no "Streaming" followed.
            handle = camera.VideoViewerWinForms.Controls[0].Handle;

            Assert.False(camera.IsConnected);
            Assert.Equal(new[] { "Waiting for Windows Handle.", "Disconnected" }, statuses);
        }

        [Fact]
        public void ChangeSizeAndLocationMoveThePanelAndViewer()
        {
            AxAxisMediaControl control = Shown();
            camera.ChangeSize(new Size(320, 240));
            camera.ChangeLocation(new Point(5, 6));

            // ChangeSize sizes both the panel and the viewer, while ChangeLocation moves only the
            // panel. The viewer stays at (0, 0) inside it.
            Assert.Equal(new Rectangle(5, 6, 320, 240), camera.VideoViewerWinForms.Bounds);
            Assert.Equal(new Rectangle(0, 0, 320, 240), control.Bounds);
        }

        [Fact]
        public void ChangeCameraPlaysTheOtherAddressOnNextConnect()
        {
            AxAxisMediaControl control = Connected("cam.local", null);
            camera.ChangeCamera(Camera("Gate", "gate.local", null));
            // There is no Disconnect in between: Connect reuses the same viewer control and
            // replaces its URL with the new camera's address.
            camera.Connect(view);

            Assert.Equal("Gate", camera.CameraName);
            Assert.Equal("gate.local", control.MediaURL);
        }

        [Fact]
        public void ErrorReportsItAndDisconnects()
        {
            AxAxisMediaControl control = Connected("cam.local", null);
            control.RaiseOnError(42, "no route");

            Assert.False(camera.IsConnected);
            // The error code and text are combined into one status in this exact format, and
            // IsConnected is cleared.
            Assert.Equal("Error: Error Code= 42 Error Info= no route", statuses[statuses.Count - 1]);
        }

        /// <summary>
        /// Streaming should fire only when 0x10 is set in the old status and clear in the new one,
        /// while 0x02 is set in both. 0x12 to 0x02 meets this. 0x02 to 0x02 never had 0x10 set,
        /// 0x12 to 0x12 keeps it, 0x10 to 0x02 lacks 0x02 in the old status, and 0x12 to 0x00 drops
        /// 0x02.
        /// </summary>
        [Theory]
        [InlineData(0x12, 0x02, true)]
        [InlineData(0x02, 0x02, false)]
        [InlineData(0x12, 0x12, false)]
        [InlineData(0x10, 0x02, false)]
        [InlineData(0x12, 0x00, false)]
        public void StreamingIsRaisedOnlyWhenBit10ClearsWhileBit2Stays(int oldStatus, int newStatus, bool streaming)
        {
            Shown().RaiseOnStatusChange(oldStatus, newStatus);

            Assert.Equal(streaming, raised.Contains("Streaming"));
        }

        [Theory]
        [InlineData(10, 10, true)]
        [InlineData(300, 10, false)]
        public void MouseMoveInsideTheViewerHoversTheVideoControl(int x, int y, bool hover)
        {
            AxAxisMediaControl control = Connected("cam.local", null);
            // With a 200 by 100 viewer, (10, 10) falls inside it and should raise the view's
            // MouseHover, while (300, 10) falls outside and should not.
            camera.ChangeSize(new Size(200, 100));
            // As a real mouse move does, through Control's own OnMouseMove.
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.None, 0, x, y, 0) });

            Assert.Equal(hover, raised.Contains("MouseHover"));
        }

        [Fact]
        public void DisposeDisposesThePanelAndViewer()
        {
            AxAxisMediaControl control = Shown();
            Control panel = camera.VideoViewerWinForms;
            // Disposing the camera must dispose both the panel and the viewer inside it.
            camera.Dispose();

            Assert.True(panel.IsDisposed);
            Assert.True(control.IsDisposed);
        }

        [Fact]
        public void ToAddActiveXOpensWithItsControl()
        {
            // Constructing ToAddActiveX must place its AMC among the form's Controls. The using
            // block disposes the form afterwards.
            using (ToAddActiveX form = new ToAddActiveX())
            {
                Assert.True(form.Controls.Contains(form.AMC));
            }
        }
    }
}
