/*
 * A small tool window lets the user choose a PDF to lay over the viewed document, one page of it
 * and a transparency step, and asks the native module to redraw after each change. The path
 * arrives by typing and pressing Enter, by the open dialog or by dropping a file. Each of these
 * routes rebuilds the page list from the native page count and then calls AcroViewRedraw with
 * AVDoc. The public getters hand out the entered path and the two combo indexes. A close by the
 * user only hides the window, so the choices are still there when it is shown again.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace PageOverlapDisplayCS
{
    /// <summary>
    /// メインフォーム
    /// </summary>
    public class MainForm : Form
    {
        #region (DLLアクセス)
        /*************************************************************************
        // 
        // Acrobat SDKへのアクセス用
        // 
        *************************************************************************/
        [DllImport("PageOverlapDisplay.api", CallingConvention = CallingConvention.Cdecl)]
        private static extern void AcroViewRedraw(IntPtr doc);
        /// <summary>
        /// The path is marshalled as UTF-16. The returned value is used as the page count, and a
        /// count of zero leaves the page list empty.
        /// </summary>
        [DllImport("PageOverlapDisplay.api", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int AcroDocGetPageNum(string szPath);
        #endregion

        #region (プロパティ)
        /// <summary>
        /// 表示中PDFファイルの基本APIアクセス用のポインタ
        /// </summary>
        public IntPtr AVDoc = IntPtr.Zero;
        #endregion

        #region (コントロール等の宣言)
        /// <summary>
        /// This is the designer's component container, which Dispose releases. No control in
        /// InitializeComponent is added to it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.Label labelOverlapFile;
        private System.Windows.Forms.TextBox textBoxOverlapFile;
        private System.Windows.Forms.Button buttonOverlapFileRef;
        private System.Windows.Forms.Label labelPageNum;
        /// <summary>
        /// This field is public, so code outside the form can read or set the page selection
        /// directly as well as through GetPage.
        /// </summary>
        public System.Windows.Forms.ComboBox comboBoxPageNum;
        private System.Windows.Forms.Label labelTransparency;
        /// <summary>
        /// The items run from "0 %" to "100 %" in steps of ten, so index n means n×10 percent. Load
        /// selects 5 (50 %), and GetTransparency returns the index, not the percent.
        /// </summary>
        public System.Windows.Forms.ComboBox comboBoxTransparency;
        private System.Windows.Forms.OpenFileDialog pdfOpenFileDialog;
        #endregion

        #region (コンストラクタ)
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainForm()
        {
            // InitializeComponent creates the controls and connects every event handler. The
            // transparency default is set later, in Load, after the items exist.
            InitializeComponent();
        }
        #endregion

        #region (ロード時の処理)
        /// <summary>
        /// ロード時の処理を行います。
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // 透過率に50%を設定
            comboBoxTransparency.SelectedIndex = 5;
        }
        #endregion

        #region (「重ね表示ファイル」欄の参照ボタンクリック時の処理)
        /// <summary>
        /// 「重ね表示ファイル」欄の参照ボタンクリック時の処理を行います。
        /// </summary>
        private void buttonOverlapFileRef_Click(object sender, EventArgs e)
        {
            // 空じゃなかったら現在表示しているファイル名を初期設定に渡す
            if (textBoxOverlapFile.Text.Length != 0 && textBoxOverlapFile.Text.IndexOfAny(Path.GetInvalidPathChars()) < 0) {
                // Opens the dialog on the folder and name of the current entry. An entry with characters
                // invalid in paths (a pasted path in quotes, say) is skipped: the Path calls throw on it.
                pdfOpenFileDialog.InitialDirectory = Path.GetDirectoryName(textBoxOverlapFile.Text);
                pdfOpenFileDialog.FileName = Path.GetFileName(textBoxOverlapFile.Text);
            }

            // ダイアログ表示
            if (pdfOpenFileDialog.ShowDialog(this) == DialogResult.OK) {
                // The chosen path goes into the text box before the page list is rebuilt, because
                // UpdatePageNumComboBox reads the path from the text box.
                textBoxOverlapFile.Text = pdfOpenFileDialog.FileName;

                // ページ番号コンボボックスを設定
                UpdatePageNumComboBox();
                
                // 再描画
                AcroViewRedraw(AVDoc);
            }
        }
        #endregion

        #region (ページ番号コンボボックス更新)
        /// <summary>
        /// ページ番号コンボボックスを更新します。
        /// </summary>
        private void UpdatePageNumComboBox()
        {
            // ページ数を取得
            int page = 0;
            // With an empty entry the native call is skipped and the page count stays 0, so the
            // list is only cleared.
            if (textBoxOverlapFile.Text.Length != 0) {
                // The path is passed exactly as typed, with no check that the file exists.
                page = AcroDocGetPageNum(textBoxOverlapFile.Text);
            }

            // ページ番号コンボボックスの項目を一旦空にして、項目追加
            comboBoxPageNum.Items.Clear();
            // The items are the page numbers as ints, starting at 1; for example, 3 pages give 1,
            // 2, 3. GetPage returns the index, which is one less than the shown number. Selecting
            // index 0 afterwards raises SelectedIndexChanged, and so a redraw, whenever the index
            // changes.
            for (int i = 0; i < page; i++) {
                comboBoxPageNum.Items.Add(i + 1);
            }

            // ページ数が1以上なら
            if (page != 0) {
                // 最初の項目を選択した状態にする
                comboBoxPageNum.SelectedIndex = 0;
            }
        }
        #endregion

        #region (重ね表示ファイル欄のKeyPress時の処理)
        /// <summary>
        /// 重ね表示ファイル欄のKeyPress時の処理を行います。
        /// </summary>
        private void textBoxOverlapFile_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enterキーが押された時
            if (e.KeyChar == '\r') {
                // ページ番号コンボボックスを更新
                UpdatePageNumComboBox();

                // 再描画
                AcroViewRedraw(AVDoc);

                // 改行音無効化
                e.Handled = true;
            }
        }
        #endregion

        #region (「重ね表示ファイル」欄DragEnter時の処理)
        /// <summary>
        /// 「重ね表示ファイル」欄DragEnter時の処理を行います。
        /// </summary>
        private void textBoxOverlapFile_DragEnter(object sender, DragEventArgs e)
        {
            // The data is read before the format check. It is only used inside that check, where a
            // file drop is known to be present.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // The loop looks at the first dropped item only and then breaks. Later items are
                // neither checked nor used.
                foreach (var file in files) {
                    // ファイルが存在しない場合、操作無効化
                    if (!File.Exists(file)) {
                        // Returning here leaves e.Effect as it was, so a first item that is not an
                        // existing file, such as a folder, is not accepted.
                        return;
                    }
                    // 先頭のファイルのみ確認
                    break;
                }
                // Setting Copy marks the drop as accepted, which is what allows DragDrop to fire
                // on this text box.
                e.Effect = DragDropEffects.Copy;
            }
        }
        #endregion

        #region (「重ね表示ファイル」欄DragDrop時の処理)
        /// <summary>
        /// 「重ね表示ファイル」欄DragDrop時の処理を行います。
        /// </summary>
        private void textBoxOverlapFile_DragDrop(object sender, DragEventArgs e)
        {
            // Passing false asks for the file list without converting it from other formats.
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);

            // Only the first path is used below, so an empty list ends the handler here.
            if (files.Length == 0) {
                return;
            }

            // TextBoxへの操作処理
            TextBox textBox = sender as TextBox;
            // The designer attaches this handler only to textBoxOverlapFile. The check guards any
            // other sender.
            if (textBox == null) {
                return;
            }

            // ダミーのテキストを入力
            textBox.Text = "";

            // 本処理
            textBox.Text = files[0];

            // ページ番号コンボボックスを更新
            UpdatePageNumComboBox();

            // 再描画
            AcroViewRedraw(AVDoc);
        }
        #endregion

        #region (ページ番号コンボボックスSelectedIndexChanged時の処理)
        /// <summary>
        /// ページ番号コンボボックスSelectedIndexChanged時の処理を行います。
        /// </summary>
        private void comboBoxPageNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 再描画
            AcroViewRedraw(AVDoc);
        }
        #endregion

        #region (透過率コンボボックスSelectedIndexChanged時の処理)
        /// <summary>
        /// 透過率コンボボックスSelectedIndexChanged時の処理を行います。
        /// </summary>
        private void comboBoxTransparency_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 再描画
            AcroViewRedraw(AVDoc);
        }
        #endregion

        #region (重ね表示ファイル情報取得)
        /// <summary>
        /// 重ね表示ファイル情報を取得します。
        /// </summary>
        public string GetOverlapFile()   { return textBoxOverlapFile.Text; }
        /// <summary>
        /// ページを取得します。
        /// </summary>
        public int    GetPage()          { return comboBoxPageNum.SelectedIndex; }
        /// <summary>
        /// 透過率を取得します。
        /// </summary>
        public int    GetTransparency()  { return comboBoxTransparency.SelectedIndex; }
        #endregion

        #region (フォームクローズ時の処理)
        /// <summary>
        /// フォームクローズ時の処理を行います。
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // フォームクローズ処理をキャンセルして隠す
            if (e.CloseReason == CloseReason.UserClosing) { 
                // Cancelling the close keeps the form and its selections alive. Closes for any
                // other reason, such as the application exiting, go ahead.
                e.Cancel = true; 
                // After hiding, a redraw is requested so the viewer can repaint without the window
                // in front.
                this.Visible = false;

                // 再描画
                AcroViewRedraw(AVDoc);
            }
        }
        #endregion

        #region (ピクチャボックスロゴクリック時の処理)
        /// <summary>
        /// ピクチャボックスロゴクリック時の処理を行います。
        /// </summary>
        private void pictureBoxLogo_Click(object sender, EventArgs e)
        {
            // ホームページを開く
            Process.Start(@"https://www.vendor.example");
        }
        #endregion

        #region (リソースの解放)
        /// <summary>
        /// 使用中のリソースを解放します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here. The native handle in AVDoc is not
            // touched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region (Windows フォーム デザイナーで生成されたコード)

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.labelOverlapFile = new System.Windows.Forms.Label();
            this.textBoxOverlapFile = new System.Windows.Forms.TextBox();
            this.buttonOverlapFileRef = new System.Windows.Forms.Button();
            this.labelPageNum = new System.Windows.Forms.Label();
            this.comboBoxPageNum = new System.Windows.Forms.ComboBox();
            this.labelTransparency = new System.Windows.Forms.Label();
            this.comboBoxTransparency = new System.Windows.Forms.ComboBox();
            this.pdfOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxLogo.Image")));
            this.pictureBoxLogo.Location = new System.Drawing.Point(12, 65);
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.Size = new System.Drawing.Size(100, 23);
            this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxLogo.TabIndex = 1;
            this.pictureBoxLogo.TabStop = false;
            this.pictureBoxLogo.Click += new System.EventHandler(this.pictureBoxLogo_Click);
            // 
            // labelOverlapFile
            // 
            this.labelOverlapFile.AutoSize = true;
            this.labelOverlapFile.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.labelOverlapFile.Location = new System.Drawing.Point(12, 17);
            this.labelOverlapFile.Name = "labelOverlapFile";
            this.labelOverlapFile.Size = new System.Drawing.Size(92, 12);
            this.labelOverlapFile.TabIndex = 0;
            this.labelOverlapFile.Text = "重ね表示ファイル：";
            // 
            // textBoxOverlapFile
            // 
            this.textBoxOverlapFile.AllowDrop = true;
            this.textBoxOverlapFile.Location = new System.Drawing.Point(110, 14);
            this.textBoxOverlapFile.Name = "textBoxOverlapFile";
            this.textBoxOverlapFile.Size = new System.Drawing.Size(400, 19);
            this.textBoxOverlapFile.TabIndex = 1;
            this.textBoxOverlapFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.textBoxOverlapFile_DragEnter);
            this.textBoxOverlapFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.textBoxOverlapFile_DragDrop);
            this.textBoxOverlapFile.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxOverlapFile_KeyPress);
            // 
            // buttonOverlapFileRef
            // 
            this.buttonOverlapFileRef.Location = new System.Drawing.Point(516, 12);
            this.buttonOverlapFileRef.Name = "buttonOverlapFileRef";
            this.buttonOverlapFileRef.Size = new System.Drawing.Size(75, 23);
            this.buttonOverlapFileRef.TabIndex = 2;
            this.buttonOverlapFileRef.Text = "参照...";
            this.buttonOverlapFileRef.UseVisualStyleBackColor = true;
            this.buttonOverlapFileRef.Click += new System.EventHandler(this.buttonOverlapFileRef_Click);
            // 
            // labelPageNum
            // 
            this.labelPageNum.AutoSize = true;
            this.labelPageNum.Location = new System.Drawing.Point(63, 42);
            this.labelPageNum.Name = "labelPageNum";
            this.labelPageNum.Size = new System.Drawing.Size(41, 12);
            this.labelPageNum.TabIndex = 3;
            this.labelPageNum.Text = "ページ：";
            this.labelPageNum.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxPageNum
            // 
            this.comboBoxPageNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPageNum.FormattingEnabled = true;
            this.comboBoxPageNum.Location = new System.Drawing.Point(110, 39);
            this.comboBoxPageNum.Name = "comboBoxPageNum";
            this.comboBoxPageNum.Size = new System.Drawing.Size(100, 20);
            this.comboBoxPageNum.TabIndex = 4;
            this.comboBoxPageNum.SelectedIndexChanged += new System.EventHandler(this.comboBoxPageNum_SelectedIndexChanged);
            // 
            // labelTransparency
            // 
            this.labelTransparency.AutoSize = true;
            this.labelTransparency.Location = new System.Drawing.Point(216, 42);
            this.labelTransparency.Name = "labelTransparency";
            this.labelTransparency.Size = new System.Drawing.Size(47, 12);
            this.labelTransparency.TabIndex = 5;
            this.labelTransparency.Text = "透過率：";
            this.labelTransparency.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxTransparency
            // 
            this.comboBoxTransparency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTransparency.FormattingEnabled = true;
            this.comboBoxTransparency.Items.AddRange(new object[] {
            "0 %",
            "10 %",
            "20 %",
            "30 %",
            "40 %",
            "50 %",
            "60 %",
            "70 %",
            "80 %",
            "90 %",
            "100 %"});
            this.comboBoxTransparency.Location = new System.Drawing.Point(269, 39);
            this.comboBoxTransparency.Name = "comboBoxTransparency";
            this.comboBoxTransparency.Size = new System.Drawing.Size(100, 20);
            this.comboBoxTransparency.TabIndex = 6;
            this.comboBoxTransparency.SelectedIndexChanged += new System.EventHandler(this.comboBoxTransparency_SelectedIndexChanged);
            // 
            // pdfOpenFileDialog
            // 
            this.pdfOpenFileDialog.DefaultExt = "pdf";
            this.pdfOpenFileDialog.Filter = "PDFファイル|*.pdf";
            this.pdfOpenFileDialog.Title = "重ね表示ファイルを開く";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 100);
            this.Controls.Add(this.comboBoxTransparency);
            this.Controls.Add(this.labelTransparency);
            this.Controls.Add(this.comboBoxPageNum);
            this.Controls.Add(this.labelPageNum);
            this.Controls.Add(this.buttonOverlapFileRef);
            this.Controls.Add(this.textBoxOverlapFile);
            this.Controls.Add(this.labelOverlapFile);
            this.Controls.Add(this.pictureBoxLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "pOverlapDisplay";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
