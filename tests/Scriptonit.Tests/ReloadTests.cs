/*
 * Tests when the page is reloaded: after a source file changes, start.html is precompiled again
 * and reloaded. The browser's context menu also offers reload, auto reload and quit. CountLoads
 * appends an x to loads.txt each time the page's script runs, so the file's length counts the
 * loads.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Scriptonit.Tests
{
    public class ReloadTests
    {
        const string CountLoads = "<script>window.external.file.append(window.external.projectPath() + 'loads.txt', 'x');</script>";

        static string Loads(string app) { return File.ReadAllText(app + "loads.txt"); }

        [Fact]
        public void ChangedFilesAreCompiledPrecompiledAndReloaded()
        {
            // start.html includes site.less.css, so writing site.less must put the compiled CSS
            // into start.precompiled.html as a style block and load the page a second time ("xx");
            // this gets up to 20 s.
            string app = Host.Project("start.html", "<include file=\"site.less.css\">" + CountLoads, "site.less.css", "p{}");
            var form = Host.StartProject(app);
            Assert.Equal("x", Loads(app));
            File.WriteAllText(app + "site.less", "@c: red;\np { color: @c; }\n");
            Assert.True(Host.Pump(() => File.ReadAllText(app + "start.precompiled.html").StartsWith("<style>\np {\n  color: red;\n}\n") && Loads(app) == "xx", 20000));

            // Editing start.html itself leads to a third load, "xxx".
            File.WriteAllText(app + "start.html", "<b>new</b>" + CountLoads);
            Assert.True(Host.Pump(() => File.ReadAllText(app + "start.precompiled.html").StartsWith("<b>new</b>") && Loads(app) == "xxx"));
            form.Close();
        }

        [Fact]
        public void ContextMenu()
        {
            string app = Host.Project("start.html", CountLoads);
            var form = Host.StartProject(app);
            ContextMenuStrip menu = form.wb.ContextMenuStrip;
            menu.Items["cmReload"].PerformClick();
            Assert.Equal("xx", Loads(app));

            menu.Items["cmAutoReload"].PerformClick();
            File.WriteAllText(app + "start.html", "changed");
            Host.Pump(() => false, 1000);
            // After the cmAutoReload click, a changed start.html leaves no reload counting down
            // after a second of pumping.
            Assert.Equal(0, Form1.reloadCountdown);

            menu.Show(form, new Point(10, 10));
            Assert.True(menu.Visible);
            menu.Close();
            Assert.True(Host.Pump(() => Form.ActiveForm == form));
            menu.Items["cmQuit"].PerformClick();
            Assert.True(form.IsDisposed);

            File.WriteAllText(app + "options.txt", "Use Scriptonit context menu  no");
            form = Host.StartProject(app);
            menu = form.wb.ContextMenuStrip;
            menu.Show(form, new Point(10, 10));
            // With the option set to no, the context menu is kept hidden even when shown
            // explicitly.
            Assert.False(menu.Visible);
            form.Close();
        }
    }
}
