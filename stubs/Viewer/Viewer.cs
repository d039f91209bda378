/*
 * Stand-in for the PDF viewer that loads the plug-in (the real viewer program and its native
 * plug-in can't be had here). It does the host's part only: one window per open document, whose
 * Handle is the document handle given to API, a button that toggles the overlay window as the
 * viewer's command does, and a paint that says in words what the viewer would draw over the page.
 * It renders no PDF.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PageOverlapDisplayCS;

namespace Viewer
{
    /// <summary>
    /// 文書ウィンドウ
    /// </summary>
    public class DocumentWindow : Form
    {
        #region (コンストラクタ)
        public DocumentWindow(string path)
        {
            Text = path;
            ClientSize = new Size(640, 320);

            // 重ね表示ウィンドウの表示/非表示を切り替えるボタン (左上は重ね表示ウィンドウが覆うので下に置く)
            Button buttonOverlap = new Button();
            buttonOverlap.Text = "重ね表示";
            buttonOverlap.AutoSize = true;
            buttonOverlap.Location = new Point(12, 280);
            buttonOverlap.Click += (sender, e) =>
            {
                if (API.IsShowMainForm(Handle)) {
                    API.HideMainForm(Handle);
                } else {
                    API.ShowMainForm(Handle, Handle);
                }
            };
            Controls.Add(buttonOverlap);
        }
        #endregion

        #region (描画)
        /// <summary>
        /// Says what the viewer would draw over the page, as read back through API.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int page = API.GetMainFormPDFPageNum(Handle);
            string text = "重ね表示ファイル：" + API.GetMainFormPDFPath(Handle)
                + "\nページ：" + (page < 0 ? "-" : (page + 1).ToString())
                + "\n透過率：" + API.GetMainFormTransparency(Handle) * 10 + " %";
            e.Graphics.DrawString(text, Font, Brushes.Black, 12, 180);
        }
        #endregion

        #region (文書を閉じた時の処理)
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            API.DestoryMainForm(Handle);
            base.OnFormClosed(e);
        }
        #endregion

        /// <summary>
        /// Each argument is an open document (a PDF path); with none, one window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // プラグインの例外ではビューアを終了させない (Mono はロゴの URL を開けない)
            Application.ThreadException += (sender, e) => MessageBox.Show(e.Exception.Message, "Viewer");
            string[] documents = args.Length != 0 ? args : new string[] { "Viewer" };
            int open = documents.Length;
            foreach (string path in documents) {
                DocumentWindow window = new DocumentWindow(path);
                // 最後のウィンドウを閉じたら終了
                window.FormClosed += (sender, e) =>
                {
                    if (--open == 0) {
                        Application.ExitThread();
                    }
                };
                window.Show();
            }
            Application.Run();
        }
    }
}
