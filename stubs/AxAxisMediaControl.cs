// Stand-in for the Windows Forms wrapper of the AXIS Media Control ActiveX (AxAXISMEDIACONTROLLib).
// The real wrapper needs Windows and the registered COM control, and Mono's AxHost cannot show an
// ActiveX, so this plain Control keeps only the members the driver calls. It plays no video: Play
// and Stop write what they were asked to do, and like the wrapper's methods they throw while the
// control has no window handle. The camera's errors and status changes are raised by RaiseOnError
// and RaiseOnStatusChange.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxAXISMEDIACONTROLLib
{
    public delegate void _IAxisMediaControlEvents_OnErrorEventHandler(object sender, _IAxisMediaControlEvents_OnErrorEvent e);
    public delegate void _IAxisMediaControlEvents_OnStatusChangeEventHandler(object sender, _IAxisMediaControlEvents_OnStatusChangeEvent e);
    public delegate void _IAxisMediaControlEvents_OnMouseMoveEventHandler(object sender, _IAxisMediaControlEvents_OnMouseMoveEvent e);

    public class _IAxisMediaControlEvents_OnErrorEvent
    {
        public int theErrorCode;
        public string theErrorInfo;

        public _IAxisMediaControlEvents_OnErrorEvent(int theErrorCode, string theErrorInfo)
        {
            this.theErrorCode = theErrorCode;
            this.theErrorInfo = theErrorInfo;
        }
    }

    public class _IAxisMediaControlEvents_OnStatusChangeEvent
    {
        public int theOldStatus;
        public int theNewStatus;

        public _IAxisMediaControlEvents_OnStatusChangeEvent(int theOldStatus, int theNewStatus)
        {
            this.theOldStatus = theOldStatus;
            this.theNewStatus = theNewStatus;
        }
    }

    public class _IAxisMediaControlEvents_OnMouseMoveEvent
    {
        public int fX;
        public int fY;

        public _IAxisMediaControlEvents_OnMouseMoveEvent(int fX, int fY)
        {
            this.fX = fX;
            this.fY = fY;
        }
    }

    public class AxAxisMediaControl : Control, ISupportInitialize
    {
        public AxAxisMediaControl()
        {
            MouseMove += (sender, e) => OnMouseMove?.Invoke(this, new _IAxisMediaControlEvents_OnMouseMoveEvent(e.X, e.Y));
        }

        public event _IAxisMediaControlEvents_OnErrorEventHandler OnError;
        public event _IAxisMediaControlEvents_OnStatusChangeEventHandler OnStatusChange;
        public new event _IAxisMediaControlEvents_OnMouseMoveEventHandler OnMouseMove;

        public AxHost.State OcxState { get; set; }
        public string MediaURL { get; set; }
        public string MediaUsername { get; set; }
        public string MediaPassword { get; set; }
        public int VideoRenderer { get; set; }
        public int Popups { get; set; }

        public void Play()
        {
            if (!IsHandleCreated) throw new AxHost.InvalidActiveXStateException("Play", AxHost.ActiveXInvokeKind.MethodInvoke);
            Console.WriteLine("AxAxisMediaControl.Play( MediaURL = " + MediaURL + " )");
        }

        public void Stop()
        {
            if (!IsHandleCreated) throw new AxHost.InvalidActiveXStateException("Stop", AxHost.ActiveXInvokeKind.MethodInvoke);
            Console.WriteLine("AxAxisMediaControl.Stop()");
        }

        public void RaiseOnError(int theErrorCode, string theErrorInfo)
        {
            OnError?.Invoke(this, new _IAxisMediaControlEvents_OnErrorEvent(theErrorCode, theErrorInfo));
        }

        public void RaiseOnStatusChange(int theOldStatus, int theNewStatus)
        {
            OnStatusChange?.Invoke(this, new _IAxisMediaControlEvents_OnStatusChangeEvent(theOldStatus, theNewStatus));
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
