/*
 * Tests the MDI notepad: Frm_main is shown and activated and starts with one empty Frm_children.
 * Child opens a temp file in a new child through DragFileOpen, and that child's title is then the
 * file's path. Tests click menu items with PerformClick, raise protected On... methods through
 * Fixtures.Raise, and check child text, files on disk, child layout and printed pixels. Dispose
 * empties every child before disposing the main form.
 */
using System;
using System.Collections.Generic;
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
            // Processes the queued show and activate messages before a test starts.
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
            // The file is read in before Show, and the child's title becomes its path, as PathOf
            // expects.
            child.DragFileOpen(new[] { Fixtures.TempFile(text) });
            child.Show();
            child.Activate();
            Application.DoEvents();
            return child;
        }

        static string PathOf(Frm_children child) => child.Text;

        [Fact]
        public void StartsWithOneEmptyChildThatCanBeSaved()
        {
            Assert.Single(main.MdiChildren);
            Assert.Equal("", ((Frm_children)main.MdiChildren[0]).txt_body.Text);
            // Under mono the child shows the copy of the merged menu made at its first activation.
            Menu file = main.MdiChildren[0].MergedMenu.MenuItems[0];
            // The main menu's item indexes are used to find the same Save and Save All items in
            // the child's merged copy.
            Assert.True(file.MenuItems[main.MIF_save.Index].Enabled);
            Assert.True(file.MenuItems[main.MIF_saveall.Index].Enabled);
        }

        [Fact]
        public void SaveWritesTheActiveChildAndSaveAllWritesEvery()
        {
            // The starting child is closed, so the second child, shown last, is the active one and
            // the only one Save writes.
            main.MdiChildren[0].Close();
            Frm_children first = Child("one");
            Frm_children second = Child("two");
            second.txt_body.Text = "two changed";
            main.MIF_save.Enabled = main.MIF_saveall.Enabled = true;

            main.MIF_save.PerformClick();
            Assert.Equal("two changed", File.ReadAllText(PathOf(second)));
            Assert.Equal("one", File.ReadAllText(PathOf(first)));

            first.txt_body.Text = "one changed";
            // Save All must also write the first child, which Save left alone.
            main.MIF_saveall.PerformClick();
            Assert.Equal("one changed", File.ReadAllText(PathOf(first)));
        }

        [Fact]
        public void ClosingWithAFailedSaveKeepsTheWindow()
        {
            Frm_children child = Child("saved");
            child.txt_body.Text = "changed";
            // A folder where the file was makes the save fail.
            File.Delete(PathOf(child));
            Directory.CreateDirectory(PathOf(child));

            // Answers Yes to the save prompt, then OK to the error.
            Timer answer = new Timer { Interval = 100 };
            answer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    foreach (Button button in box.Controls.OfType<Button>().Where(b => b.Text.Contains("Yes") || b.Text.Contains("OK")))
                        button.PerformClick();
            };
            answer.Start();
            child.Close();
            answer.Stop();

            // After the failed save the child stays open and keeps its edited text.
            Assert.Contains(child, main.MdiChildren);
            Assert.Equal("changed", child.txt_body.Text);
        }

        [Fact]
        public void PrintDrawsTheActiveChildsTextPageAfterPage()
        {
            // Line i holds i x's, so each printed line is wider than the one before it.
            Child(string.Join("\r\n", Enumerable.Range(1, 30).Select(i => new string('x', i))));
            // The print document is a private field of Frm_main, read by reflection.
            PrintDocument document = (PrintDocument)typeof(Frm_main).GetField("printDocument", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            // Margins are in hundredths of an inch; on a 72 dpi sheet a pixel is a point, as on mono's printed page.
            Rectangle margins = new Rectangle(20, 20, 360, 260);
            // 0.72 turns hundredths of an inch into points: 20 becomes 14.4 and 360 becomes 259.2,
            // so ink must lie from 14.4 to 273.6 across and from 14.4 to 201.6 down.
            RectangleF inside = new RectangleF(margins.X * 0.72f, margins.Y * 0.72f, margins.Width * 0.72f, margins.Height * 0.72f);

            // Prints one page and adds the width of each line on it, read from the ink.
            List<int> widths = new List<int>();
            Func<bool> page = () =>
            {
                Bitmap sheet = new Bitmap(400, 300);
                sheet.SetResolution(72, 72);
                PrintPageEventArgs args;
                using (Graphics g = Graphics.FromImage(sheet))
                {
                    g.Clear(Color.White);
                    args = new PrintPageEventArgs(g, margins, new Rectangle(0, 0, 400, 300), null);
                    Fixtures.Raise(document, "OnPrintPage", args);
                }
                bool inkAbove = false;
                for (int y = 0; y < sheet.Height; y++)
                {
                    // LastOrDefault gives 0 for a row with no pixel darker than 0.5, so column 0
                    // counts as blank.
                    int right = Enumerable.Range(0, sheet.Width).LastOrDefault(x => sheet.GetPixel(x, y).GetBrightness() < 0.5f);
                    Assert.True(right == 0 || inside.Contains(right, y));
                    // A run of inked rows is one text line: its first row adds a width, and the
                    // rows below raise it to the widest point.
                    if (right > 0 && !inkAbove) widths.Add(right);
                    if (right > 0) widths[widths.Count - 1] = Math.Max(widths[widths.Count - 1], right);
                    inkAbove = right > 0;
                }
                return args.HasMorePages;
            };

            // Pages are printed until HasMorePages is false, at most 10.
            int pages = 1;
            while (page() && pages < 10) pages++;
            Assert.InRange(pages, 2, 9);
            Assert.Equal(30, widths.Count);
            // 30 widths that strictly increase mean every line printed once, in order, across 2 to
            // 9 pages.
            Assert.True(widths.Zip(widths.Skip(1), (a, b) => a < b).All(wider => wider));

            // The next Print starts again at the top.
            List<int> printed = new List<int>(widths);
            widths.Clear();
            // The extra page printed after the last one must show the same first lines as the
            // first page.
            page();
            Assert.Equal(printed.Take(widths.Count), widths);
        }

        [Fact]
        public void FilesDroppedOnTheMainWindowOpenInChildren()
        {
            string a = Fixtures.TempFile("alpha"), b = Fixtures.TempFile("beta");
            Fixtures.Raise(main, "OnDragDrop", Fixtures.FileDrop(a, b));

            Frm_children[] opened = main.MdiChildren.Cast<Frm_children>().Where(c => c.Text == a || c.Text == b).ToArray();
            // Each dropped file opens in its own child titled with its path; the texts are sorted
            // because the order is not checked.
            Assert.Equal(new[] { "alpha", "beta" }, opened.Select(c => c.txt_body.Text).OrderBy(t => t));
        }

        [Fact]
        public void FilesDroppedOnAChildAreReadIntoIt()
        {
            Frm_children child = (Frm_children)main.MdiChildren[0];
            string path = Fixtures.TempFile("dropped");
            Fixtures.Raise(child, "OnDragDrop", Fixtures.FileDrop(path));
            // A drop on a child replaces its text and makes the dropped path its title.
            Assert.Equal("dropped", child.txt_body.Text);
            Assert.Equal(path, child.Text);
        }

        [Fact]
        public void WindowMenuArrangesTheChildren()
        {
            // With the starting child this makes two children.
            Child("a");
            main.MIW_layer.Enabled = main.MIW_draw.Enabled = true;
            main.MIW_draw.PerformClick();
            Frm_children[] children = main.MdiChildren.Cast<Frm_children>().ToArray();
            // After Draw both children share a width and a left edge; after Layer their left edges
            // differ.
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
            // MenuItem14 selects all 11 characters of "hello world".
            Assert.Equal(11, box.SelectionLength);
            box.Select(0, 6);
            // MenuItem7 deletes the selection "hello ", leaving "world".
            child.MenuItem7.PerformClick();
            Assert.Equal("world", box.Text);
            box.Text = "ab\r\nworld";
            box.Select(2, 0);
            // With no selection, MenuItem7 deletes the character after the caret; at index 2 it
            // removes the whole line break, giving "abworld".
            child.MenuItem7.PerformClick();
            Assert.Equal("abworld", box.Text);
            box.Select(0, 0);
            child.MenuItem7.PerformClick();
            // At index 0, two presses remove "a" and then "b".
            child.MenuItem7.PerformClick();
            Assert.Equal("world", box.Text);

            box.Select(0, 5);
            // MenuItem4 cuts the selected "world", and MenuItem6 pastes it back.
            child.MenuItem4.PerformClick();
            Assert.Equal("", box.Text);
            child.MenuItem6.PerformClick();
            Assert.Equal("world", box.Text);

            child.MenuItem15.PerformClick();
            // MenuItem15 inserts the current date and time after the pasted text; only its first 8
            // characters are compared.
            Assert.StartsWith("world" + DateTime.Now.ToString().Substring(0, 8), box.Text);
        }

        [Fact]
        public void FormatMenuTogglesWrapAndStatusBar()
        {
            Frm_children child = (Frm_children)main.MdiChildren[0];
            child.MenuItem16.PerformClick();
            Assert.False(child.txt_body.WordWrap);
            // MenuItem16 turns word wrap off and clears its own check mark.
            Assert.False(child.MenuItem16.Checked);
            child.MenuItem18.PerformClick();
            // MenuItem18 hides the status bar, and a second click shows it again.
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
