/*
 * Tests the ctrlNotepad control on a shown WinForms form. The constructor docks the control, takes
 * its one inner RichTextBox, and sets "max" as a keyword and "let" as a reserved word, which the
 * colouring test depends on. Tests set Text or raise the inner controls' protected On... methods
 * through Fixtures.Raise, then read colours, raised events, painted pixels, selections and cursor
 * positions. xUnit builds a fresh instance for each test, and Dispose then disposes its form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GeneralControls;
using Xunit;

namespace WinForms.Tests
{
    public class CtrlNotepadTests : IDisposable
    {
        readonly Form form = new Form();
        readonly ctrlNotepad notepad = new ctrlNotepad { Dock = DockStyle.Fill };
        readonly RichTextBox edit;

        public CtrlNotepadTests()
        {
            form.Controls.Add(notepad);
            form.Show();
            // Single throws unless the control holds exactly one RichTextBox.
            edit = notepad.Controls.OfType<RichTextBox>().Single();
            notepad.SetKeyword(new List<String> { "max" });
            notepad.SetReservedWord(new List<String> { "let" });
        }

        public void Dispose() => form.Dispose();

        Color ColorAt(int index)
        {
            // Reading a colour moves the selection to that one character, so later selection
            // checks must set their own.
            edit.Select(index, 1);
            return edit.SelectionColor;
        }

        [Fact]
        public void TextIsColouredLineByLine()
        {
            List<String> detected = new List<String>();
            notepad.KeywordDetected += (sender, keyword) => detected.Add(keyword);
            // Index map: 0 is the "l" of "let", 4 "x", 8 the "m" of "max", 11 and 13 its brackets,
            // 21 the first ";" of ";;", 29 the "(" that starts line three, and 33 the second "/"
            // of "//".
            notepad.Text = "let x = max(1)\nlet y ;; note\n(a // b";

            // Expected: "let" green, plain text black, "max" blue, the brackets after it red, both
            // comment marks green, and the bracket at 29 black.
            Assert.Equal(Color.Green.ToArgb(), ColorAt(0).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ColorAt(4).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ColorAt(8).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ColorAt(11).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), ColorAt(13).ToArgb());
            Assert.Equal(Color.Green.ToArgb(), ColorAt(21).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), ColorAt(29).ToArgb());
            Assert.Equal(Color.Green.ToArgb(), ColorAt(33).ToArgb());
            // Distinct lets the keyword event fire any number of times, as long as it names only
            // "max".
            Assert.Equal(new[] { "max" }, detected.Distinct());
        }

        [Fact]
        public void TypingReportsTheWordAndPassesKeysOn()
        {
            List<String> words = new List<String>();
            Keys released = Keys.None;
            notepad.LetterKeyPressed += (sender, keybuffer) => words.Add(keybuffer);
            notepad.KeyUp += (sender, e) => released = e.KeyCode;

            // For "a", "b", space and "c" the reports are "a", "ab" and "c": the space is not
            // reported and the next word starts a new buffer.
            foreach (char c in "ab c")
                Fixtures.Raise(edit, "OnKeyPress", new KeyPressEventArgs(c));
            // A key released in the inner box must reach handlers on the notepad's own KeyUp with
            // the same key code.
            Fixtures.Raise(edit, "OnKeyUp", new KeyEventArgs(Keys.C));

            Assert.Equal(new[] { "a", "ab", "c" }, words);
            Assert.Equal(Keys.C, released);
        }

        [Fact]
        public void LineNumbersArePainted()
        {
            notepad.Text = "one\ntwo";
            PictureBox numbers = notepad.Controls.OfType<PictureBox>().Single();
            // The line-number PictureBox is painted onto a white bitmap of its own size.
            Bitmap bitmap = new Bitmap(numbers.Width, numbers.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                Fixtures.Raise(numbers, "OnPaint", new PaintEventArgs(g, numbers.ClientRectangle));
            }
            // Index i maps to column i % width and row i / width, so this covers the top 40 rows
            // and passes if any pixel there is darker than brightness 0.8.
            Assert.Contains(Enumerable.Range(0, bitmap.Width * 40), i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).GetBrightness() < 0.8f);
        }

        [Fact]
        public void CursorPositionAndHighlightedLine()
        {
            notepad.Text = "first\nsecond";
            // Line indexes start at 0, so 1 selects "second".
            notepad.HighlightLine(1);
            Assert.Equal("second", edit.SelectedText);
            Assert.Equal(new Point(2, 1), notepad.GetCursorPosition());
            notepad.SelectionStart = 3;
            Assert.Equal(new Point(1, 4), notepad.GetCursorPosition());
        }

        [Fact]
        public void DroppedFilesArePassedOn()
        {
            string[] dropped = null;
            notepad.DragDrop += (sender, e) => dropped = (string[])e.Data.GetData(DataFormats.FileDrop);
            // A file drop on the inner box must reach the notepad's DragDrop handlers with the
            // same list of paths.
            Fixtures.Raise(edit, "OnDragDrop", Fixtures.FileDrop("/tmp/a.txt"));
            Assert.Equal(new[] { "/tmp/a.txt" }, dropped);
        }

        [Fact]
        public void TabBecomesTabSizeSpaces()
        {
            // The box is tested on its own, with no form.
            MyRichtextBox box = new MyRichtextBox { TabSize = 4 };
            Message down = Message.Create(IntPtr.Zero, 0x100, IntPtr.Zero, IntPtr.Zero);
            object[] args = { down, Keys.Tab };
            // ProcessCmdKey is protected, so it is called by reflection with a built message and
            // the Tab key.
            bool handled = (bool)typeof(MyRichtextBox).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(box, args);
            Assert.True(handled);
            // Handling Tab inserts TabSize spaces, four here, and reports the key handled.
            Assert.Equal("    ", box.Text);
        }
    }
}
