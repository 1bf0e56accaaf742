using System;

using System.Windows.Forms;

namespace ReportPlugin
{
    /// <summary>
    /// Данный класс предназначен для запуска окна отчетов
    /// Он содержит лишь одно поле, которое используется как родительское окно для окна FastReport
    /// В данном случае родительским окном является десктоп
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        /// <summary>
        /// The handle wraps an existing window so it can be passed as IWin32Window; a zero handle
        /// stands for the desktop.
        /// </summary>
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle { get { return _hwnd; } }
    }
}
