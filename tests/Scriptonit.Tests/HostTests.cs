/*
 * Calls the members Form1 exposes to pages directly from C#, without going through script. These
 * are the path and title members and the file, window, shell and audio objects. Each test starts a
 * fresh project, calls the members and checks the results against the file system and the form's
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Scriptonit.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostFactsForThePage()
        {
            string app = Host.Project("start.html", "");
            var form = Host.StartProject(app);
            Assert.Equal(Directory.GetCurrentDirectory() + "\\", form.workingPath());
            // Paths end in a backslash here too: Host.Project gives ".../app/", which becomes
            // ".../app\".
            Assert.Equal(app.TrimEnd('/') + "\\", form.projectPath());
            Assert.Equal(Tools.exePath(), form.exeFilePath());
            // exeArguments joins the real process arguments with "\n", not the arguments the test
            // handed to Program.Arguments.
            Assert.Equal(String.Join("\n", Environment.GetCommandLineArgs()), form.exeArguments());
            form.setWindowTitle("page title");
            Assert.Equal("page title", form.Text);
            // methodNames is a "\n"-separated list; "\nsave\n" requires save to appear as a whole
            // name that is not the first one.
            Assert.Contains("\nsave\n", form.file.methodNames());
            Assert.Contains("capture\n", form.shell.methodNames());
            Assert.DoesNotContain("ToString", form.window.methodNames());
            Assert.StartsWith("methodNames\ncommand\n", form.audio.methodNames());
            form.Close();
        }

        [Fact]
        public void FileCalls()
        {
            string app = Host.Project("start.html", "");
            var form = Host.StartProject(app);
            var file = form.file;
            string dir = app + "data";
            Assert.True(file.mkdir(dir));
            Assert.True(file.pathExists(dir));
            string f = dir + "/a.txt";
            file.save(f, "one");
            file.append(f, "two");
            Assert.Equal("onetwo", file.load(f));
            Assert.True(file.exists(f));
            Assert.True(file.mkdir(dir + "/sub"));
            // list gives full paths in no fixed order, hence the sort before comparing.
            Assert.Equal(new[] { dir + "/a.txt", dir + "/sub" }, file.list(dir).Split('\n').OrderBy(x => x));
            Assert.Equal(dir + "/sub", file.listDirs(dir));
            Assert.Equal(dir + "/a.txt", file.listFiles(dir, "*.txt"));
            // A line holds the last write time, a tab, the size in bytes (6, for "onetwo"), a tab
            // and the name. The folder "sub" is absent, so only files are listed.
            Assert.Equal(new FileInfo(f).LastWriteTime + "\t6\ta.txt\n", file.listDetails(dir));
            Assert.Contains("/", file.drives().Split('\n'));
            // Removing a folder that still holds files throws an IOException rather than returning
            // false.
            Assert.ThrowsAny<IOException>(() => file.rmdir(dir));
            file.delete(f);
            Assert.False(file.exists(f));
            Assert.True(file.rmdir(dir + "/sub"));
            form.Close();
        }

        [Fact]
        public void WindowCalls()
        {
            var form = Host.StartProject(Host.Project("start.html", ""));
            var window = form.window;
            window.setSize(420, 330);
            Assert.Equal(420, window.getWidth());
            Assert.Equal(330, window.getHeight());
            Assert.Equal(450, window.setWidth(450));
            window.setPosition(30, 40);
            Assert.Equal(30, window.getLeft());
            Assert.Equal(40, window.getTop());
            // Mono reads no maximized state from the window manager here, so the size tells.
            window.maximize();
            Assert.True(Host.Pump(() => form.Width > 1000));
            window.minimize();
            Assert.True(Host.Pump(() => form.WindowState == FormWindowState.Minimized));
            window.restore();
            Assert.True(Host.Pump(() => form.WindowState == FormWindowState.Normal));
            window.setBorderStyle("fixedSingle");
            Assert.Equal(FormBorderStyle.FixedSingle, form.FormBorderStyle);
            // Style names are matched by case: "fixedsingle" is not recognised and the form ends
            // up Sizable.
            window.setBorderStyle("fixedsingle");
            Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
            window.setTitle("t");
            Assert.Equal("t", form.Text);
            // close disposes the form at once, with no pumping needed.
            window.close();
            Assert.True(form.IsDisposed);
        }
    }
}
