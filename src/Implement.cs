/*
 * Keeps one MainForm per document handle and lets callers show, hide, close and query it through
 * static entry points. Each API method forwards to the single Session in Session.gSession, which
 * looks the handle up in its dictionary and acts on the stored form, or returns a default when the
 * handle is unknown. ShowMainForm creates and registers forms, and DestoryMainForm closes one and
 * drops its entry, so showing that handle again builds a fresh form. WindowWrapper lets a raw
 * window handle act as the form's owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace PageOverlapDisplayCS
{
    /// <summary>
    /// Adapts a raw native window handle to IWin32Window so Form.Show can take a non-managed window
    /// as its owner.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }

    public class Session
    {
        /// <summary>
        /// The sequential layout of four ints matches the Win32 RECT that GetWindowRect fills with
        /// screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("User32.Dll")]
        private static extern int GetWindowRect(IntPtr hWnd, out RECT rect);


        /// <summary>
        /// Keyed by document handle; a handle holds at most one form, because Add is reached only
        /// after ContainsKey has failed.
        /// </summary>
        private Dictionary<IntPtr, MainForm> MainFormDic = new Dictionary<IntPtr, MainForm>();
        public int PageUnit = 0;

        /// <summary>
        /// A known handle only has its existing form made visible again, keeping its position and
        /// state; an unknown handle gets a new form shown over hOwner.
        /// </summary>
        public void ShowMainForm(IntPtr avDoc, IntPtr hOwner)
        {
            if(MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    form.Visible = true;
                }
            }else
            {
                MainForm form = new MainForm();
                if (form != null)
                {
                    // Set before Show, so the redraw that Load asks for reaches this document.
                    form.AVDoc = avDoc;
                    form.Show(new WindowWrapper(hOwner));

                    // This runs after Show, so the form moves once it is on screen; an owner whose
                    // window rect starts at (100, 50) puts the form's top-left corner at (100,
                    // 50).
                    RECT rect;
                    GetWindowRect(hOwner, out rect);
                    form.Location = new System.Drawing.Point(rect.left, rect.top);

                    // The entry is added only after the form is shown and placed.
                    MainFormDic.Add(avDoc, form);
                }
            }
        }

        /// <summary>
        /// Hiding keeps both the form and its entry, so the next ShowMainForm reuses the same form;
        /// an unknown handle is ignored.
        /// </summary>
        public void HideMainForm(IntPtr avDoc)
        {
            if (MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    form.Visible = false;
                }
            }
        }

        /// <summary>
        /// The form is closed before its entry is removed, and the entry is removed even when the
        /// stored form is null.
        /// </summary>
        public void DestoryMainForm(IntPtr avDoc)
        {
            if (MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    form.Close();
                }

                MainFormDic.Remove(avDoc);
            }
        }

        public bool IsShowMainForm(IntPtr avDoc)
        {
            bool ret = false;

            if (MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    ret = form.Visible;
                }
            }

            return ret;
        }

        public String GetMainFormPDFPath(IntPtr avDoc)
        {
            String ret = "";

            if (MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    ret = form.GetOverlapFile();
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns -1 for a handle with no form, which lets callers tell it apart from a real page
        /// number.
        /// </summary>
        public int GetMainFormPDFPageNum(IntPtr avDoc)
        {
            int ret = -1;

            if (MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    ret = form.GetPage();
                }
            }

            return ret;
        }

        public int GetMainFormTransparency(IntPtr avDoc)
        {
            int ret = 0;

            if (MainFormDic.ContainsKey(avDoc))
            {
                MainForm form = MainFormDic[avDoc];
                if (form != null)
                {
                    ret = form.GetTransparency();
                }
            }

            return ret;
        }

        /// <summary>
        /// One shared instance, created by the static initializer, backs every API call.
        /// </summary>
        public static Session gSession = new Session();
    }

    /// <summary>
    /// A static facade in which each method forwards to gSession and returns a fixed default when
    /// gSession is null.
    /// </summary>
    public class API
    {
        public static void ShowMainForm(IntPtr avDoc, IntPtr hOwner)
        {
            if (Session.gSession != null)
            {
                Session.gSession.ShowMainForm(avDoc, hOwner);
            }
        }

        public static void HideMainForm(IntPtr avDoc)
        {
            if (Session.gSession != null)
            {
                Session.gSession.HideMainForm(avDoc);
            }
        }

        public static void DestoryMainForm(IntPtr avDoc)
        {
            if (Session.gSession != null)
            {
                Session.gSession.DestoryMainForm(avDoc);
            }
        }

        public static bool IsShowMainForm(IntPtr avDoc)
        {
            bool ret = false;

            if (Session.gSession != null)
            {
                ret = Session.gSession.IsShowMainForm(avDoc);
            }

            return ret;
        }

        public static String GetMainFormPDFPath(IntPtr avDoc)
        {
            String ret = "";

            if (Session.gSession != null)
            {
                ret = Session.gSession.GetMainFormPDFPath(avDoc);
            }

            return ret;
        }

        /// <summary>
        /// Returns 0 only when gSession is null; otherwise it passes on Session's -1 for an unknown
        /// handle.
        /// </summary>
        public static int GetMainFormPDFPageNum(IntPtr avDoc)
        {
            int ret = 0;

            if (Session.gSession != null)
            {
                ret = Session.gSession.GetMainFormPDFPageNum(avDoc);
            }

            return ret;
        }

        public static int GetMainFormTransparency(IntPtr avDoc)
        {
            int ret = 0;

            if (Session.gSession != null)
            {
                ret = Session.gSession.GetMainFormTransparency(avDoc);
            }

            return ret;
        }
    }
}
