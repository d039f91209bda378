/*
 * Drives MainForm through the static API from real owner forms, as the viewer does, and checks
 * both the form's state and what the API reads back. ShowOwner makes a placed, shown owner whose
 * Paint handler copies the API's page and transparency into shared fields. ShowMainForm then
 * passes that owner's Handle as document and owner and fetches the overlay from OwnedForms. The
 * helpers fire protected Control handlers by reflection and write small PDFs into a per-instance
 * temp folder. Dispose destroys each owner's overlay before disposing the owner.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PageOverlapDisplayCS.Tests
{
    /// <summary>
    /// The test plays the viewer: a real owner Form whose Handle is both the document and the owner,
    /// as the viewer stand-in passes them.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        #region (テスト用のビューアウィンドウ)
        /// <summary>
        /// Every owner that ShowOwner created, so Dispose can destroy each one's overlay form and
        /// then the window itself.
        /// </summary>
        private readonly List<Form> owners = new List<Form>();
        /// <summary>
        /// A random folder name under the temp path, so each test instance writes its PDFs apart
        /// from the others; Dispose removes it recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// What the viewer read back at its last paint: the page and the transparency.
        /// </summary>
        private int drawnPage = -1, drawnTransparency = -1;

        public MainFormTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            foreach (Form owner in owners) {
                // Runs while the owner is still alive, so Handle is the same value that was used
                // as the document key when the overlay was shown.
                API.DestoryMainForm(owner.Handle);
                owner.Dispose();
            }
            Directory.Delete(folder, true);
        }

        private Form ShowOwner(int x, int y)
        {
            Form owner = new Form();
            // Manual placement makes Location take effect, which the corner-position test compares
            // against.
            owner.StartPosition = FormStartPosition.Manual;
            owner.Location = new Point(x, y);
            // Records what the API reports at each repaint of the owner, so tests can check that a
            // change in the overlay made the viewer redraw.
            owner.Paint += (sender, e) =>
            {
                drawnPage = API.GetMainFormPDFPageNum(owner.Handle);
                drawnTransparency = API.GetMainFormTransparency(owner.Handle);
            };
            owner.Show();
            owners.Add(owner);
            Pump();
            return owner;
        }

        private static MainForm ShowMainForm(Form owner)
        {
            API.ShowMainForm(owner.Handle, owner.Handle);
            Pump();
            // This takes the owner's first owned form as the overlay, so the owner must have no
            // other owned form.
            return (MainForm)owner.OwnedForms[0];
        }

        private static void Pump()
        {
            // Ten rounds of DoEvents with 10 ms sleeps, about 100 ms in all, let queued messages
            // such as show, close and paint run before the asserts.
            for (int i = 0; i < 10; i++) {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
        #endregion

        #region (重ね表示ファイル欄の操作)
        private static TextBox FileBox(MainForm form)
        {
            // The control is looked up by its Name key, so the name must match the one the form
            // gives its file text box.
            return (TextBox)form.Controls["textBoxOverlapFile"];
        }

        private static void Raise(Control control, string handler, EventArgs e)
        {
            // Calls a protected On... method declared on Control by name, so events fire without
            // real keyboard or mouse input.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        private static void TypeAndEnter(MainForm form, string path)
        {
            FileBox(form).Text = path;
            // '\r' is the character that Enter produces, so this acts as pressing Enter after
            // typing the path.
            Raise(FileBox(form), "OnKeyPress", new KeyPressEventArgs('\r'));
            Pump();
        }

        private static DragEventArgs Drag(MainForm form, string handler, string path)
        {
            // The drop data holds one path as a FileDrop array; Effect starts at None, so any
            // Effect the test reads was set by the form's handler.
            DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { path }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Raise(FileBox(form), handler, e);
            return e;
        }

        private static List<object> Pages(MainForm form)
        {
            // Copies the items so the asserts can compare them by value with lists of boxed ints.
            return new List<object>(form.comboBoxPageNum.Items.Cast<object>());
        }

        /// <summary>
        /// A PDF of the given page count, with a correct cross-reference table.
        /// </summary>
        private string WritePdf(string name, int pageCount)
        {
            List<string> objects = new List<string>();
            // Object 1 is the catalog, the page objects follow, and the Pages node is inserted at
            // index 1 so it becomes object 2. With 3 pages, Kids is "3 0 R 4 0 R 5 0 R " and there
            // are 5 objects.
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pageCount; i++) {
                kids.Append(3 + i).Append(" 0 R ");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>");
            }
            objects.Insert(1, "<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++) {
                // The offset is taken before each object is written; with ASCII text, character
                // counts equal byte offsets.
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            // The subsection starts at object 0 and has one more entry than there are objects,
            // because entry 0 is the free-list head.
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets) {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");

            string path = Path.Combine(folder, name);
            // ASCII keeps each byte offset in the table matching the character position counted
            // above.
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }
        #endregion

        #region (表示)
        [Fact]
        public void ShowPlacesTheFormAtTheOwnersCornerAtHalfTransparency()
        {
            Form owner = ShowOwner(150, 90);
            MainForm form = ShowMainForm(owner);

            Assert.True(form.Visible);
            Assert.True(API.IsShowMainForm(owner.Handle));
            // The overlay's top-left corner sits on the screen point of the owner's client-area
            // origin.
            Assert.Equal(owner.PointToScreen(Point.Empty), form.Location);
            Assert.Equal(5, API.GetMainFormTransparency(owner.Handle));
            // 透過率の初期値を読むためにビューアを再描画
            Assert.Equal(5, drawnTransparency);

            // 別の文書には別のフォーム
            Form second = ShowOwner(300, 200);
            Assert.NotSame(form, ShowMainForm(second));
        }
        #endregion

        #region (非表示)
        [Fact]
        public void HideAndUserCloseKeepTheSameFormAndItsChoices()
        {
            Form owner = ShowOwner(100, 100);
            MainForm form = ShowMainForm(owner);
            // Index 2 is later read back as transparency 2, so the list index is the value the API
            // reports.
            form.comboBoxTransparency.SelectedIndex = 2;

            API.HideMainForm(owner.Handle);
            Assert.False(API.IsShowMainForm(owner.Handle));

            API.ShowMainForm(owner.Handle, owner.Handle);
            Assert.True(form.Visible);
            // Showing again reuses the hidden instance instead of building a new one.
            Assert.Same(form, owner.OwnedForms[0]);
            Assert.Equal(2, API.GetMainFormTransparency(owner.Handle));

            // 閉じるボタンは隠すだけ
            form.Close();
            Pump();
            Assert.False(form.IsDisposed);
            Assert.False(API.IsShowMainForm(owner.Handle));
            Assert.Equal(2, API.GetMainFormTransparency(owner.Handle));
        }
        #endregion

        #region (破棄)
        [Fact]
        public void DestroyDropsTheFormAndALaterShowBuildsAFreshOne()
        {
            Form owner = ShowOwner(100, 100);
            MainForm form = ShowMainForm(owner);
            form.comboBoxTransparency.SelectedIndex = 2;

            API.DestoryMainForm(owner.Handle);
            Assert.False(API.IsShowMainForm(owner.Handle));
            // After destroy, the document reads like an unknown one: transparency 0, the same
            // default SessionTests expects.
            Assert.Equal(0, API.GetMainFormTransparency(owner.Handle));

            API.ShowMainForm(owner.Handle, owner.Handle);
            Pump();
            Assert.True(API.IsShowMainForm(owner.Handle));
            // The rebuilt form starts from the initial transparency of 5, not the 2 chosen before
            // destroy.
            Assert.Equal(5, API.GetMainFormTransparency(owner.Handle));
        }
        #endregion

        #region (重ね表示ファイルの選択)
        [Fact]
        public void TypedOrDroppedPdfFillsThePageList()
        {
            Form owner = ShowOwner(100, 100);
            MainForm form = ShowMainForm(owner);
            string threePages = WritePdf("three.pdf", 3);
            // A non-ASCII file name checks that the path survives the drop and the read-back
            // unchanged.
            string japanese = WritePdf("重ね表示テスト.pdf", 2);

            TypeAndEnter(form, threePages);
            // The list shows 1-based page numbers, while the API reports the 0-based index of the
            // chosen page.
            Assert.Equal(new List<object> { 1, 2, 3 }, Pages(form));
            Assert.Equal(0, API.GetMainFormPDFPageNum(owner.Handle));
            Assert.Equal(threePages, API.GetMainFormPDFPath(owner.Handle));

            Assert.Equal(DragDropEffects.Copy, Drag(form, "OnDragEnter", japanese).Effect);
            Drag(form, "OnDragDrop", japanese);
            Assert.Equal(new List<object> { 1, 2 }, Pages(form));
            Assert.Equal(japanese, API.GetMainFormPDFPath(owner.Handle));
        }

        [Fact]
        public void MissingUnreadableOrEmptyPathGivesNoPages()
        {
            Form owner = ShowOwner(100, 100);
            MainForm form = ShowMainForm(owner);
            string text = Path.Combine(folder, "note.pdf");
            File.WriteAllText(text, "not a PDF");

            // 存在しないファイルのドロップは受け付けない
            Assert.Equal(DragDropEffects.None, Drag(form, "OnDragEnter", Path.Combine(folder, "missing.pdf")).Effect);

            TypeAndEnter(form, WritePdf("two.pdf", 2));
            // A file that is not a PDF, entered after a good one, clears the earlier pages and
            // sets the page number back to -1.
            TypeAndEnter(form, text);
            Assert.Empty(Pages(form));
            Assert.Equal(-1, API.GetMainFormPDFPageNum(owner.Handle));

            TypeAndEnter(form, WritePdf("one.pdf", 1));
            // An empty path also clears the list left by the previous file.
            TypeAndEnter(form, "");
            Assert.Empty(Pages(form));
        }
        #endregion

        #region (ページと透過率の選択)
        [Fact]
        public void ChosenPageAndTransparencyAreReadBackAndRedrawTheViewer()
        {
            Form owner = ShowOwner(100, 100);
            MainForm form = ShowMainForm(owner);
            TypeAndEnter(form, WritePdf("four.pdf", 4));

            // Index 2 is the entry "3"; both the API and the viewer's repaint report the index 2.
            form.comboBoxPageNum.SelectedIndex = 2;
            Pump();
            Assert.Equal(2, API.GetMainFormPDFPageNum(owner.Handle));
            Assert.Equal(2, drawnPage);

            form.comboBoxTransparency.SelectedIndex = 10;
            Pump();
            Assert.Equal(10, API.GetMainFormTransparency(owner.Handle));
            Assert.Equal(10, drawnTransparency);
        }
        #endregion
    }
}
