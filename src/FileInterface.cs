/*
 * Gives COM clients file and directory access through thin wrappers over System.IO. Reads and
 * writes handle whole files as text, and existence checks return booleans. Listings come back as
 * one string with entries separated by "\n", so a client splits on that character to get an array.
 * Exceptions from the underlying calls are not caught here and reach the caller.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Scriptonit
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Scriptonit.Form1.file")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class FileInterface : jsInterface
    {
        public Form1 appform;
        public FileInterface(Form1 f) { appform = f; }

        public string methodNames() { return methodNamesOf(typeof(FileInterface)); }

        public string load(string path)
        {
            return System.IO.File.ReadAllText(path);
        }

        public void save(string path, string contents)
        {
            System.IO.File.WriteAllText(path, contents);
        }

        public void append(string path, string contents)
        {
            System.IO.File.AppendAllText(path, contents);
        }

        public void delete(string path) {
            System.IO.File.Delete(path);
        }
        
        public bool exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public bool pathExists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        /// <summary>
        /// CreateDirectory also makes any missing parent directories and does nothing if the
        /// directory already exists; the result rechecks existence.
        /// </summary>
        public bool mkdir(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            return pathExists(path);
        }

        /// <summary>
        /// Directory.Delete without the recursive flag throws on a non-empty directory, so only
        /// empty directories are removed here.
        /// </summary>
        public bool rmdir(string path)
        {
            System.IO.Directory.Delete(path);
            return !pathExists(path);
        }

        public string drives() {
            string[] list = System.IO.Directory.GetLogicalDrives();
            return String.Join("\n", list);
        }

        /// <summary>
        /// Each entry is the given path joined with a name matching the wildcard mask, with files
        /// and directories mixed; an empty directory yields "".
        /// </summary>
        public string list(string path, string mask = "*") {
            string[] list = System.IO.Directory.GetFileSystemEntries(path, mask);
            return String.Join("\n", list);
        }

        public string listDirs(string path, string mask = "*")
        {
            string[] list = System.IO.Directory.GetDirectories(path, mask);
            return String.Join("\n", list);
        }

        public string listFiles(string path, string mask = "*")
        {
            string[] list = System.IO.Directory.GetFiles(path, mask);
            return String.Join("\n", list);
        }

        /// <summary>
        /// Only files are reported: the FileInfo cast yields null for subdirectories, which are
        /// skipped. Each line is last-write time, tab, size in bytes, tab, name, newline; for
        /// example, a 12-byte a.txt gives its local time, then 12, then a.txt.
        /// </summary>
        public string listDetails(string path, string mask = "*")
        {
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(path);
            System.IO.FileSystemInfo[] files = di.GetFileSystemInfos(mask);
            string reply = "";
            for (int i=0;i<files.Length;i++)
            {
                System.IO.FileInfo fi = files[i] as System.IO.FileInfo;
                if (fi != null) {
                    reply += fi.LastWriteTime.ToString() + "\t" + fi.Length.ToString() + "\t" + fi.Name + "\n";
                }
            }
            return reply;
        }
    }
}
