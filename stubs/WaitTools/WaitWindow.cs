// Stand-in for a third-party wait window: shows a message in a small window while the worker runs
// on another thread, returns when it is done and passes on an exception it throws.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace WaitTools
{
    public class WaitWindowEventArgs : EventArgs
    {
    }

    public static class WaitWindow
    {
        public static void Show(EventHandler<WaitWindowEventArgs> worker, string message)
        {
            Exception error = null;
            var form = new Form
            {
                Text = message,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(320, 60),
                ControlBox = false,
                ShowInTaskbar = false
            };
            form.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            form.Shown += (s, e) => new Thread(() =>
            {
                try
                {
                    worker(form, new WaitWindowEventArgs());
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                form.BeginInvoke((MethodInvoker)form.Close);
            }) { IsBackground = true }.Start();
            form.ShowDialog();
            form.Dispose();
            if (error != null)
                throw error;
        }
    }
}
