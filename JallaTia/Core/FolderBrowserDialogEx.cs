/*
 * Wraps the shell's SHBrowseForFolder so a folder can be picked from a tree rooted at RootFolder.
 * ShowDialog fills a BROWSEINFO from the properties, gives the shell a callback and blocks until
 * the dialog closes. The callback preselects SelectedPath when the dialog opens and can copy the
 * selection's full path into the edit box. On OK the returned item list is turned into a file
 * system path and stored in SelectedPath, and the finally block frees every native buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace JallaTia.Core
{
    /// <summary>
    /// The folder picker of the task editor: the shell's folder browser (SHBrowseForFolder), with an edit box where a
    /// path, a \\server\share path too, can be typed.
    /// </summary>
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public bool ShowNewFolderButton { get; set; }
        /// <summary>Shows an edit box where a path can be typed; the typed path comes back in SelectedPath.</summary>
        public bool ShowEditBox { get; set; }
        /// <summary>The edit box shows the full path of the folder selected in the tree.</summary>
        public bool ShowFullPathInEditBox { get; set; }
        /// <summary>
        /// Cast to int and passed as a CSIDL value; the SpecialFolder values match the shell's
        /// CSIDL numbers.
        /// </summary>
        public Environment.SpecialFolder RootFolder { get; set; } = Environment.SpecialFolder.Desktop;
        public string SelectedPath { get; set; }

        /// <summary>
        /// With ShowEditBox on and ShowNewFolderButton off, the flags combine to 0x0001 | 0x0040 |
        /// 0x0010 | 0x0200 = 0x0251.
        /// </summary>
        private const uint BIF_RETURNONLYFSDIRS = 0x0001, BIF_EDITBOX = 0x0010, BIF_NEWDIALOGSTYLE = 0x0040, BIF_NONEWFOLDERBUTTON = 0x0200;
        /// <summary>
        /// BFFM_SETSELECTIONW is WM_USER (0x0400) plus 103, which is 0x0467, the message that makes
        /// the open dialog select a folder.
        /// </summary>
        private const int BFFM_INITIALIZED = 1, BFFM_SELCHANGED = 2, BFFM_SETSELECTIONW = 0x0400 + 103;
        private const int MaxPath = 260;

        private delegate int BrowseCallbackProc(IntPtr hwnd, int msg, IntPtr lParam, IntPtr lpData);

        /// <summary>
        /// Field order and types must match the native BROWSEINFO, and the Unicode setting marshals
        /// lpszTitle as a UTF-16 string.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public IntPtr pszDisplayName;
            public string lpszTitle;
            public uint ulFlags;
            public BrowseCallbackProc lpfn;
            public IntPtr lParam;
            public int iImage;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO bi);
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder path);
        [DllImport("shell32.dll")]
        private static extern int SHGetSpecialFolderLocation(IntPtr hwnd, int csidl, out IntPtr pidl);
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, string lParam);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetWindowText(IntPtr hwnd, string text);

        public DialogResult ShowDialog()
        {
            IntPtr root;
            // A nonzero HRESULT leaves root as zero, and a zero pidlRoot makes the shell root the
            // tree at the desktop.
            if (SHGetSpecialFolderLocation(IntPtr.Zero, (int)RootFolder, out root) != 0)
                root = IntPtr.Zero;
            // Buffer of 260 UTF-16 characters (520 bytes) that the shell fills with the chosen
            // item's display name; nothing reads it afterwards.
            IntPtr displayName = Marshal.AllocCoTaskMem(MaxPath * 2);
            BrowseCallbackProc callback = OnBrowseEvent;
            IntPtr pidl = IntPtr.Zero;
            try
            {
                var info = new BROWSEINFO
                {
                    hwndOwner = GetActiveWindow(),
                    pidlRoot = root,
                    pszDisplayName = displayName,
                    lpszTitle = Description,
                    ulFlags = BIF_RETURNONLYFSDIRS | BIF_NEWDIALOGSTYLE | (ShowEditBox ? BIF_EDITBOX : 0)
                              | (ShowNewFolderButton ? 0 : BIF_NONEWFOLDERBUTTON),
                    lpfn = callback
                };
                // Blocks until the user closes the dialog; a zero result means the dialog was
                // cancelled.
                pidl = SHBrowseForFolder(ref info);
                if (pidl == IntPtr.Zero)
                    return DialogResult.Cancel;
                var path = new StringBuilder(MaxPath);
                // Fails for items that have no file system path; that case is reported as Cancel,
                // and SelectedPath keeps its earlier value.
                if (!SHGetPathFromIDList(pidl, path))
                    return DialogResult.Cancel;
                SelectedPath = path.ToString();
                return DialogResult.OK;
            }
            finally
            {
                // Keeps the delegate reachable until the dialog has returned, so the function
                // pointer the shell calls back into is not collected while the dialog is open.
                GC.KeepAlive(callback);
                // FreeCoTaskMem ignores zero, so the cancel path and a failed root lookup need no
                // extra check.
                Marshal.FreeCoTaskMem(pidl);
                Marshal.FreeCoTaskMem(root);
                Marshal.FreeCoTaskMem(displayName);
            }
        }

        /// <summary>Selects SelectedPath when the dialog opens, and puts the selected folder's full path in the edit box.</summary>
        private int OnBrowseEvent(IntPtr hwnd, int msg, IntPtr lParam, IntPtr lpData)
        {
            // A wParam of 1 tells the shell that lParam is a path string rather than an item list.
            if (msg == BFFM_INITIALIZED && !string.IsNullOrEmpty(SelectedPath))
                SendMessage(hwnd, BFFM_SETSELECTIONW, (IntPtr)1, SelectedPath);
            else if (msg == BFFM_SELCHANGED && ShowEditBox && ShowFullPathInEditBox)
            {
                var path = new StringBuilder(MaxPath);
                // For BFFM_SELCHANGED, lParam is the item list of the newly selected folder, and
                // FindWindowEx takes the first child of class Edit, the edit box.
                if (SHGetPathFromIDList(lParam, path))
                    SetWindowText(FindWindowEx(hwnd, IntPtr.Zero, "Edit", null), path.ToString());
            }
            return 0;
        }
    }
}
