/*
 * Tests start-up. Without arguments the welcome page is shown. With a project, start.html is
 * expanded with its includes into start.precompiled.html, and self inclusion stops at a depth
 * limit. Window options from options.txt are applied and the window size is remembered between
 * starts.
 */
using System.IO;
using Scriptonit.Properties;
using Xunit;

namespace Scriptonit.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithoutProjectShowsWelcomePage()
        {
            var form = Host.Start();
            Assert.Equal("Welcome to Scriptonit!", form.Text);
            // The welcome page carries the same marker that StartProject passes as its first
            // argument.
            Assert.Contains("akira_2bd27231fa28", form.wb.DocumentText);
            form.Close();
        }

        [Fact]
        public void ProjectIsPrecompiledWithItsIncludes()
        {
            string app = Host.Project(
                "start.html", "<html><include file=\"a.js\"><include file=\"b.css\">\n<include file=\"part.html\"><include src=\"gone.js\">end</html>",
                "a.js", "var a=1;",
                "b.css", "p{}",
                "part.html", "<p>part</p><include file=inner.js >",
                "inner.js", "var inner=2;");
            var form = Host.StartProject(app);
            string html = File.ReadAllText(app + "start.precompiled.html");
            // A .js include becomes a script block and a .css include a style block, each with its
            // text between newlines. part.html is inlined with its own unquoted include expanded.
            // The include using src instead of file is dropped entirely.
            Assert.Equal("<html><script>\nvar a=1;\n</script><style>\np{}\n</style>\n<p>part</p><script>\nvar inner=2;\n</script>end</html>", html);
            Assert.Equal(app.TrimEnd('/') + "\\", form.projectPath());
            form.Close();
        }

        [Fact]
        public void SelfInclusionStopsAtDepthLimit()
        {
            string app = Host.Project("start.html", "x<include file=\"start.html\">");
            Host.StartProject(app).Close();
            string html = File.ReadAllText(app + "start.precompiled.html");
            // Each expansion adds one x. After 16 nested expansions the innermost include is left
            // as text, giving 17 x's followed by the tag.
            Assert.Equal(new string('x', 16) + "x<include file=\"start.html\">", html);
        }

        [Fact]
        public void StartupOptionsAndRememberedSize()
        {
            // Cleared first, so a remembered size from an earlier run cannot override the initial
            // size of 500 x 400.
            Settings.Default.WindowRemember = false;
            // Values may be separated by spaces or a tab, and sizes may be written "500 x 400" or
            // "300,200".
            string app = Host.Project("start.html", "", "options.txt",
                "// size\nInitial window size  500 x 400\nMinimum window size\t300,200\nRemember window size  yes\n");
            var form = Host.StartProject(app);
            Assert.Equal(500, form.Width);
            Assert.Equal(400, form.Height);
            Assert.Equal(new System.Drawing.Size(300, 200), form.MinimumSize);
            form.Activate();
            Assert.True(Host.Pump(() => System.Windows.Forms.Form.ActiveForm == form));
            form.window.setSize(640, 480);
            // With remembering on, a resize reaches the saved settings.
            Assert.True(Host.Pump(() => Settings.Default.WindowWidth == 640));
            form.Close();

            form = Host.StartProject(app);
            // The second start uses the remembered 640 x 480 instead of the initial size from
            // options.txt.
            Assert.True(Host.Pump(() => form.Width == 640 && form.Height == 480));
            form.Close();
        }
    }
}
