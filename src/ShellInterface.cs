/*
 * Lets COM clients read the program's command-line arguments and run shell commands through the
 * owning Form1. cmdState is shared by capture, shortCommand and stop, with 0 idle, 1 starting, 2
 * running, 3 stopping and 4 still alive after a stop. capture and shortCommand refuse to start
 * while it is above zero. stop and stopped read appform.shellProcess.
 */
using System;
using System.Windows.Forms;

namespace Scriptonit
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Scriptonit.Form1.shell")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ShellInterface : jsInterface
    {
        public Form1 appform;
        public ShellInterface(Form1 f) { appform = f; }

        public string methodNames() { return methodNamesOf(typeof(ShellInterface)); }

        /// <summary>
        /// An index past the end gives "" instead of throwing; with two arguments, argv(2) returns
        /// "".
        /// </summary>
        public string argv(int n) { return (n < Program.Arguments.Length) ? Program.Arguments[n] : ""; }
        public int argc() { return Program.Arguments.Length; }

        public int cmdState = 0;
        public bool capture(string commandLine)
        {
            if (cmdState>0) { return false; }// not ready
            cmdState = 1;              // starting
            // When Form1 reports that the start failed, the state returns to idle so a later call
            // can try again.
            if (!appform.RunShellCommand(commandLine)) { cmdState = 0; return false; }
            cmdState = 2;              // running
            return true;
        }

        void killWithAllChildren(int pid)
        {

            // Queries WMI for processes whose parent is pid and recurses into each one before
            // killing pid, so the whole tree is ended from the bottom up.
            System.Management.ManagementObjectSearcher mos = new System.Management.ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid);
            foreach (System.Management.ManagementObject mo in mos.Get())
            {
                killWithAllChildren(Convert.ToInt32(mo["ProcessID"]));//kill child processes(also kills childrens of childrens etc.)
            }

            try
            {
                System.Diagnostics.Process proc = System.Diagnostics.Process.GetProcessById(pid);

                proc.Kill();
            }
            catch (ArgumentException)
            {
                // process already exited
            }
            catch (InvalidOperationException)
            {
                // process exited between the lookup and the kill
            }
        }

        public bool stop(int timeout = 5000) {
            if (stopped()) { return true; }

            System.Diagnostics.Process proc = appform.shellProcess;
            cmdState = 3;
            killWithAllChildren(proc.Id);
            // The wait gives up after timeout milliseconds (5000 by default); if the process is
            // still alive then, cmdState is left at 4.
            proc.WaitForExit(timeout);
            cmdState = stopped() ? 0 : 4;
            return stopped();

        }

        public string shortCommand(string commandLine) {
            if (cmdState > 0) { return ""; }// not ready
            cmdState = 1;              // starting
            string ans = appform.RunShortShellCommand(commandLine);
            // The state goes back to idle right after the call returns, so a short command never
            // leaves the interface busy.
            cmdState = 0;
            return ans;
        }

        public bool stopped() {
            return appform.shellProcess.HasExited;
        }
    }
    
    
}
