/*
 * Hosts a local HTML project in a WinForms WebBrowser window and sets this form as the page's
 * ObjectForScripting, so script can call its public members. On load, a project folder holding
 * start.html is found and its includes are expanded into start.precompiled.html. Options from
 * options.txt are then applied to the window and the precompiled page is shown. A
 * FileSystemWatcher marks changed source files, and a 150 ms timer counts down to recompiling
 * .less files, re-precompiling and refreshing. The same timer moves text captured from cmd.exe
 * child processes into page callbacks. Static fields shared by the watcher, the timer and the
 * process threads connect these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Management;
using System.Collections.Concurrent;

namespace Scriptonit
{
  /// <summary>
  /// The COM attributes and the AutoDual class interface let the page's script reach this form's
  /// public methods and fields through window.external, once Form1_Load sets the form as
  /// ObjectForScripting.
  /// </summary>
  [ComVisible(true)]
  [ProgId("Scriptonit.Form1")]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class Form1 : Form
  {

    public static Dictionary<string, string> Options = new Dictionary<string, string>();
    /// <summary>
    /// Keys are the full paths of changed source files, recorded by the watcher; performCompiling
    /// walks these keys.
    /// </summary>
    public static Dictionary<string, bool> filesChanged = new Dictionary<string, bool>();
    /// <summary>
    /// Number of timer ticks left in a reload sequence. The watcher sets it to 5, and each tick
    /// lowers it by one: compiling runs at 4, precompiling at 3 and the refresh at 0.
    /// </summary>
    public static int reloadCountdown = 0;

    /// <summary>
    /// Allows one shell command at a time; it is checked and set under lockShellRun by both Run
    /// methods.
    /// </summary>
    public static bool commandRunning = false;
    /// <summary>
    /// Set by a long command's Exited handler on a worker thread, then read and cleared by the
    /// timer on the UI thread.
    /// </summary>
    public static bool signalEndOfProcess = false;
    /// <summary>
    /// Holds all output of the current long command; it is reset when a command starts and handed
    /// to shellFinisher at the end.
    /// </summary>
    public static string capturedText = "";

    public static bool projectLoaded=false;
    public static string manualTitle = "";

    /// <summary>
    /// Makes reading a browser value and optionally clearing it one step.
    /// </summary>
    public static object lockHandle = new object();
    /// <summary>
    /// Guards the commandRunning check-and-set, and every append to or swap of outputBuffer.
    /// </summary>
    private  object lockShellRun =new object();
    /// <summary>
    /// Output from the shell process thread waits here until the timer takes it; the constructor
    /// creates it before any command can run.
    /// </summary>
    public static System.Text.StringBuilder outputBuffer;
    public  Process shellProcess;

          public static string projectHome="";
          public static string projectStartFile="";
          /// <summary>
          /// Counts characters plus two per received line, not encoded bytes.
          /// </summary>
          public static int receivedBytes=0;
          /// <summary>
          /// Filled in Form1_Load only after a project has been found; exeArguments joins it with
          /// newlines.
          /// </summary>
          public static string[] sciArguments;
          public static string sciWorkingPath="";
          public static string sciProjectPath="";
          public static string sciExeFilePath="";
    
          /// <summary>
          /// The four script-facing helper objects are built in the constructor with this form
          /// passed in.
          /// </summary>
          public FileInterface file;
          public WindowInterface window;
          public ShellInterface shell;
          public AudioInterface audio;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ContextMenuStrip contextMenu;
    private System.Windows.Forms.ToolStripMenuItem cmReload;
    private System.Windows.Forms.ToolStripMenuItem cmAutoReload;
    public System.IO.FileSystemWatcher fileSystemWatcher1;
    private System.Windows.Forms.Timer ConsoleBufferTimer;
    private System.Diagnostics.Process LessCompilerProcess;
    public System.Windows.Forms.WebBrowser wb;
    private System.Windows.Forms.NotifyIcon notifyIcon1;
    private System.Windows.Forms.ToolStripMenuItem cmQuit;
    private System.Windows.Forms.ToolStripMenuItem cmShowShellCommands;
    /// <summary>
    /// A hidden text box whose text, loaded from resources, is shown as the page when no project is
    /// found.
    /// </summary>
    private System.Windows.Forms.TextBox zeroHTML;
    private System.ComponentModel.BackgroundWorker backgroundWorker1;

    /// <summary>
    /// Static helpers that load, precompile and reload the project in the single form held in
    /// appform.
    /// </summary>
    private class Project
        {
            /// <summary>
            /// Set in the Form1 constructor, so any helper that touches appform needs a constructed
            /// form first.
            /// </summary>
            internal static Form1 appform;
      /// <summary>
      /// Returns the folder of path + "app/start.html" when that file exists, and "" otherwise; an
      /// empty path means the exe path.
      /// </summary>
      public static String locate(string path="")
      {
    if (path==""){path=Tools.exePath();}
    string locatedfile=Tools.slashed(path)+"app/start.html";
    if (System.IO.File.Exists(locatedfile))
    {return Tools.dirName(locatedfile);}
     
else
{  return "";}
      } // public static String locate

      /// <summary>
      /// Takes a snapshot of the changed-file keys with ToArray, compiles only the ones whose
      /// extension is "less", and skips the others.
      /// </summary>
      public static void performCompiling()
      {
        foreach (string f in filesChanged.Keys.ToArray())
        {
          string fExt=Tools.fileExt(f);
          switch(fExt)
          {
          
           case "less":
           Tools.compileLessToCss(f);
           break; 

           default:
           continue;
          } // switch
        } // foreach
        // When the timer calls this at countdown 4, this step drops the count to 3, so the timer's
        // precompile check also passes in that same tick.
        reloadCountdown--;
      
      } // public static void performCompiling

      public static void reload()
      {
        appform.wb.Refresh();
      } // public static void reload

      /// <summary>
      /// Puts "Reloading ..." in the title and pauses the UI thread for 200 ms before refreshing,
      /// so the message gets a moment on screen.
      /// </summary>
      public static void fancyReload()
      { 
        appform.Text="Reloading ...";
        System.Threading.Thread.Sleep(200);
        reload();
      } // public static void fancyReload

      /// <summary>
      /// The order matters here. The page is precompiled before it is opened, options are loaded
      /// before applyStartupOptions reads them, and projectLoaded is set only afterwards. Moves and
      /// resizes made while options are applied are therefore not saved by SaveWindowPosition.
      /// </summary>
      public static void run(string path)
      {
  appform.Text = "...........";
  path=Tools.slashed(path);
  string htmlFile=path+"start.html";
  string precompiledHtmlFile=path+"start.precompiled.html";
  precompile(htmlFile,precompiledHtmlFile);
  
  // Trailing separators are trimmed from the path given to the watcher.
  appform.fileSystemWatcher1.Path = path.TrimEnd('\\', '/') ;
  Tools.loadOptionsFrom(path+"options.txt");
  appform.applyStartupOptions();
  projectLoaded = true;
  Form1.projectHome = path;
  Form1.projectStartFile = precompiledHtmlFile;

  sciWorkingPath=Tools.slashed(System.IO.Directory.GetCurrentDirectory());
  sciExeFilePath=Tools.slashed(Tools.exePath());
  sciProjectPath=Tools.slashed(path);
 
   // The browser opens the generated file, not start.html, so included files appear already
   // inlined.
   appform.wb.Navigate(precompiledHtmlFile);
      } // public static void run
 

      /// <summary>
      /// Include paths are resolved against the folder of the source file, and the result is
      /// written to the target file.
      /// </summary>
      public static void precompile(string from, string into)
      {
        string contents = Tools.loadFile(from);

        contents=performInclusions(contents,from);
  
        Tools.saveFile(into,contents);
      } // public static void precompile

      /// <summary>
      /// Relies on sciProjectPath, which run sets; the timer uses this to rebuild the page after a
      /// change.
      /// </summary>
      public static void precompileMainHTML()
      {
        string from=Tools.slashed(Form1.sciProjectPath)+"start.html";
        string into=Tools.slashed(Form1.sciProjectPath)+"start.precompiled.html";
        precompile(from,into);
      }

      /// <summary>
      /// Splits text at each "&lt;include " marker. Text before the first marker is kept. For each
      /// marker, the tag body up to "&gt;" is read, the named file is inserted, and the text up to
      /// the next marker is appended.
      /// </summary>
      public static string performInclusions(string text, string hostFile, int depthLimit=16)
      {
        string modifiedText = "";
        string line;
        string included;
        string remaining;
        string hostPath, ext;
        string includedFile;
        string includedExt;
        string targetExt;
         hostPath=Tools.dirName(hostFile);
        
        ext=Tools.fileExt(hostFile);
       // A host file with no extension is treated as HTML, which decides how its includes are
       // wrapped.
       if (ext=="")
       {
         ext="html";
       }

      // Text nested deeper than 16 levels comes back unchanged with its include tags still in it;
      // this also stops files that include each other.
      if (depthLimit <= 0) {return text;}
     
    
      modifiedText = Tools.cutPiece(ref text, "<include ");

      while (text.Length > 0)
      {
        line = Tools.cutPiece(ref text, ">");
        line = Tools.trim(line);
        remaining = Tools.cutPiece(ref text, "<include ");

        includedFile = "";
        // A quoted file="..." value is tried first; an unquoted file=... value ending at a space
        // is the fallback.
        if (includedFile=="") {includedFile=Tools.strBetween(line,"file=\"","\"");}
        if (includedFile=="") {includedFile=Tools.strBetween(line,"file="," ");}
        if (includedFile != "")
        {
        includedExt=Tools.fileExt(includedFile);
        // The include path is relative to the host file's folder, and forward slashes become
        // backslashes.
        includedFile=Tools.slashed(hostPath)+includedFile;
        includedFile=includedFile.Replace('/', '\\');
        included=Tools.loadFile(includedFile);
        // The included file is expanded as its own host, so its nested includes resolve from its
        // own folder and wrap by its own extension.
        included = performInclusions(included, includedFile, depthLimit-1);

       
        // Builds a key such as "js --> html" from the included file's extension and the host's
        // extension.
        targetExt=  includedExt + " --> "+ ext;
        
      switch(targetExt)
        {
          case "js --> html":
          {
          included="<script>\n"+included+"\n</script>";
          break;
          } // case js-->html

          case "css --> html":
          {
          included="<style>\n"+included+"\n</style>";
          break;
          } // case css-->html

          case "css --> css":
          {
          included="*/\n"+included+"\n/*";
          break;
          } // case css-->css

          case "css --> js":
          {
          break;
          } // case css-->js

          default:
          {
          break;
          } // case default
        } // switch
        
        // Combinations without a case, including css inside js, are inserted as plain text.
        modifiedText+=included;
        } // if (includedFile != "")
          // Text after the tag is appended even when no file attribute was found, so such a tag is
          // dropped.
          modifiedText += remaining;

      }


      return modifiedText;
      } // performInclusions
  

        } // Project class

      

    /// <summary>
    /// InitializeComponent runs first so wb and the timer exist. appform is then set for the
    /// Project helpers, and outputBuffer is created before any timer tick swaps it.
    /// </summary>
    public Form1()
    {
        InitializeComponent();
        Project.appform=this;
        outputBuffer = new System.Text.StringBuilder(); 
        
            file   = new FileInterface(this);
          window   = new WindowInterface(this);
           shell   =  new ShellInterface(this);
           audio   =  new AudioInterface(this);
    }

     public string workingPath()
     {
       return sciWorkingPath;
     } // public string workingPath

     public string projectPath()
     {
       return sciProjectPath;
     } // public string projectPath

     public string exeFilePath()
     {
       return sciExeFilePath;
     } // public string exeFilePath

     public string  exeArguments()
     {
       return String.Join("\n", sciArguments);
     } // public string exeArguments

     public void  setWindowTitle(string s)
     {
       this.Text=s;
     } // public void setWindowTitle


    /// <summary>
    /// KeyPreview is on, so the form sees keys first; KeyData text for Ctrl+Q reads "Q, Control".
    /// </summary>
    private void Form1_KeyDown(object sender, KeyEventArgs e)
    {
      String keycode=e.KeyData.ToString();

      switch(keycode)
      {
      case "Return":
      {
        return;
      }
      case "Escape":
      {
        Close();
        return;
      }
      case "Q, Control":
      {
      e.Handled=true;
        this.Text="Control Q pressed";
      return;
      }
      }
    } // Form1_KeyDown

    /// <summary>
    /// Takes the separator first and the text second, the reverse of Regex.Split's argument order.
    /// </summary>
    public static string[] rxSplit(string rxSep,string text)
    {
      return  System.Text.RegularExpressions.Regex.Split(text, rxSep);
    }

    public static string joinLinesOf(string[] pieces)
    {
      return string.Join("\n",pieces);
    }

    private void refreshTitle()
    {
      string title=wb.DocumentTitle;
      if (this.Text!=title) {this.Text=title;}
    } // private void refreshTitle

    /// <summary>
    /// Date and time use the current culture's short formats.
    /// </summary>
    private string YmdHis()
    {
      DateTime now=DateTime.Now;
      return now.ToShortDateString()+" "+now.ToShortTimeString();
    } // private string YmdHis


        /// <summary>
        /// Both first branches search under the exe folder, because locate replaces an empty path
        /// with the exe path.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            String projectPath = "";

            if (Tools.selfExeRenamed()) {
                projectPath=Project.locate("");
            }
            else {
                projectPath=Project.locate(Tools.exePath());
            }

            // When the first argument equals this fixed token, the second argument names the
            // folder to search instead.
            if (Program.Arguments.ElementAtOrDefault(0) == "akira_2bd27231fa28") {
                projectPath = Program.Arguments.ElementAtOrDefault(1);
                projectPath = Project.locate(projectPath);
            }
            projectPath = Tools.slashed(projectPath);

            // Without start.html the built-in page is shown and loading stops. ObjectForScripting
            // is not set and projectLoaded stays false, so the window position is never saved.
            if (!Tools.fileExists(projectPath+"start.html"))
            {
                String exampleHTML = zeroHTML.Text;                
                Text = "Welcome to Scriptonit!";               
                wb.DocumentText = exampleHTML;

                return;
            }

            sciArguments = System.Environment.GetCommandLineArgs();
            String icoPath =  projectPath+ "app.ico"; 
            if (Tools.fileExists(icoPath))
            {
                Icon = new System.Drawing.Icon(icoPath);
            }

            this.Text="..........";
            // Set before Project.run navigates, so the page's script can reach this form from its
            // first load.
            wb.ObjectForScripting = this;
            Project.run(projectPath);

        } // Form1_Load

        /// <summary>
        /// SaveWindowPosition itself skips saving before load and in the minimized or maximized
        /// states.
        /// </summary>
        private void Form1_Move(object sender, EventArgs e)
        {
            SaveWindowPosition();

        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            SaveWindowPosition();
        }

/// <summary>
/// Accepts "800x600" or "800,600": "x" becomes ",", the first part is the width and the rest the
/// height. A value that is zero or does not parse leaves that dimension as it is.
/// </summary>
private void setWindowDimensionsByString(string s)
{
  s= s.Replace("x",",");
 string widthStr=Tools.cutWord(ref s, ",").Trim();
 string heightStr=s;
 heightStr=heightStr.Trim();
        int w=Tools.intVal(widthStr,0);
        int h=Tools.intVal(heightStr,0);

        if (w>0) {this.Width=w;}
        if (h>0) {this.Height=h;}
} // private void setWindowDimensionsByString

        private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            

        } // private void clearLogToolStripMenuItem_Click

/// <summary>
/// Upper-cases the first letter so "none" matches the enum name None; an unknown name falls back to
/// Sizable. applyStartupOptions only calls this with a non-empty value.
/// </summary>
public void setBorderStyle(string x)
{
  x=x.Substring(0,1).ToUpper()+x.Substring(1);

FormBorderStyle style=FormBorderStyle.Sizable;
  try
  {
    style=(FormBorderStyle) Enum.Parse(typeof(FormBorderStyle), x);
  } 
  catch(Exception) 
  { 
          style=FormBorderStyle.Sizable;
  }
      FormBorderStyle=style;
} // public void setBorderStyle

     /// <summary>
     /// Parses the size the same way as setWindowDimensionsByString, and sets the limit only when
     /// the width is positive.
     /// </summary>
     void setWindowConstraintsByString(string minOrMax, string s)
     {
       s= s.Replace("x",",");
       string widthStr=Tools.cutWord(ref s, ",");
       widthStr=widthStr.Trim();
       string heightStr=s;
       heightStr=heightStr.Trim();
        int w=Tools.intVal(widthStr,0);
        int h=Tools.intVal(heightStr,0);
        switch(minOrMax)
        {
       case "min":
       if (w>0) {this.MinimumSize=new System.Drawing.Size(w,h);}
       break;

       case "max":
       if (w>0) {this.MaximumSize=new System.Drawing.Size(w,h);}
       break;
        }

     } // void setWindowConstraintsByString

/// <summary>
/// Accepts "100,50" or "100x50"; a left or top of zero or less is ignored.
/// </summary>
private void setWindowPositionByString(string s)
{
  s= s.Replace("x",",");
 string leftStr=Tools.cutWord(ref s, ",").Trim();
 string topStr=s;
 topStr=topStr.Trim();
        int left=Tools.intVal(leftStr,0);
        int top=Tools.intVal(topStr,0);
        if (left>0) {this.Left=left;}
        if (top>0) {this.Top=top;}
} // private void setWindowPositionByString

/// <summary>
/// Any exception, such as no document loaded yet, becomes null for the caller.
/// </summary>
private HtmlElement byid(string id)
{
  try
  {
    return wb.Document.GetElementById(id);
  }
  catch
  {
    return null;
  }
} // private HtmlElement byid

/// <summary>
/// Raising onChange lets page script that listens for changes react to a value pushed from here.
/// </summary>
private void passValueToBrowser(string id, string value)
{
  HtmlElement element=byid(id);
  if (element==null) {return;}
  element.SetAttribute("value",value);
  element.RaiseEvent("onChange");
} // private void passValueToBrowser

/// <summary>
/// Returns "" when the element is missing; otherwise reads its value attribute, clearing it when
/// asked.
/// </summary>
private string readValueFromBrowser(string id, bool deleteAfterRead=false)
{
  HtmlElement element=byid(id);
  if (element==null) {return "";}
  string value;
  lock (lockHandle)
  {
    value=element.GetAttribute("value");
    if (deleteAfterRead) {element.SetAttribute("value","");}
  }
  return value;
} // private string readValueFromBrowser

/// <summary>
/// cmdString is "name path". The file's contents, or "" when the file is missing, go to the page
/// callback with the name as the method.
/// </summary>
private void LoadFileToVariable(string cmdString)
{
  string rest=cmdString;
  string variableName=Tools.cutWord(ref rest, " ");
  string fileName=rest.Replace('/', '\\');
  string contents="";
  if (System.IO.File.Exists(fileName)) {contents=Tools.loadFile(fileName);}
  else {contents="";}
  jsCallback(variableName,contents);
} // private void LoadFileToVariable

/// <summary>
/// Saves the value attribute of the element whose id is the first word; write errors are swallowed.
/// </summary>
private void SaveVariableToFile(string cmdString)
{
  string rest=cmdString;
  string variableName=Tools.cutWord(ref rest, " ");
  string fileName=rest.Replace('/', '\\');
  string contents=readValueFromBrowser(variableName,false);
  try
  {
    System.IO.File.WriteAllText(fileName,contents);
  }
  catch {}
} // private void SaveVariableToFile

/// <summary>
/// The page must define a global Scriptonit__Callback(method, data) function; every notification
/// from this form passes through it.
/// </summary>
private void jsCallback(string method, string data="")
{
  wb.Document.InvokeScript("Scriptonit__Callback", new object[]{method, data});
} // private void jsCallback

/// <summary>
/// Alt+F4 closes unless "Disable Alt+F4" is yes, and Escape closes only when "Close on ESC" is yes.
/// Every other key is sent to the page as its KeyData text, such as "F4, Alt".
/// </summary>
private void wb_PreviewKeyDown_1(object sender, PreviewKeyDownEventArgs e)
{
  string keycode=e.KeyData.ToString();
  if  (!Tools.meansYes(Tools.option("Disable Alt+F4","")))   
  {
  if (keycode=="F4, Alt") 
  { 
   Form.ActiveForm.Close();
   return;
  }
  }
 if (Tools.meansYes(Tools.option("Close on ESC","")))   
  {
  if (keycode=="Escape") 
  { 
   Form.ActiveForm.Close();
   return;
  }
}



  jsCallback("browserKeyDown",keycode);
}

        private void button1_Click(object sender, EventArgs e)
        {
       


        }

        /// <summary>
        /// Only URLs that start with the exe folder's or the project folder's URI (case-insensitive)
        /// may load; every other navigation is cancelled.
        /// </summary>
        private void wb_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
string url=e.Url.AbsoluteUri;
string thisPath=new System.Uri(Tools.exePath()).AbsoluteUri;
string urlLower=url.ToLower();
thisPath=thisPath.ToLower();
if (urlLower.StartsWith(thisPath))
{return;}
// The project folder is only allowed once run has set sciProjectPath.
if (sciProjectPath!="" && urlLower.StartsWith(new System.Uri(sciProjectPath).AbsoluteUri.ToLower()))
{return;}
e.Cancel = true;
        }

/// <summary>
/// Sends a text command to the Windows MCI through the ANSI entry point; the returned int is the
/// MCI error code, where 0 means success.
/// </summary>
[DllImport("winmm.dll", EntryPoint="mciSendStringA", CharSet=CharSet.Ansi, ExactSpelling=true, SetLastError=true)]
public static extern int mciCommand (string lpstrCommand, string lpstrReturnString = "", int uReturnLength = 0, int hwndCallback = 0);


/// <summary>
/// Saves only normal-state bounds of a loaded project, and sets WindowRemember so
/// applyStartupOptions will use them on the next start.
/// </summary>
private void SaveWindowPosition()
{
if (!Form1.projectLoaded) {return;}
if (Form.ActiveForm==null) {return;}
if (Form.ActiveForm.WindowState==FormWindowState.Minimized) {return;}
if (Form.ActiveForm.WindowState==FormWindowState.Maximized) {return;}


Scriptonit.Properties.Settings st = Scriptonit.Properties.Settings.Default;

    st["WindowLeft"]=Left;
    st["WindowTop"]=Top;
    st["WindowWidth"]=Width;
    st["WindowHeight"]=Height;
    st["WindowRemember"]=true;
    st.Save();

} // private void SaveWindowPosition


/// <summary>
/// Initial size, border, position and size limits come from options first. Remembered settings then
/// override size and position when their options say yes. The window is centered only when no
/// position was applied. Browser features off by default can only be turned on here.
/// </summary>
void applyStartupOptions()
{
bool setStartPositionManual=true;
string s=Tools.option("Initial window size","");
      if ("" != s) {  setWindowDimensionsByString(s);}
              s=Tools.option("Initial border style","");
      if ("" != s) {  setBorderStyle(s);}
               s=Tools.option("Initial window position","");
     if ("" != s) {  setWindowPositionByString(s); setStartPositionManual=false;}

     s=Tools.option("Maximum window size","");
      if ("" != s) {  setWindowConstraintsByString("max",s);}
      s=Tools.option("Minimum window size","");
      if ("" != s) {  setWindowConstraintsByString("min",s);}

Scriptonit.Properties.Settings st = Scriptonit.Properties.Settings.Default;
      if (st.WindowRemember)
      {
           
           if (Tools.meansYes(Tools.option("Remember window size","")))
           {
             Width=st.WindowWidth;
             Height=st.WindowHeight;
           }
           if (Tools.meansYes(Tools.option("Remember window position","")))
           {
             StartPosition=FormStartPosition.Manual;
             int left=st.WindowLeft;
             int top=st.WindowTop;
             SetDesktopLocation(left,top);
             setStartPositionManual=false;
           }
      }
          if (setStartPositionManual) {CenterToScreen();}
            if (Tools.meansYes(Tools.option("Always on top","")))
            { TopMost=true;}

            if (Tools.meansYes(Tools.option("Break on script errors","")))
            { wb.ScriptErrorsSuppressed=false;}
            
            if (Tools.meansYes(Tools.option("Use web browser context menu","")))
            { wb.IsWebBrowserContextMenuEnabled=true;}
            if (Tools.meansYes(Tools.option("Use web browser hotkeys","")))
            { wb.WebBrowserShortcutsEnabled=true;}
         
           
} // void applyStartupOptions


        void debugNote(string s)
{

}
    /// <summary>
    /// Unticking Auto-reload stops watcher events, so no new reload countdown starts.
    /// </summary>
    private void autoreloadToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
    {
        fileSystemWatcher1.EnableRaisingEvents = cmAutoReload.Checked;
    }

    /// <summary>
    /// SynchronizingObject makes this run on the UI thread, the same thread as the timer, so
    /// filesChanged and reloadCountdown need no lock. A save during a countdown restarts it from 5.
    /// </summary>
    private void fileSystemWatcher1_Changed(object sender, FileSystemEventArgs e)
    {
      string thisFile = e.FullPath;
      bool needsReload = false;

      if (thisFile.EndsWith(".html")) {needsReload=true;}
      if (thisFile.EndsWith(".js"))   {needsReload=true;}
      if (thisFile.EndsWith(".css"))  {needsReload=true;}
      if (thisFile.EndsWith(".less"))  {needsReload=true;}
      // Excluded because precompile writes this file itself, and a change to it would start the
      // countdown again.
      if (thisFile.EndsWith(".precompiled.html"))  {needsReload=false;}

      if (!needsReload) {return;}

      filesChanged[thisFile]=true;
      reloadCountdown=5;
    }

private void wb_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
{

}

    /// <summary>
    /// The menu is suppressed only when the option plainly means no; an unset option keeps it.
    /// </summary>
    private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
    {
      if (Tools.meansNo(Tools.option("Use Scriptonit context menu",""))) {e.Cancel=true;}
    }

    private void reloadToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Project.fancyReload();
    }

    /// <summary>
    /// Runs on the UI thread every 150 ms. It sends new shell output to the page, reports the end
    /// of a command, and advances the reload countdown.
    /// </summary>
    private void ConsoleBufferTimer_Tick(object sender, EventArgs e)
    {

      string bufferedHere="";

      System.Text.StringBuilder localBuffer=new System.Text.StringBuilder();
      // Swap the shared buffer for a fresh empty one, so text appended by the output thread after
      // this point goes into the new buffer while this tick drains the old one. The lock waits for
      // an append that has already taken the old buffer.
      lock (lockShellRun) { outputBuffer = System.Threading.Interlocked.Exchange (ref localBuffer, outputBuffer) ; }


      
      try
      {
      bufferedHere =  localBuffer.ToString();
      } // try
      catch { bufferedHere="";}

      // The old buffer is no longer shared after the swap, so it can be emptied here without a
      // lock.
      localBuffer.Clear() ;

      localBuffer =  null ;


      int receivedNow = bufferedHere.Length;
    
      if (receivedNow > 0)
      {
        debugNote(string.Format(" - received {0} bytes",receivedNow));
        capturedText+=bufferedHere;
       jsCallback("shellReceiver",bufferedHere);   
      }
      else
      {
// The finisher is reported only on a tick that found no new text, so output collected before it
// was delivered first.
if (signalEndOfProcess)
        {
          debugNote("Shell process ended");
          debugNote("Total: "+receivedBytes.ToString()+" bytes");

          signalEndOfProcess=false;
          
          shell.cmdState=0;
          jsCallback("shellFinisher",capturedText);
        }     
      }

      if (reloadCountdown > 0) {
        reloadCountdown--;
        // The dot count is 10 minus the countdown, so at countdown 4 the title shows six dots.
        Text="Reacting on changes"+" "+new string('.',10-reloadCountdown);
        if (reloadCountdown==4) {  
          Project.performCompiling();
        } // if
        if (reloadCountdown==3) { 
          Project.precompileMainHTML();
        } // if
        if (reloadCountdown==0) { 
          Project.fancyReload();
        } // if
      }
    }

    /// <summary>
    /// Returns false at once if a command is already running. Otherwise it starts %COMSPEC% /c cmd
    /// with no window and returns without waiting. The timer later sends output through
    /// shellReceiver and the full text through shellFinisher.
    /// </summary>
    public bool RunShellCommand(string cmd)
    {
        bool localCommandRunning = true;

      lock (lockShellRun)
      {
         if (commandRunning) {localCommandRunning=false;}
         if (localCommandRunning) {commandRunning =true;}
      }

      if (!localCommandRunning) {return false;}

      string localComSpec=Environment.GetEnvironmentVariable("comspec");
      shellProcess = new Process();
      
      shellProcess.StartInfo.CreateNoWindow=true;
      shellProcess.StartInfo.UseShellExecute=false;
      
      shellProcess.StartInfo.RedirectStandardInput=true;
      shellProcess.StartInfo.RedirectStandardOutput=true;
      shellProcess.StartInfo.RedirectStandardError=true;
      shellProcess.StartInfo.StandardOutputEncoding=System.Text.Encoding.UTF8;


      shellProcess.StartInfo.Arguments="/c "+cmd;
      shellProcess.StartInfo.FileName=localComSpec;
// Standard error is read below, but no handler here adds its lines to outputBuffer.
receivedBytes=0;

      shellProcess.EnableRaisingEvents=true;
      shellProcess.OutputDataReceived+=
          new DataReceivedEventHandler((sender,e) =>
           {
           string got = e.Data;
           // Null or empty lines, including blank output lines, are not buffered.
           if (!string.IsNullOrEmpty(got))
             {  lock (lockShellRun) { outputBuffer.Append(got+"\r\n"); }
                receivedBytes+=got.Length+2;
             }
              } // temporary function
            );

      // EnableRaisingEvents must be set for this to fire. The handler frees the command slot and
      // leaves the final report to the timer.
      shellProcess.Exited+=
      new EventHandler((sender,e)=>

      {commandRunning=false;
                             signalEndOfProcess=true;
                            } // temporary function
      
      );

       if (cmShowShellCommands.Checked) { Tools.alert("Shell command:\n"+cmd);}

      // Reset before Start, so a flag left over from an earlier command cannot end this one early.
      signalEndOfProcess=false;
      capturedText="";
      shellProcess.Start();

      shellProcess.BeginOutputReadLine();
      shellProcess.BeginErrorReadLine();
      debugNote("Shell process started");
      return true;

  
    } // RunShellCommand
  
  /// <summary>
  /// Runs cmd synchronously and blocks the caller until it exits. It returns "" when busy, which
  /// looks the same as empty output. Standard output is read to the end before WaitForExit.
  /// </summary>
  public string RunShortShellCommand(string cmd)
  {
  bool localCommandRunning = true;

      lock (lockShellRun)
      {
         if (commandRunning) {localCommandRunning=false;}
         if (localCommandRunning) {commandRunning =true;}
      }

      if (!localCommandRunning) {return "";}

string localComSpec=Environment.GetEnvironmentVariable("comspec");

      Process shellProcess = new Process();

      shellProcess.StartInfo.CreateNoWindow=true;
      shellProcess.StartInfo.UseShellExecute=false;

      shellProcess.StartInfo.RedirectStandardOutput=true;
      shellProcess.StartInfo.RedirectStandardError=true;
      
      shellProcess.StartInfo.Arguments="/c "+cmd;
      shellProcess.StartInfo.FileName=localComSpec;
      shellProcess.StartInfo.StandardOutputEncoding=System.Text.Encoding.UTF8;




// Shows the arguments in an alert whenever they contain that substring.
if (shellProcess.StartInfo.Arguments.Contains("lame.")) {Tools.alert(shellProcess.StartInfo.Arguments);}

      // These resets also discard text captured by an earlier long command.
      signalEndOfProcess=false;
      capturedText="";
      shellProcess.Start();
      shellProcess.BeginErrorReadLine();
      
      string foundOutgoing = shellProcess.StandardOutput.ReadToEnd();
      shellProcess.WaitForExit();
      shellProcess.Dispose();
      commandRunning=false;
      return foundOutgoing;
  }


    /// <summary>
    /// Uses KeyCode, so modifiers are ignored, and "Close on ESC" is read with "yes" as its
    /// default.
    /// </summary>
    private void wb_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      string keycode=e.KeyCode.ToString();
      switch (keycode)
      {
             case "Return":
             {return;}
             case "Escape":
             {
             if (Tools.meansYes(Tools.option("Close on ESC","yes")))
             {Close();}
             break;
             }
      } // switch
    }

    private void showDebugBoxToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
    {
      
    }

    private void textBox1_TextChanged(object sender, EventArgs e)
    {

    }


private void toolStripMenuItem1_Click(object sender, EventArgs e)
{

}



private void quitToolStripMenuItem_Click(object sender, EventArgs e)
{
  Form.ActiveForm.Close();
}


#region debug box

void wb_FileDownload(object sender,EventArgs e)
{
} // void


#endregion debug box

    /// <summary>
    /// Disposes the components container, which owns the context menu, the timer and the notify
    /// icon.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets the defaults that other methods rely on: the timer is enabled at 150 ms, and the
    /// watcher reports LastWrite events in subfolders on this form's thread. KeyPreview is on, and
    /// browser script errors, its context menu and its shortcuts start off.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
      this.wb = new System.Windows.Forms.WebBrowser();
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.cmReload = new System.Windows.Forms.ToolStripMenuItem();
      this.cmAutoReload = new System.Windows.Forms.ToolStripMenuItem();
      this.cmShowShellCommands = new System.Windows.Forms.ToolStripMenuItem();
      this.cmQuit = new System.Windows.Forms.ToolStripMenuItem();
      this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
      this.ConsoleBufferTimer = new System.Windows.Forms.Timer(this.components);
      this.LessCompilerProcess = new System.Diagnostics.Process();
      this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
      this.zeroHTML = new System.Windows.Forms.TextBox();
      this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
      this.contextMenu.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
      this.SuspendLayout();
      // 
      // wb
      // 
      this.wb.CausesValidation = false;
      this.wb.ContextMenuStrip = this.contextMenu;
      this.wb.Dock = System.Windows.Forms.DockStyle.Fill;
      this.wb.IsWebBrowserContextMenuEnabled = false;
      this.wb.Location = new System.Drawing.Point(0, 0);
      this.wb.MinimumSize = new System.Drawing.Size(20, 20);
      this.wb.Name = "wb";
      this.wb.ScriptErrorsSuppressed = true;
      this.wb.Size = new System.Drawing.Size(1031, 561);
      this.wb.TabIndex = 0;
      this.wb.Url = new System.Uri("", System.UriKind.Relative);
      this.wb.WebBrowserShortcutsEnabled = false;
      this.wb.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.wb_DocumentCompleted);
      this.wb.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.wb_Navigating);
      this.wb.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.wb_PreviewKeyDown_1);
      // 
      // contextMenu
      // 
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.cmReload,
        this.cmAutoReload,
        this.cmShowShellCommands,
        this.cmQuit});
      this.contextMenu.Name = "contextMenuStrip1";
      this.contextMenu.Size = new System.Drawing.Size(194, 92);
      this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
      // 
      // cmReload
      // 
      this.cmReload.Name = "cmReload";
      this.cmReload.ShowShortcutKeys = false;
      this.cmReload.Size = new System.Drawing.Size(193, 22);
      this.cmReload.Text = "Reload";
      this.cmReload.Click += new System.EventHandler(this.reloadToolStripMenuItem_Click);
      // 
      // cmAutoReload
      // 
      this.cmAutoReload.Checked = true;
      this.cmAutoReload.CheckOnClick = true;
      this.cmAutoReload.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cmAutoReload.Name = "cmAutoReload";
      this.cmAutoReload.Size = new System.Drawing.Size(193, 22);
      this.cmAutoReload.Text = "Auto-reload";
      this.cmAutoReload.CheckedChanged += new System.EventHandler(this.autoreloadToolStripMenuItem_CheckedChanged);
      // 
      // cmShowShellCommands
      // 
      this.cmShowShellCommands.CheckOnClick = true;
      this.cmShowShellCommands.Name = "cmShowShellCommands";
      this.cmShowShellCommands.Size = new System.Drawing.Size(193, 22);
      this.cmShowShellCommands.Text = "Show shell commands";
      this.cmShowShellCommands.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
      // 
      // cmQuit
      // 
      this.cmQuit.Name = "cmQuit";
      this.cmQuit.Size = new System.Drawing.Size(193, 22);
      this.cmQuit.Text = "Quit";
      this.cmQuit.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
      // 
      // fileSystemWatcher1
      // 
      this.fileSystemWatcher1.EnableRaisingEvents = true;
      this.fileSystemWatcher1.IncludeSubdirectories = true;
      this.fileSystemWatcher1.NotifyFilter = System.IO.NotifyFilters.LastWrite;
      this.fileSystemWatcher1.SynchronizingObject = this;
      this.fileSystemWatcher1.Changed += new System.IO.FileSystemEventHandler(this.fileSystemWatcher1_Changed);
      // 
      // ConsoleBufferTimer
      // 
      this.ConsoleBufferTimer.Enabled = true;
      this.ConsoleBufferTimer.Interval = 150;
      this.ConsoleBufferTimer.Tick += new System.EventHandler(this.ConsoleBufferTimer_Tick);
      // 
      // LessCompilerProcess
      // 
      this.LessCompilerProcess.StartInfo.CreateNoWindow = true;
      this.LessCompilerProcess.StartInfo.Domain = "";
      this.LessCompilerProcess.StartInfo.LoadUserProfile = false;
      this.LessCompilerProcess.StartInfo.Password = null;
      this.LessCompilerProcess.StartInfo.StandardErrorEncoding = null;
      this.LessCompilerProcess.StartInfo.StandardOutputEncoding = null;
      this.LessCompilerProcess.StartInfo.UserName = "";
      this.LessCompilerProcess.StartInfo.UseShellExecute = false;
      this.LessCompilerProcess.SynchronizingObject = this;
      // 
      // notifyIcon1
      // 
      this.notifyIcon1.Text = "notifyIcon1";
      this.notifyIcon1.Visible = true;
      // 
      // zeroHTML
      // 
      this.zeroHTML.BackColor = System.Drawing.Color.Black;
      this.zeroHTML.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.zeroHTML.ForeColor = System.Drawing.Color.YellowGreen;
      this.zeroHTML.Location = new System.Drawing.Point(232, 107);
      this.zeroHTML.Multiline = true;
      this.zeroHTML.Name = "zeroHTML";
      this.zeroHTML.Size = new System.Drawing.Size(799, 454);
      this.zeroHTML.TabIndex = 1;
      this.zeroHTML.Text = resources.GetString("zeroHTML.Text");
      this.zeroHTML.Visible = false;
      this.zeroHTML.WordWrap = false;
      this.zeroHTML.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
      // 
      // Form1
      // 
      this.AllowDrop = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(1031, 561);
      this.Controls.Add(this.zeroHTML);
      this.Controls.Add(this.wb);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.Name = "Form1";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Loading ...";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
      this.Move += new System.EventHandler(this.Form1_Move);
      this.Resize += new System.EventHandler(this.Form1_Resize);
      this.contextMenu.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

  }  // public class Form1

      /// <summary>
      /// A COM-visible base class whose protected helper can list members for script.
      /// </summary>
      [ComVisible(true)]
      [ProgId("Scriptonit.Form1.jsInterface")]
      [ClassInterface(ClassInterfaceType.AutoDual)]
      public class jsInterface
      {
        /// <summary>
        /// Returns the public method names of a type, newline-separated, each once even when
        /// overloaded. Names also found on System.Object are left out, so a ToString override is
        /// dropped, and property accessors appear as names such as get_Volume.
        /// </summary>
        protected  string methodNamesOf(Type myClassType)
      {
      string answer="";
        Dictionary<string, bool> method_names = new Dictionary<string, bool>();

      // GetMethods() returns public instance and static methods, inherited ones included.
      MethodInfo[] my_methods = myClassType.GetMethods();
      MethodInfo[] protoObj_methods = (typeof(object)).GetMethods();

      foreach (MethodInfo m in my_methods) { method_names[m.Name] =true;  }
      foreach (MethodInfo m in protoObj_methods) { method_names[m.Name] =false;  }


      foreach (string k in method_names.Keys.ToArray())
      { if (method_names[k]) {answer+=k+"\n";}}


return answer;
      } // protected string methodNamesOf

  } // public class jsInterface
}  // namespace Scriptonit
