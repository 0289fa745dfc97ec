/*
 * Checks that a page in the form's browser can call the host through window.external, and that the
 * host calls back into the page's Scriptonit__Callback. Host.CallbackPage turns each callback into
 * a line of cb.txt, so the tests compare that file with the calls they expect. Key tests send keys
 * to the form and to the browser control and check which ones close the form.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Scriptonit.Tests
{
    public class BrowserTests
    {
        [Fact]
        public void PageAndHostReachEachOther()
        {
            // The script runs while the page loads, so out.txt exists once StartProject returns.
            // argc is 2 because StartProject passes two arguments, giving "saved 2".
            string app = Host.Project("start.html", Host.CallbackPage +
                "<script>window.external.file.save(window.external.projectPath() + 'out.txt', 'saved ' + window.external.shell.argc());</script>");
            var form = Host.StartProject(app);
            Assert.Equal("saved 2", File.ReadAllText(app + "out.txt"));

            Host.Raise(form.wb, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.F5));
            // jsCallback is private, so it is reached by reflection; the CRLF and the double
            // quotes in the data must reach the page unchanged, as the expected cb.txt line shows.
            typeof(Form1).GetMethod("jsCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { "data", "two\r\nlines \"quoted\"" });
            Assert.Equal("browserKeyDown=F5\ndata=two\r\nlines \"quoted\"\n", File.ReadAllText(app + "cb.txt"));
            form.Close();
        }

        [Fact]
        public void KeysCloseTheFormOrReachThePage()
        {
            string app = Host.Project("start.html", Host.CallbackPage);
            var form = Host.StartProject(app);
            Host.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Q | Keys.Control));
            Assert.Equal("Control Q pressed", form.Text);
            Host.Raise(form.wb, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Escape));
            Assert.False(form.IsDisposed);
            // Without options, Escape sent to the browser is only reported to the page, while
            // Escape on the form itself closes it.
            Host.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Escape));
            Assert.True(form.IsDisposed);

            File.WriteAllText(app + "options.txt", "Close on ESC  yes\nDisable Alt+F4  yes\n");
            form = Host.StartProject(app);
            Assert.True(Host.Pump(() => Form.ActiveForm == form));
            Host.Raise(form.wb, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.F4 | Keys.Alt));
            Assert.False(form.IsDisposed);
            Host.Raise(form.wb, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Escape));
            Assert.True(form.IsDisposed);
            // The first line comes from the Escape sent to the first form at the browser. The
            // closing Escape sent to the second form adds no line.
            Assert.Equal("browserKeyDown=Escape\nbrowserKeyDown=F4, Alt\n", File.ReadAllText(app + "cb.txt"));
        }
    }
}
