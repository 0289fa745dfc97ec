/*
 * Tests the shell object. capture runs a command in the background and sends its output to the
 * page's callbacks. shortCommand runs a command and returns its output. stop ends a running
 * command together with the processes it started. Children and Gone read /proc so the tests can
 * check the process tree.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Scriptonit.Tests
{
    public class ShellTests
    {
        // The ids of the processes whose parent is pid, read from /proc.
        static int[] Children(int pid)
        {
            // Each stat line begins "pid (name) state ppid"; for "12 (a b) S 7 ..." the text after
            // ") " is "S 7 ...", so field 1 is "7", the parent. Reading from the last ')' keeps
            // names with spaces or parentheses intact.
            return Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(d => d.All(char.IsDigit))
                .Where(d => { try { string s = File.ReadAllText("/proc/" + d + "/stat"); return s.Substring(s.LastIndexOf(')') + 2).Split(' ')[1] == pid.ToString(); } catch (IOException) { return false; } })
                .Select(int.Parse).ToArray();
        }

        static bool Gone(int pid)
        {
            // A zombie (state Z) counts as gone, as does a process whose stat file can no longer
            // be read.
            try { return File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z "); } catch (IOException) { return true; }
        }

        [Fact]
        public void CaptureStreamsOutputToThePage()
        {
            string app = Host.Project("start.html", Host.CallbackPage);
            var form = Host.StartProject(app);
            var shell = form.shell;
            Assert.True(shell.capture("echo hello"));
            Assert.True(Host.Pump(() => shell.cmdState == 0));
            // The receiver gets the output as it arrives and the finisher gets all of it; each
            // "hello\r\n" is followed by the "\n" that the page callback appends.
            Assert.Equal("shellReceiver=hello\r\n\nshellFinisher=hello\r\n\n", File.ReadAllText(app + "cb.txt"));
            Assert.Equal("short\n", shell.shortCommand("echo short"));
            Assert.Equal(2, shell.argc());
            Assert.Equal(Path.GetDirectoryName(app.TrimEnd('/')), shell.argv(1));
            Assert.Equal("", shell.argv(2));

            // Much output on standard error must not block the command.
            const string noisy = "head -c 100000 /dev/zero >&2; echo done";
            Assert.True(shell.capture(noisy));
            Assert.True(Host.Pump(() => shell.cmdState == 0));
            // Run on a task so that a blocked command fails the Wait after 10 s instead of hanging
            // the test run.
            var task = Task.Run(() => shell.shortCommand(noisy));
            Assert.True(task.Wait(10000));
            Assert.Equal("done\n", task.Result);
            form.Close();
        }

        [Fact]
        public void StopKillsTheCommandWithItsChildren()
        {
            string app = Host.Project("start.html", Host.CallbackPage);
            var form = Host.StartProject(app);
            var shell = form.shell;
            Assert.True(shell.capture("sleep 300 | cat"));
            // "sleep 300 | cat" gives the shell process two children, sleep and cat.
            Assert.True(Host.Pump(() => Children(form.shellProcess.Id).Length == 2));
            int[] children = Children(form.shellProcess.Id);
            // While a command runs, capture refuses with false and shortCommand returns "".
            Assert.False(shell.capture("echo refused"));
            Assert.Equal("", shell.shortCommand("echo refused"));
            Assert.False(shell.stopped());
            Assert.True(shell.stop());
            Assert.True(shell.stopped());
            Assert.True(Host.Pump(() => children.All(Gone)));
            Assert.True(Host.Pump(() => File.Exists(app + "cb.txt")));
            // A stopped command still reports to shellFinisher, with empty output.
            Assert.Equal("shellFinisher=\n", File.ReadAllText(app + "cb.txt"));
            form.Close();
        }

        [Fact]
        public void AudioCommandReachesTheLibrary()
        {
            var form = Host.StartProject(Host.Project("start.html", ""));
            Assert.Equal(0, form.audio.command("open x.wav alias a"));
            form.Close();
        }
    }
}
