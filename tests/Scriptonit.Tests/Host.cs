using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Scriptonit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Scriptonit.Tests
{
    // Starts Form1 as Program.Main does, and pumps its messages while a test waits.
    static class Host
    {
        public static Form1 Start(params string[] args)
        {
            Program.Arguments = args;
            var options = (System.Collections.IDictionary)typeof(Tools).GetField("Options", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            options.Clear();
            var form = new Form1();
            form.Show();
            Pump(() => false, 300);
            return form;
        }

        public static bool Pump(Func<bool> until, int ms = 10000)
        {
            var sw = Stopwatch.StartNew();
            while (!until())
            {
                if (sw.ElapsedMilliseconds > ms) { return false; }
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        // A project folder with app/ and the given files in it; returns the app folder.
        public static string Project(params string[] namesAndTexts)
        {
            string dir = Path.Combine(Path.GetTempPath(), "sci-" + Guid.NewGuid().ToString("N"), "app");
            Directory.CreateDirectory(dir);
            for (int i = 0; i < namesAndTexts.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(dir, namesAndTexts[i]), namesAndTexts[i + 1]);
            }
            return dir + "/";
        }

        // A page that appends each call from the host to cb.txt in the project.
        public const string CallbackPage = "<script>function Scriptonit__Callback(m, d) { window.external.file.append(window.external.projectPath() + 'cb.txt', m + '=' + d + '\\n'); }</script>";

        // Raises a control's event through its On... method, so the form's own wiring handles it.
        public static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public static Form1 StartProject(string appDir)
        {
            return Start("akira_2bd27231fa28", Path.GetDirectoryName(appDir.TrimEnd('/')));
        }
    }
}
