// Stand-in for WMI (System.Management), whose searcher Mono leaves unimplemented: answers the one
// query the program makes, the processes whose parent is a given process id, from /proc.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        readonly string query;
        public ManagementObjectSearcher(string query) { this.query = query; }

        // "Select * From Win32_Process Where ParentProcessID=N"
        public ManagementObject[] Get()
        {
            int parent = int.Parse(Regex.Match(query, @"ParentProcessID=(\d+)", RegexOptions.IgnoreCase).Groups[1].Value);
            var found = new List<ManagementObject>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid)) { continue; }
                string stat;
                try { stat = File.ReadAllText(dir + "/stat"); } catch (IOException) { continue; }
                // pid (name) state ppid ...: the name may hold spaces and parentheses.
                string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                if (int.Parse(fields[1]) == parent) { found.Add(new ManagementObject(pid, parent)); }
            }
            return found.ToArray();
        }
    }

    public class ManagementObject
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public ManagementObject(int processId, int parentProcessId)
        {
            properties["ProcessID"] = processId;
            properties["ParentProcessID"] = parentProcessId;
        }

        public object this[string name] { get { return properties[name]; } }
    }
}
