using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DopravaBaliky;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DopravaBaliky.Tests
{
    /// <summary>
    /// The tests' own SQL Server stand-in on a free port, started afresh from the seed for each
    /// test; CYBEREL.config beside the program points at it.
    /// </summary>
    static class Db
    {
        static readonly string Folder = Path.GetDirectoryName(new Uri(typeof(Db).Assembly.CodeBase).LocalPath);
        static readonly int Port = FreePort();
        static Process _server;

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string config = Path.Combine(Folder, "CYBEREL.config");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "<Server>.*</Server>", "<Server>127.0.0.1," + port + "</Server>"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
            return port;
        }

        static void Stop()
        {
            if (_server != null && !_server.HasExited) _server.Kill();
        }

        public static void Reset()
        {
            Stop();
            _server = Process.Start(new ProcessStartInfo("mono", "SqlServer.exe " + Port) { WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true });
            _server.StandardOutput.ReadLine();
            SqlConnection.ClearAllPools();
        }

        public static DataTable Query(string sql, params SqlParameter[] parameters)
        {
            return SqlHelper.ExecuteQuery(sql, parameters);
        }
    }

    /// <summary>
    /// Drives the real forms: while start runs its message loop, a Forms timer hands the newest
    /// visible form to each step in turn; a step returns false to be tried again on the next tick.
    /// </summary>
    static class Ui
    {
        public static void Drive(Action start, params Func<Form, bool>[] steps)
        {
            int next = 0;
            DateTime deadline = DateTime.Now.AddSeconds(20);
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (next < steps.Length && top != null && steps[next](top))
                    next++;
                else if (DateTime.Now > deadline)
                    foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
                        form.Close();
            };
            timer.Start();
            try { start(); }
            finally { timer.Dispose(); }
            Assert.Equal(steps.Length, next);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Once a TForm is on top: runs first, types into a box and presses a button, posted so
        /// that a dialog it opens does not block the timer.
        /// </summary>
        public static Func<Form, bool> Press<TForm>(string button, string box = null, string text = null, Action<TForm> first = null) where TForm : Form
        {
            return f =>
            {
                if (!(f is TForm)) return false;
                if (first != null) first((TForm)f);
                if (box != null) Find<TextBox>(f, box).Text = text;
                f.BeginInvoke((Action)(() => Find<Button>(f, button).PerformClick()));
                return true;
            };
        }

        /// <summary>Waits until a TForm is on top with expected in the control's text.</summary>
        public static Func<Form, bool> Shows<TForm>(string control, string expected) where TForm : Form
        {
            return f => f is TForm && Find<Control>(f, control).Text.Contains(expected);
        }

        /// <summary>Answers a MessageBox whose text holds expected.</summary>
        public static Func<Form, bool> Answer(string expected, string button = "OK")
        {
            return f =>
            {
                if (f.GetType().Name != "MessageBoxForm" || !((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).Contains(expected))
                    return false;
                f.BeginInvoke((Action)(() => f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
                return true;
            };
        }

        /// <summary>Calls a protected event raiser, such as OnKeyDown, as the device would.</summary>
        public static void Raise(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }
    }
}
