using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DopravaBaliky
{
    /// <summary>
    /// The device screen: the system task bar and full-screen forms.
    /// </summary>
    public static class FormsHelpers
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("coredll.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void HideTaskBar()
        {
            SetTaskBar(SW_HIDE);
        }

        public static void ShowTaskBar()
        {
            SetTaskBar(SW_SHOW);
        }

        private static void SetTaskBar(int command)
        {
            IntPtr taskBar = FindWindow("HHTaskBar", null);
            if (taskBar != IntPtr.Zero)
                ShowWindow(taskBar, command);
        }

        /// <summary>
        /// The form covers the whole screen, so its anchored controls stretch to it.
        /// </summary>
        public static void SetFullScreen(Form form)
        {
            form.Location = new Point(0, 0);
            form.Size = Screen.PrimaryScreen.Bounds.Size;
        }
    }
}
