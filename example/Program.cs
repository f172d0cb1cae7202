/*
 * Turns the command-line arguments into one camera's properties and shows that camera in a form
 * with a VideoControl filling it. The camera's viewer is added to the view only after Init,
 * because Init builds the viewer. Sizing and connecting wait for the form's Shown event, when the
 * view has been laid out. A background thread that reads one line from the console closes the
 * form, and closing the form disconnects and disposes the camera.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CaldaVan.AxisMediaControl.Driver;
using CaldaVan.WinForms.VideoView;

namespace CaldaVan.Example
{
    /// <summary>
    /// Plays the host's part: one camera, from arguments Name=… Address=… MediaType=… Username=…
    /// Password=…, shown in a form until the form is closed or a line is entered.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Dictionary<string, string> cameraInfo = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                // A split limit of 2 keeps any later '=' in the value, so "Password=a=b" stores
                // "a=b". An argument with no '=' stores an empty value, and a repeated key keeps
                // its last value.
                string[] pair = arg.Split(new[] { '=' }, 2);
                cameraInfo[pair[0]] = pair.Length > 1 ? pair[1] : "";
            }

            Form form = new Form { Text = "Camera", Width = 640, Height = 480 };
            VideoControl view = new VideoControl { Dock = DockStyle.Fill };
            AxisMediaControlCamera camera = new AxisMediaControlCamera();
            camera.ChangeCamera(cameraInfo);
            // The latest status text becomes the form's title, so the window shows the camera's
            // state.
            camera.VideoStatus += (sender, e) => { form.Text = e.Status; Console.WriteLine("VideoStatus: " + e.Status); };
            view.MouseHover += (sender, e) => Console.WriteLine("MouseHover");

            camera.Init();
            view.Controls.Add(camera.VideoViewerWinForms);
            form.Controls.Add(view);
            form.Shown += (sender, e) =>
            {
                camera.ChangeSize(view.Size);
                camera.Connect(view);
                // Close must run on the UI thread, so the console thread posts it with
                // BeginInvoke. IsBackground lets the process end when the form closes while
                // ReadLine is still waiting.
                new System.Threading.Thread(() => { Console.ReadLine(); form.BeginInvoke((Action)form.Close); }) { IsBackground = true }.Start();
            };
            form.FormClosed += (sender, e) => { camera.Disconnect(); camera.Dispose(); };
            Application.Run(form);
        }
    }
}
