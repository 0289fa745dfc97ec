/*
 * Exposes to COM clients control of the owning Form1's window: its title, state, focus, closing,
 * position, size and border style. Each method sets a Form property directly.
 */
using System.Windows.Forms;

namespace Scriptonit
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Scriptonit.Form1.window")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class WindowInterface : jsInterface
    {
        public Form1 appform;
        public WindowInterface(Form1 f) { appform = f; }

        public string methodNames() { return methodNamesOf(typeof(WindowInterface)); }

        public void setTitle(string s)
        {
            appform.Text = s;
        }

        public void minimize() {
            appform.WindowState = FormWindowState.Minimized;
        }

        public void maximize() {
            appform.WindowState = FormWindowState.Maximized;
        }

        public void restore() {
            appform.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// BringToFront raises the form in the z-order before Focus asks for keyboard focus.
        /// </summary>
        public void setFocus() {
            appform.BringToFront();
            appform.Focus();
        }


        public void close() {
            appform.Close();
        }

        /// <summary>
        /// Left and Top are set one after the other, so the window can move in two steps.
        /// </summary>
        public void setPosition(int left, int top) {
            appform.Left = left;
            appform.Top = top;
        }

        public int setLeft(int x)
        {
            appform.Left = x;
            return appform.Left;
        }

        public int setTop(int y)
        {
            appform.Top = y;
            return appform.Top;
        }

        public int getLeft() { return appform.Left; }
        public int getTop() { return appform.Top; }

        public void setSize(int width, int height) {
            appform.Width = width;
            appform.Height = height;
        }
        /// <summary>
        /// Reading the property back returns the width the form actually applied, which can differ
        /// from x, for example when it is clamped by the form's minimum or maximum size.
        /// </summary>
        public int setWidth(int x)
        {
            appform.Width = x;
            return appform.Width;
        }

        public int setHeight(int y)
        {
            appform.Height = y;
            return appform.Height;
        }

        public int getWidth() { return appform.Width; }
        public int getHeight() { return appform.Height; }

        /// <summary>
        /// The string is passed unchanged to Form1.setBorderStyle, which interprets it.
        /// </summary>
        public void setBorderStyle(string x) { appform.setBorderStyle(x); }
    }
}
