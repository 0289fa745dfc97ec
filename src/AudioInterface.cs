/*
 * Exposes to COM clients a single call that hands a command string and three optional values to
 * Form1.mciCommand.
 */
using System.Windows.Forms;

namespace Scriptonit
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Scriptonit.Form1.audio")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class AudioInterface : jsInterface
    {
        public Form1 appform;
        public AudioInterface(Form1 f) { appform = f; }

        public string methodNames() { return methodNamesOf(typeof(AudioInterface)); }

        /// <summary>
        /// All four arguments go through unchanged, with the defaults filling any the caller leaves
        /// off, and the integer result comes back untouched.
        /// </summary>
        public int command(string c, string r="", int x=0, int h=0) { return Form1.mciCommand(c, r, x, h); }
    }
}
