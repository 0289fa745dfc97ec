// Stand-in for the browser engine (Internet Explorer on Windows), which this machine lacks. Mono's
// WebBrowser control loads it when MONO_BROWSER_ENGINE=webkit. It reads the page, runs its <script>
// blocks in Jint with `window` as the global object and `window.external` the control's
// ObjectForScripting, and calls the page's functions by name for HtmlDocument.InvokeScript. No DOM,
// no layout, no drawing; navigation is never cancelled. Members the control does not need are empty.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Jint;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

#pragma warning disable 67

namespace Mono.WebKit
{
    /// <summary>
    /// Page scripts here can reach only `window`, `window.external` and plain Jint; browser objects
    /// such as `document` or `alert` are not defined. In Internet Explorer they are built in, so
    /// script using them fails here and Run prints the error.
    /// </summary>
    public class WebBrowser : IWebBrowser, INavigation
    {
        Control control;
        Engine engine;
        Page page;
        string url = "";

        public WebBrowser() { page = new Page(this); }

        public bool Load(IntPtr handle, int width, int height)
        {
            control = Control.FromHandle(handle);
            return true;
        }

        public void Go(string url) { Go(url, LoadFlags.None); }

        public void Go(string url, LoadFlags flags)
        {
            if (String.IsNullOrEmpty(url)) { return; }
            this.url = url;
            // Only file: URLs are turned into local paths; any other address, such as an http one,
            // is handed to File.ReadAllText and fails, where a browser engine would fetch it over
            // the network.
            string path = url.StartsWith("file:") ? new Uri(url).LocalPath : url;
            Open(File.ReadAllText(path), url);
        }

        public void Reload() { Reload(ReloadOption.None); }

        public void Reload(ReloadOption option) { Go(url); }

        // Loads a page: raises the load events around running its scripts, as an engine does.
        internal void Open(string html, string url)
        {
            Console.WriteLine("page: " + url);
            LoadStarted?.Invoke(this, new LoadStartedEventArgs(url, ""));
            page.html = html;
            page.Title = Regex.Match(html, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
            LoadCommited?.Invoke(this, new LoadCommitedEventArgs(url));
            engine = new Engine();
            engine.SetValue("window", engine.Global);
            engine.SetValue("external", (control as System.Windows.Forms.WebBrowser)?.ObjectForScripting);
            foreach (Match m in Regex.Matches(html, "<script[^>]*>(.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                Run(() => engine.Execute(m.Groups[1].Value));
            }
            LoadFinished?.Invoke(this, new LoadFinishedEventArgs(url));
        }

        // Mono hands over `eval ('name("arg1","arg2")');` with the arguments unescaped, so the text
        // is split rather than evaluated.
        internal string Call(string script)
        {
            Match m = Regex.Match(script, "^eval \\('([^(]*)\\((.*)\\)'\\);$", RegexOptions.Singleline);
            string name = m.Groups[1].Value, args = m.Groups[2].Value;
            object[] values = args.Length > 1 ? args.Substring(1, args.Length - 2).Split(new[] { "\",\"" }, StringSplitOptions.None) : new object[0];
            object result = null;
            Run(() => result = engine.Invoke(name, values));
            return result?.ToString();
        }

        static void Run(Action script)
        {
            try { script(); }
            catch (System.Exception e) { Console.WriteLine("script error: " + e.Message); }
        }

        public void Shutdown() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void Render(byte[] data) { }
        public void Render(string html) { }
        public void Render(string html, string uri, string contentType) { }
        public void ExecuteScript(string script) { }
        public bool Initialized => true;
        public IWindow Window => null;
        public IDocument Document => page;
        public bool Offline { get; set; }
        public INavigation Navigation => this;

        /// <summary>
        /// No history is kept: back and forward are always unavailable and HistoryCount is 0,
        /// unlike a browser engine, which records each visited page.
        /// </summary>
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public bool Back() { return false; }
        public bool Forward() { return false; }
        public void Home() { }
        public void Stop() { }
        public void Go(int offset) { }
        public void Go(int index, bool relative) { }
        public int HistoryCount => 0;

        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
    }

    // The document and its one element: setting OuterHTML (WebBrowser.DocumentText) loads that page.
    public class Page : IDocument, IElement
    {
        readonly WebBrowser browser;
        internal string html = "";
        public Page(WebBrowser browser) { this.browser = browser; }

        public string Title { get; set; } = "";
        public IElement DocumentElement => this;
        public string OuterHTML { get { return html; } set { browser.Open(value, "about:blank"); } }
        public string InvokeScript(string script) { return browser.Call(script); }
        /// <summary>
        /// Always null here, whereas a DOM returns the element carrying that id.
        /// </summary>
        public IElement GetElementById(string id) { return null; }

        public IElement Active => null;
        public string ActiveLinkColor { get; set; }
        public IElementCollection Anchors => null;
        public IElementCollection Applets => null;
        public string Background { get; set; }
        public string BackColor { get; set; }
        public IElement Body => null;
        public string Charset { get; set; }
        public string Cookie { get; set; }
        public IDocumentType DocType => null;
        public string Domain => "";
        public string ForeColor { get; set; }
        public IElementCollection Forms => null;
        public IElementCollection Images => null;
        public IDOMImplementation Implementation => null;
        public string LinkColor { get; set; }
        public IElementCollection Links => null;
        public IStylesheetList Stylesheets => null;
        /// <summary>
        /// Always empty, unlike a browser document, which reports the address of the loaded page.
        /// </summary>
        public string Url => "";
        public string VisitedLinkColor { get; set; }
        public IWindow Window => null;
        public IAttribute CreateAttribute(string name) { return null; }
        public IElement CreateElement(string tagName) { return null; }
        public IElement GetElement(int x, int y) { return null; }
        public IElementCollection GetElementsByTagName(string name) { return null; }
        public void Write(string text) { }
        public event EventHandler LoadStopped;

        public IElementCollection All => null;
        public IElementCollection Children => null;
        public int ClientWidth => 0;
        public int ClientHeight => 0;
        public int ScrollHeight => 0;
        public int ScrollWidth => 0;
        public int ScrollLeft { get; set; }
        public int ScrollTop { get; set; }
        public int OffsetHeight => 0;
        public int OffsetWidth => 0;
        public int OffsetLeft => 0;
        public int OffsetTop => 0;
        public IElement OffsetParent => null;
        public string InnerText { get; set; }
        public string InnerHTML { get; set; }
        public string OuterText { get; set; }
        public string Style { get; set; }
        public int TabIndex { get; set; }
        public string TagName => "HTML";
        public bool Disabled { get; set; }
        public Stream ContentStream => null;
        public IElement AppendChild(IElement child) { return null; }
        public void Blur() { }
        public void Focus() { }
        public bool HasAttribute(string name) { return false; }
        public string GetAttribute(string name) { return ""; }
        public void ScrollIntoView(bool alignWithTop) { }
        public void SetAttribute(string name, string value) { }

        public IAttributeCollection Attributes => null;
        public INodeList ChildNodes => null;
        public INode FirstChild => null;
        public INode InsertBefore(INode newChild, INode refChild) { return null; }
        public INode ReplaceChild(INode newChild, INode oldChild) { return null; }
        public INode RemoveChild(INode child) { return null; }
        public INode AppendChild(INode child) { return null; }
        public INode LastChild => null;
        public string LocalName => "";
        public INode Next => null;
        public IDocument Owner => this;
        public INode Parent => null;
        public INode Previous => null;
        public NodeType Type => NodeType.Document;
        public string Value { get; set; }
        public IntPtr AccessibleObject => IntPtr.Zero;
        public void FireEvent(string eventName) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
        public event NodeEventHandler Click, DoubleClick, KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseOver, MouseUp, OnFocus, OnBlur;
    }
}
