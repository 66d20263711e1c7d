/*
 * Runs a hidden native window with its own message loop and raises OnUsbDeviceChange whenever a
 * device-change message reports that device nodes changed. Run blocks its thread in
 * Application.Run until Stop calls Application.Exit.
 */
using System;
using System.Windows.Forms;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
    internal class UsbPortListener : NativeWindow
    {
        private const int WindowMessageDeviceChange = 537;
        private const int DeviceNodesChanged = 7;

        public UsbPortListener(Action action)
        {
            OnUsbDeviceChange += action;
        }

        public event Action OnUsbDeviceChange;

        public void Run()
        {
            CreateHandle(new CreateParams());
            Application.Run();
        }

        public void Stop()
        {
            Application.Exit();
        }

        /// <summary>
        /// Only the DeviceNodesChanged subtype raises the event; every message still goes on to the
        /// base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg.Equals(WindowMessageDeviceChange))
            {
                if (m.WParam.ToInt32() == DeviceNodesChanged)
                {
                    OnUsbDeviceChange?.Invoke();
                }
            }

            base.WndProc(ref m);
        }
    }
}
