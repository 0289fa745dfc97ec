using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;


namespace Scriptonit
{
    static class Program
    {
        public static string[] Arguments;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Arguments are stored before the form is created, so they can be read while it loads.
            Arguments = args;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }



    internal class Tools
    {
        //scan string for separator and cut it into two pieces
        public static Tuple<string, string> splitOnce(string s, string separator)
        {
            // Only the first occurrence splits: splitOnce("a=b=c", "=") gives ("a", "b=c"). With
            // no separator the whole string goes into Item1 and Item2 is "".
            int i = s.IndexOf(separator);
            if (i < 0) { return new Tuple<string, string>(s, ""); }
            string a = s.Substring(0, i);
            string b = s.Substring(i + separator.Length);
            return new Tuple<string, string>(a, b);

        }


        // return this and that
        // put that in *s
        public static string cutPiece(ref string s, string separator)
        {
            // With s = "key  val" and separator "  " this returns "key" and leaves s = "val". If
            // the separator is missing, all of s is returned and s becomes "".
            Tuple<string, string> h = Tools.splitOnce(s, separator);
            s = h.Item2;
            return h.Item1;
        }

        public static string cutWord(ref string s, string separator = " ")
        {
            return cutPiece(ref s, separator);
        }

        public static string tabsToSpaces(string s) {
            s = s.Replace("\t", "    "); return s;
        }

        public static string msTime() {
            DateTime dt = DateTime.Now;
            // Milliseconds are not zero-padded, so 5 ms and 50 ms append "5" and "50", and the
            // result is not fixed-width.
            return dt.ToUniversalTime().ToString() + dt.Millisecond.ToString();
        }

        // escape & and < for HTML
        public static string ProtectHTML(string s)
        {
            // & must be replaced first, or the & of each "&lt;" would be escaped again.
            s = s.Replace("&", "&amp;");
            s = s.Replace("<", "&lt;");
            return s;
        }

        public static string firstExistingFile(string[] possibleNames) {
            foreach(var fn in possibleNames) { if (System.IO.File.Exists(fn)) { return fn; } }
            return "";
        }

        public static string exeName() { return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName; }
        public static string exePath() { return slashed(dirName(exeName())); }
        public static string dirName(string x) {
            try { return System.IO.Path.GetDirectoryName(x); }
            catch { return "";}
        }
        public static string baseName(string x) { try { return System.IO.Path.GetFileName(x); }
            catch { return ""; }
        }
        public static string slashed(string x) {
            // A null or empty directory becomes "\", the root of the current drive.
            if (String.IsNullOrEmpty(x)) { return "\\"; }
            if (x.EndsWith("/")) { return x; }
            if (x.EndsWith("\\")) { return x; }
            return x + "\\";
        }

        public static bool fileExists(string x) { return System.IO.File.Exists(x); }

        public static string trim(string s) { return s.Trim(); }

        private static System.Collections.Generic.Dictionary<string, string> Options = new System.Collections.Generic.Dictionary<string, string>();
        public static void loadOptionsFrom(string optionsFile = "options.txt")
        {
            string fileNameOnly = baseName(optionsFile);
            string dir = slashed(dirName(exeName()));

            // try the options file as is,
            // then its file name in the exe directory,
            // then its path with the exe directory prepended
            string realFileName =
                firstExistingFile(new string[] { optionsFile, dir + fileNameOnly, dir + optionsFile });

            // A missing options file is not an error, and the options already loaded are kept.
            if (String.IsNullOrEmpty(realFileName)) { return; }

            string[] lines = System.IO.File.ReadAllLines(realFileName);
            foreach (string line0 in lines) {
                string line1 = tabsToSpaces(line0);
                line1 = line1.Trim();
                if (""==line1) {continue; }
                // Only whole-line comments count, so a "//" after a value stays part of the value.
                if (line1.StartsWith("//")) {continue; }  // comment!
                // The key ends at the first double space, after tabs became four spaces. "window
                // title  My App" gives key "window title" and value "My App". A repeated key
                // overwrites the earlier one.
                string key = Tools.cutWord(ref line1, "  ");
                key = key.Trim();
                string val = line1;
                val = val.Trim();
                Options[key] = val;
            }
        }

        public static string option(string name, string defaultValue = "")
        {
            string ans = "";
            // Keys are case-sensitive.
            if (Options.TryGetValue(name, out ans)) { return ans; }
            return defaultValue;
        }

        public static string fileExt(string s) {
            string ans = System.IO.Path.GetExtension(s);
            if (ans != "") {
                // "site.less" gives "less", and a name without an extension gives "".
                ans = ans.Substring(1); // remove the dot at the beginning
            }
            return ans;
        }

        public static bool dmonAppend = false;

        public static bool meansYes(string s) {
            // Case-insensitive. Any other text, including "", is false here and in meansNo, so a
            // value can mean neither.
            s = s.Trim().ToLower();
            if (s == "true") { return true; }
            if (s == "on") { return true; }
            if (s == "yes") { return true; }
            if (s == "enabled") { return true; }
            return false;
        }
        public static bool meansNo(string s) {
            s = s.Trim().ToLower();
            if (s == "false") { return true; }
            if (s == "off") { return true; }
            if (s == "no") { return true; }
            if (s == "disabled") { return true; }
            return false;
        }
        /// <summary>
        /// Null, blank, non-numeric or overflowing input gives defaultValue.
        /// </summary>
        public static int intVal(string s, int defaultValue = 0) { int ans; if (!int.TryParse(s, out ans)) { return defaultValue; } return ans; }

        public static bool not(bool x) { return !x; }

        public static bool compileLessToCss(string lessFileName) {


            string dirAndFile = exePath() + "less2css.bat";
            string devFile = exePath() + "dev\\less2css.bat";
           // A copy in the dev subfolder wins over the one beside the exe.
           string fullFile = firstExistingFile(new[] { devFile, dirAndFile });
            string file = fullFile == "" ? "less2css.bat" : fullFile; // last chance to find it in the PATH


           // ".css" is appended to the whole name: "site.less" becomes "site.less.css".
           string cssFile = lessFileName + ".css";

            DateTime lessTime = System.IO.File.GetLastWriteTime(lessFileName);
            // A missing file reports the earliest possible time. So a missing .css is always
            // compiled, and a missing .less never is.
            DateTime cssTime = System.IO.File.GetLastWriteTime(cssFile);
           // only if the *.less file is more recent than the *.css file, we need to recompile
            if (cssTime >= lessTime) { return false; }  // no need to compile!

            // characters the command interpreter would expand or use to break out of the quotes
            if (lessFileName.IndexOfAny(new[] { '"', '%' }) >= 0) { return false; }


            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = "cmd";
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;

            // "call" runs the batch file. "2>&1" is applied before "> nul:", so errors still reach
            // the original output while normal output is discarded.
            proc.StartInfo.Arguments = " /c call \"" + file + "\" \"" + lessFileName + "\" 2>&1 > nul:";

            proc.Start();
            proc.Dispose();
            // True means the compile was started, not that it finished.
            return true;
        }

        public static void alert(string s) { System.Windows.Forms.MessageBox.Show(s); }

        /// <summary>
        /// True unless the exe file name starts with "scriptonit.", ignoring case.
        /// </summary>
        public static bool selfExeRenamed() { return !(baseName(exeName()).ToLower().StartsWith("scriptonit.")); }

        public static string strBetween(string text, string from, string till) {
            // strBetween("a[b]c", "[", "]") gives "b". If from is missing, the result is "".
            cutPiece(ref text, from);
            return cutPiece(ref text, till);
        }


        public static string loadFile(string filename)
        {
            // A missing file and an empty file both give "".
            if (!System.IO.File.Exists(filename)) { return ""; }
            string reply = "";
            // sometimes the file read occasionally returns nothing. I suspect some write delay, or another reader ?
            // So, repeat the reading several times if that happens, and return that '"" is an error sign.
            for (int tries = 10; tries > 0; tries--)
            {
                reply = System.IO.File.ReadAllText(filename);
                if (""!=reply) { return reply; }
                // At most 10 reads with a 45 ms pause after each empty one, so about 450 ms before
                // giving up.
                System.Threading.Thread.Sleep(45);
            }
            return "";
        }

        public static void saveFile(string filename, string text)
        {
            System.IO.File.WriteAllText(filename, text);
        }

        public static void appendFile(string filename, string text) {
            System.IO.File.AppendAllText(filename, text);
        }

        // debug monitor messages - like OutputDebugString in windows it's almost impossible to use
        // while the executed app is a console one
        public static void dmon(string s)
        {
            // The first call in a process truncates the file and later calls append.
            if (dmonAppend) { System.IO.File.AppendAllText(@"d:\dev\debug\debug.txt", s + "\n"); }
            if (!dmonAppend) { System.IO.File.WriteAllText(@"d:\dev\debug\debug.txt", s + "\n"); }
            dmonAppend = true;
        }


    }
}
