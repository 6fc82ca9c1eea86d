using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using notepad;
using Xunit;

namespace WinForms.Tests
{
    public class NotepadTests : IDisposable
    {
        readonly Frm_main main = new Frm_main();

        public NotepadTests()
        {
            main.Show();
            main.Activate();
            Application.DoEvents();
        }

        public void Dispose()
        {
            // Unchanged children close without asking.
            foreach (Frm_children child in main.MdiChildren)
                child.txt_body.Text = "";
            main.Dispose();
        }

        Frm_children Child(string text)
        {
            Frm_children child = new Frm_children();
            child.MdiParent = main;
            child.DragFileOpen(new[] { Fixtures.TempFile(text) });
            child.Show();
            child.Activate();
            Application.DoEvents();
            return child;
        }

        static string PathOf(Frm_children child) => child.Text;

        [Fact]
        public void StartsWithOneEmptyChild()
        {
            Assert.Single(main.MdiChildren);
            Assert.Equal("", ((Frm_children)main.MdiChildren[0]).txt_body.Text);
        }

        [Fact]
        public void SaveWritesTheActiveChildAndSaveAllWritesEvery()
        {
            main.MdiChildren[0].Close();
            Frm_children first = Child("one");
            Frm_children second = Child("two");
            second.txt_body.Text = "two changed";
            main.MIF_save.Enabled = main.MIF_saveall.Enabled = true;

            main.MIF_save.PerformClick();
            Assert.Equal("two changed", File.ReadAllText(PathOf(second)));
            Assert.Equal("one", File.ReadAllText(PathOf(first)));

            first.txt_body.Text = "one changed";
            main.MIF_saveall.PerformClick();
            Assert.Equal("one changed", File.ReadAllText(PathOf(first)));
        }

        [Fact]
        public void PrintDrawsTheActiveChildsText()
        {
            Child(string.Join("\r\n", Enumerable.Repeat("printed text", 20)));
            PrintDocument document = (PrintDocument)typeof(Frm_main).GetField("printDocument", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            Bitmap page = new Bitmap(850, 1100);
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                Fixtures.Raise(document, "OnPrintPage", new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null));
            }

            Func<Rectangle, bool> inked = r => Enumerable.Range(r.Left, r.Width).Any(x => Enumerable.Range(r.Top, r.Height).Any(y => page.GetPixel(x, y).GetBrightness() < 0.5f));
            Assert.True(inked(new Rectangle(100, 100, 200, 100)));
            Assert.False(inked(new Rectangle(0, 0, 100, 1100)));
        }

        [Fact]
        public void FilesDroppedOnTheMainWindowOpenInChildren()
        {
            string a = Fixtures.TempFile("alpha"), b = Fixtures.TempFile("beta");
            Fixtures.Raise(main, "OnDragDrop", Fixtures.FileDrop(a, b));

            Frm_children[] opened = main.MdiChildren.Cast<Frm_children>().Where(c => c.Text == a || c.Text == b).ToArray();
            Assert.Equal(new[] { "alpha", "beta" }, opened.Select(c => c.txt_body.Text).OrderBy(t => t));
        }

        [Fact]
        public void FilesDroppedOnAChildAreReadIntoIt()
        {
            Frm_children child = (Frm_children)main.MdiChildren[0];
            string path = Fixtures.TempFile("dropped");
            Fixtures.Raise(child, "OnDragDrop", Fixtures.FileDrop(path));
            Assert.Equal("dropped", child.txt_body.Text);
            Assert.Equal(path, child.Text);
        }

        [Fact]
        public void WindowMenuArrangesTheChildren()
        {
            Child("a");
            main.MIW_layer.Enabled = main.MIW_draw.Enabled = true;
            main.MIW_draw.PerformClick();
            Frm_children[] children = main.MdiChildren.Cast<Frm_children>().ToArray();
            Assert.Equal(children[0].Width, children[1].Width);
            Assert.Equal(children[0].Left, children[1].Left);
            main.MIW_layer.PerformClick();
            Assert.NotEqual(children[0].Left, children[1].Left);
        }

        [Fact]
        public void EditMenuEditsTheText()
        {
            Frm_children child = (Frm_children)main.MdiChildren[0];
            TextBox box = child.txt_body;
            box.Text = "hello world";

            child.MenuItem14.PerformClick();
            Assert.Equal(11, box.SelectionLength);
            box.Select(0, 6);
            child.MenuItem7.PerformClick();
            Assert.Equal("world", box.Text);

            box.Select(0, 5);
            child.MenuItem4.PerformClick();
            Assert.Equal("", box.Text);
            child.MenuItem6.PerformClick();
            Assert.Equal("world", box.Text);

            child.MenuItem15.PerformClick();
            Assert.StartsWith("world" + DateTime.Now.ToString().Substring(0, 8), box.Text);
        }

        [Fact]
        public void FormatMenuTogglesWrapAndStatusBar()
        {
            Frm_children child = (Frm_children)main.MdiChildren[0];
            child.MenuItem16.PerformClick();
            Assert.False(child.txt_body.WordWrap);
            Assert.False(child.MenuItem16.Checked);
            child.MenuItem18.PerformClick();
            Assert.False(child.Stsbar.Visible);
            child.MenuItem18.PerformClick();
            Assert.True(child.Stsbar.Visible);
        }

        [Theory]
        [InlineData(1, "行:1　　列:2")]
        [InlineData(4, "行:2　　列:1")]
        public void StatusBarShowsLineAndColumn(int caret, string expected)
        {
            Frm_children child = (Frm_children)main.MdiChildren[0];
            child.txt_body.Text = "ab\r\ncd\r\nef";
            child.txt_body.SelectionStart = caret;
            Assert.Equal(expected, child.checkrow());
        }
    }
}
