using System;
using System.Windows.Forms;

namespace CaldaVan.WinForms.VideoView
{
    /// <summary>
    /// The host's control that a camera's viewer sits in. A camera is given it as parent on Connect.
    /// </summary>
    public class VideoControl : UserControl
    {
        /// <summary>
        /// Lets a camera's viewer raise this control's MouseHover event.
        /// </summary>
        public void OnMouseHover(object sender, EventArgs e)
        {
            base.OnMouseHover(e);
        }
    }
}
