/*
 * Turns a RichTextBox into a code editor, with a painted line-number gutter on its left,
 * parenthesis matching and colouring of keywords, reserved words and comments. Each text change
 * recolours the caret's line, or every line a Ctrl+V paste spans, through MarkParentheses, which
 * works by moving the selection and setting SelectionColor. While that runs, WM_SETREDRAW suspends
 * painting and mSkipTextChangedEvent blocks re-entry. Scrolling and edits invalidate the gutter,
 * whose Paint handler derives line spacing from the editor's visible character range. Keyword
 * lists given to SetKeyword and SetReservedWord only affect later colouring, such as a Refresh or
 * a Text assignment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GeneralControls
{
    public partial class ctrlNotepad : UserControl
    {
        /// <summary>
        /// Raised after every editor key-down, once any Ctrl+V paste has been handled, with this
        /// control as sender and the editor's own event arguments.
        /// </summary>
        public event KeyDownHandler KeyDown;
        public delegate void KeyDownHandler(object sender, KeyEventArgs e);

        /// <summary>
        /// Raised for real key releases and also with a synthetic ControlKey argument when the
        /// editor gains focus or its selection moves outside of colouring.
        /// </summary>
        public event KeyUpHandler KeyUp;
        public delegate void KeyUpHandler(object sender, KeyEventArgs e);

        /// <summary>
        /// Raised by MarkParentheses with the word in its typed case each time a keyword is
        /// coloured, so the same keyword fires again whenever its line is recoloured.
        /// </summary>
        public event KeywordDetectedHandler KeywordDetected;
        public delegate void KeywordDetectedHandler(object sender, string keyword);

        /// <summary>
        /// Carries the run of letters, underscores and colons typed since the last other character.
        /// </summary>
        public event LetterKeyPressedHandler LetterKeyPressed;
        public delegate void LetterKeyPressedHandler(object sender, string keybuffer);

        /// <summary>
        /// Forwards drops on the editor; RtEdit_DragEnter only offers the Copy effect for file
        /// lists.
        /// </summary>
        public event DragEventHandler DragDrop;
        public delegate void DragDropHandler(object sender, DragEventArgs e);
        /// <summary>
        /// Chooses which point of the text's bounding box DrawText places on the anchor point.
        /// </summary>
        public enum TextAlignments
        {
            UpperLeft, UpperCenter, UpperRight,
            MiddleLeft, MiddleCenter, MiddleRight,
            LowerLeft, LowerCenter, LowerRight,
        }

        /// <summary>
        /// Both lists hold upper-case entries, and MarkParentheses upper-cases each word before
        /// lookup, so matching ignores case.
        /// </summary>
        protected List<String> mKeywords = new List<String>();
        protected List<String> mReservedWords = new List<String>();
        private const Int32 WM_SETREDRAW = 11;
        /// <summary>
        /// True while colouring moves the selection, so TextChanged and SelectionChanged ignore the
        /// edits colouring itself causes.
        /// </summary>
        private bool mSkipTextChangedEvent = false;
        /// <summary>
        /// Caret position at the start of a Ctrl+V paste; -1 means no paste is pending for the next
        /// TextChanged.
        /// </summary>
        private Int32 mPasteStartPos = -1;
        private String mKeybuffer = "";

        /// <summary>
        /// Used only with WM_SETREDRAW, where wParam 0 stops the editor repainting and 1 lets it
        /// repaint again.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);

        public ctrlNotepad()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            pbLnNum.Paint += new PaintEventHandler(pbLnNum_Paint);
            rtEdit.TextChanged += new EventHandler(rtEdit_TextChanged);
            rtEdit.VScroll += new EventHandler(rtEdit_VScroll);
            rtEdit.KeyDown += new KeyEventHandler(rbEdit_KeyDown);
            rtEdit.KeyUp += new KeyEventHandler(rbEdit_KeyUp);
            rtEdit.KeyPress += RtEdit_KeyPress;
            rtEdit.GotFocus += RtEdit_GotFocus;
            rtEdit.SelectionChanged += RtEdit_SelectionChanged;
            this.SizeChanged += new EventHandler(ctrlNotepad_SizeChanged);
            // Eight tab stops spaced 25 pixels apart; tabs beyond the last stop are left to the
            // RichTextBox default.
            rtEdit.SelectionTabs = new int[] { 25, 50, 75, 100, 125, 150, 175, 200 };
            rtEdit.AllowDrop = true;
            rtEdit.DragEnter += RtEdit_DragEnter;
            rtEdit.DragDrop += RtEdit_DragDrop;
        }

        private void RtEdit_DragDrop(object sender, DragEventArgs e)
        {
            if (DragDrop != null)
            {
                DragDrop.Invoke(this, e);
            }
        }

        private void RtEdit_DragEnter(object sender, DragEventArgs e)
        {
            // Only file lists get the Copy effect; any other drag keeps the effect it arrived
            // with.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void RtEdit_SelectionChanged(object sender, EventArgs e)
        {
            /* the colouring moves the selection character by character */
            if (mSkipTextChangedEvent)
            {
                return;
            }
            // Callers listening for key-up, for example to show the caret position, thus also run
            // for mouse clicks and arrow moves.
            KeyUp?.Invoke(this, new KeyEventArgs(Keys.ControlKey));
        }

        private void RtEdit_GotFocus(object sender, EventArgs e)
        {
            KeyUp?.Invoke(this, new KeyEventArgs(Keys.ControlKey));
        }

        private void RtEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Example: typing "ab" raises LetterKeyPressed with "a" and then "ab"; a space, digit,
            // backspace or any other character clears the buffer without raising it.
            if (e.KeyChar == ' ')
            {
                mKeybuffer = "";
            }
            else if (Char.IsLetter(e.KeyChar) || e.KeyChar == '_' || e.KeyChar == ':')
            {
                mKeybuffer += e.KeyChar;
                LetterKeyPressed?.Invoke(this, mKeybuffer);
            }
            else
            {
                mKeybuffer = "";
            }
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                // The gutter draws with rtEdit.Font, so keeping both in step keeps line numbers
                // the same size as the text.
                rtEdit.Font = value;
            }
        }
        public override String Text
        {
            get
            {
                return rtEdit.Text;
            }
            set
            {
                rtEdit.Text = value;
                // Refresh recolours every line, where the TextChanged raised by the assignment
                // only recolours the caret's line.
                Refresh();
            }
        }
        public Int32 SelectionStart
        {
            get
            {
                return rtEdit.SelectionStart;
            }
            set
            {
                rtEdit.SelectionStart = value;
            }
        }

        private void rbEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.V)
            {
                // TextChanged colours every line from this position's line to the caret's line
                // after the paste.
                mPasteStartPos = rtEdit.SelectionStart;
                ((RichTextBox)sender).Paste(DataFormats.GetFormat("Text"));
                // Marks the key handled so the editor does not paste a second time, and the pasted
                // data is taken as plain text only.
                e.Handled = true;
            }
            KeyDown?.Invoke(this, e);
        }
        private void rbEdit_KeyUp(object sender, KeyEventArgs e)
        {
            KeyUp?.Invoke(this, e);
        }
        private void rtEdit_VScroll(object sender, EventArgs e)
        {
            pbLnNum.Invalidate();
        }
        private void ctrlNotepad_SizeChanged(object sender, EventArgs e)
        {
            // Example: a client area of 540 by 339 with a 40-pixel gutter puts the editor at x 40,
            // 500 wide and 339 high.
            int height = this.ClientSize.Height;
            pbLnNum.Location = new Point(0, 0);
            pbLnNum.Height = height;

            rtEdit.Left = pbLnNum.Width;
            rtEdit.Top = 0;
            rtEdit.Width = this.ClientSize.Width - rtEdit.Left;
            rtEdit.Height = height;
        }
        private void rtEdit_TextChanged(object sender, EventArgs e)
        {
            if (mSkipTextChangedEvent)
            {
                return;
            }

            // Line count may have changed, so the numbers are redrawn even when colouring is
            // skipped.
            pbLnNum.Invalidate();

            /* do the parenthesis highlighting */
            int cline = rtEdit.GetLineFromCharIndex(rtEdit.SelectionStart);

            /* make sure not to update control */
            SendMessage(rtEdit.Handle, WM_SETREDRAW, 0, 0);

            /* make sure not to endlessly loop on Text_Changed event */
            mSkipTextChangedEvent = true;

            /* this is called when text has been pasted */
            if (mPasteStartPos > -1)
            {
                int startline = rtEdit.GetLineFromCharIndex(mPasteStartPos);
                for (int i = startline; i <= cline; i++)
                {
                    MarkParentheses(i);
                }
                mPasteStartPos = -1;
            }
            else
            {
                /* edit just ocurred at the current line ... handle that */
                MarkParentheses(cline);
            }

            /* let control update */
            SendMessage(rtEdit.Handle, WM_SETREDRAW, 1, 0);
            // Painting was off during colouring, so the editor is invalidated to show the new
            // colours once redraw is back on.
            rtEdit.Invalidate();
            mSkipTextChangedEvent = false;
        }

        private void pbLnNum_Paint(object sender, PaintEventArgs e)
        {
            /* compute the first index in our richtextbox */
            Point pnt = new Point(0, 0);
            // Character under the editor's top-left corner, i.e. the first visible one.
            int FirstIndex = rtEdit.GetCharIndexFromPosition(pnt);

            /* get the line */
            int FirstLine = rtEdit.GetLineFromCharIndex(FirstIndex);

            /* compute our last index in the richtextbox */
            pnt.X = rtEdit.ClientSize.Width;
            pnt.Y = rtEdit.ClientSize.Height;
            // Taking the caret when it lies further down keeps a number drawn for a caret on a
            // new, still empty last line.
            int LastIndex = Math.Max(rtEdit.GetCharIndexFromPosition(pnt), rtEdit.SelectionStart);

            /* get the line */
            int LastLine = rtEdit.GetLineFromCharIndex(LastIndex);

            /* get position from start and the next line */
            Point StartPos = rtEdit.GetPositionFromCharIndex(FirstIndex);
            Point NextPos = rtEdit.GetPositionFromCharIndex(LastIndex);

            int LnHeight = (NextPos.Y - StartPos.Y) / Math.Max(1, LastLine - FirstLine);

            /* compute padding */
            int lftwidth = pbLnNum.Width - 8;

            // Line indexes are zero-based, so i + 1 is drawn, right-aligned 8 pixels in from the
            // gutter's right edge.
            for (int i = FirstLine; i <= LastLine; ++i)
            {
                /* just draw it, dynamically computing spacing and upper position */
                DrawText(e.Graphics, rtEdit.Font,
                    new Point(lftwidth, ((i - FirstLine) * LnHeight) + StartPos.Y),
                    (i + 1).ToString(), Color.Gray, 0, TextAlignments.UpperRight);
            }
        }

        /// <summary>
        /// Recolours one line character by character: all text goes black, each ")" and the
        /// innermost open "(" go red, a word before "(", ")" or a delimiter goes blue if it is a
        /// keyword, a reserved word goes green only before a delimiter, and "//" or ";;" turns the
        /// rest of the line green. Example: "SUM(a)" with keyword SUM colours SUM blue and raises
        /// KeywordDetected, then colours positions 3 and 5 red. The caret is restored at the end.
        /// </summary>
        private void MarkParentheses(Int32 LnID)
        {
            Int32 CurNode = rtEdit.SelectionStart;

            /* edit caused last line to be deleted */
            if (LnID >= rtEdit.Lines.Length)
            {
                // A deleted last line leaves the caret's line index past the end of Lines, so
                // there is nothing to colour.
                return;
            }

            String CurLine = rtEdit.Lines[LnID];
            Int32 FirstChar = rtEdit.GetFirstCharIndexFromLine(LnID);

            Stack<int> LastParentheses = new Stack<int>();
            String KeyWdBuffer = "";

            for (Int32 rt = 0; rt < CurLine.Length; ++rt)
            {
                String strCurChar = CurLine.Substring(rt, 1);
                // Each character is first reset to black, so colours from an earlier pass do not
                // linger after edits.
                rtEdit.SelectionStart = FirstChar + rt;
                rtEdit.SelectionLength = 1;
                rtEdit.SelectionColor = Color.Black;
                if (strCurChar == "(")
                {
                    // Positions are kept relative to the line; an unmatched "(" stays black.
                    LastParentheses.Push(rt);
                    if (KeyWdBuffer != "")
                    {
                        if (mKeywords.Contains(KeyWdBuffer.ToUpper()))
                        {
                            rtEdit.SelectionStart = FirstChar + rt - KeyWdBuffer.Length;
                            rtEdit.SelectionLength = KeyWdBuffer.Length;
                            rtEdit.SelectionColor = Color.Blue;
                            KeywordDetected?.Invoke(this, KeyWdBuffer);
                        }
                        KeyWdBuffer = "";
                    }
                }
                else if (strCurChar == ")")
                {
                    if (LastParentheses.Count > 0)
                    {
                        // The stack pairs each ")" with the nearest still-open "(", so nested
                        // pairs match innermost first.
                        Int32 befPos = LastParentheses.Pop();
                        /* highlight matching one */
                        rtEdit.SelectionStart = FirstChar + befPos;
                        rtEdit.SelectionLength = 1;
                        rtEdit.SelectionColor = Color.Red;

                        /* and set our string to red */
                        rtEdit.SelectionLength = 0;
                        rtEdit.SelectionStart = FirstChar + rt;
                        rtEdit.SelectionLength = 1;
                        rtEdit.SelectionColor = Color.Red;
                        rtEdit.SelectionLength = 0;

                    }
                    // A word just before ")" is only checked against keywords, never reserved
                    // words.
                    if (mKeywords.Contains(KeyWdBuffer.ToUpper()))
                    {
                        rtEdit.SelectionStart = FirstChar + rt - KeyWdBuffer.Length;
                        rtEdit.SelectionLength = KeyWdBuffer.Length;
                        rtEdit.SelectionColor = Color.Blue;
                        KeywordDetected?.Invoke(this, KeyWdBuffer);
                    }
                    KeyWdBuffer = "";
                }
                else if (rt + 1 < CurLine.Length && (CurLine.Substring(rt, 2) == "//" || CurLine.Substring(rt, 2) == ";;"))
                {
                    // Comment marker found: the rest of the line turns green and the caret is
                    // restored here because this branch returns before the restore at the end.
                    rtEdit.SelectionStart = FirstChar + rt;
                    rtEdit.SelectionLength = CurLine.Length - rt;
                    rtEdit.SelectionColor = Color.Green;
                    rtEdit.SelectionStart = CurNode;
                    rtEdit.SelectionLength = 0;
                    rtEdit.SelectionColor = Color.Black;
                    rtEdit.ResumeLayout();
                    return;
                }
                else if ("+-*/^,[]{}= ".IndexOf(strCurChar) > -1)
                {
                    // Characters outside this set, such as ".", ";" or digits, become part of the
                    // word instead of ending it.
                    if (mKeywords.Contains(KeyWdBuffer.ToUpper()))
                    {
                        rtEdit.SelectionStart = FirstChar + rt - KeyWdBuffer.Length;
                        rtEdit.SelectionLength = KeyWdBuffer.Length;
                        rtEdit.SelectionColor = Color.Blue;
                        KeywordDetected?.Invoke(this, KeyWdBuffer);
                    }
                    else if (mReservedWords.Contains(KeyWdBuffer.ToUpper()))
                    {
                        rtEdit.SelectionStart = FirstChar + rt - KeyWdBuffer.Length;
                        rtEdit.SelectionLength = KeyWdBuffer.Length;
                        rtEdit.SelectionColor = Color.Green;
                    }
                    KeyWdBuffer = "";
                }
                else
                {
                    KeyWdBuffer += strCurChar;
                }
            }
            // Colouring moved the selection, so the caret saved on entry is put back with an empty
            // selection and black typing colour.
            rtEdit.SelectionStart = CurNode;
            rtEdit.SelectionLength = 0;
            rtEdit.SelectionColor = Color.Black;
        }
        /// <summary>
        /// Recolours every line with painting and TextChanged handling suspended, the same way
        /// rtEdit_TextChanged does for a single line.
        /// </summary>
        public override void Refresh()
        {
            /* make sure not to endlessly loop on Text_Changed event */
            mSkipTextChangedEvent = true;
            /* make sure not to update control */
            SendMessage(rtEdit.Handle, WM_SETREDRAW, 0, 0);

            /* handle each line */
            for (Int32 i = 0; i < rtEdit.Lines.Length; ++i)
            {
                MarkParentheses(i);
            }

            /* let control update */
            SendMessage(rtEdit.Handle, WM_SETREDRAW, 1, 0);
            rtEdit.Invalidate();
            mSkipTextChangedEvent = false;
        }
        public Point GetCursorPosition()
        {
            int ln = rtEdit.GetLineFromCharIndex(rtEdit.SelectionStart);
            int ch = rtEdit.SelectionStart - rtEdit.GetFirstCharIndexFromLine(ln);
            return new Point(ln + 1, ch + 1);
        }

        public void SetKeyword(List<String> keywords)
        {
            // Replaces the list rather than adding to it and stores entries upper-cased to match
            // MarkParentheses' lookup.
            mKeywords.Clear();
            foreach (String keyword in keywords)
            {
                mKeywords.Add(keyword.ToUpper());
            }
        }
        public void SetReservedWord(List<String> reserved_words)
        {
            // Same replacement and upper-casing as SetKeyword, for words coloured green before
            // delimiters.
            mReservedWords.Clear();
            foreach (String rword in reserved_words)
            {
                mReservedWords.Add(rword.ToUpper());
            }
        }

        #region UTILITY_FUNCTIONS
        /// <summary>
        /// Draws a string rotated by ang degrees about pos, offset so that the point chosen by
        /// align sits on pos.
        /// </summary>
        private void DrawText(Graphics g, Font fnt, Point pos, String str, Color c, double ang,
            TextAlignments align)
        {
            SizeF size = g.MeasureString(str, fnt);

            /* create a move element and a rotate element and just append 
             * these two matricies */
            Matrix moveel = new Matrix();
            moveel.Translate(pos.X, pos.Y);

            /* rotate it */
            Matrix rotel = new Matrix();
            rotel.Rotate((float)ang);

            /* tack together and set */
            moveel.Multiply(rotel);
            // Translation is applied after rotation, so the text rotates about pos rather than the
            // origin.
            g.Transform = moveel;
            moveel.Dispose();
            rotel.Dispose();

            /* compute spot to draw at */
            Point textloc = new Point((int)(-0.5 * size.Width), (int)(-0.5 * size.Height));

            // Offsets are in the rotated frame; example: with UpperRight a label 20 wide is drawn
            // from x -20, so its right edge ends on pos.
            switch (align)
            {
                case TextAlignments.LowerCenter:
                    textloc.X = (int)(-0.5 * size.Width);
                    textloc.Y = (int)(-size.Height);
                    break;

                case TextAlignments.LowerLeft:
                    textloc.X = 0;
                    textloc.Y = (int)(-size.Height);
                    break;

                case TextAlignments.LowerRight:
                    textloc.X = (int)(-size.Width);
                    textloc.Y = (int)(-size.Height);
                    break;

                case TextAlignments.MiddleCenter:
                    textloc.X = (int)(-0.5 * size.Width);
                    textloc.Y = (int)(-0.5 * size.Height);
                    break;

                case TextAlignments.MiddleLeft:
                    textloc.X = 0;
                    textloc.Y = (int)(-0.5 * size.Height);
                    break;

                case TextAlignments.MiddleRight:
                    textloc.X = (int)(-size.Width);
                    textloc.Y = (int)(-0.5 * size.Height);
                    break;

                case TextAlignments.UpperCenter:
                    textloc.X = (int)(-0.5 * size.Width);
                    textloc.Y = 0;
                    break;

                case TextAlignments.UpperLeft:
                    textloc.X = 0;
                    textloc.Y = 0;
                    break;

                case TextAlignments.UpperRight:
                    textloc.X = (int)(-size.Width);
                    textloc.Y = 0;
                    break;

                default:
                    break;
            }
            using (SolidBrush brush = new SolidBrush(c))
            {
                g.DrawString(str, fnt, brush, textloc);
            }

            /* restore our identity matrix */
            g.ResetTransform();
        }
        /// <summary>
        /// Compares the Euclidean distance, truncated to an integer, with the tolerance; example:
        /// (0,0) and (3,4) are 5 apart, so tol 5 gives true.
        /// </summary>
        public static bool IsOnPoint(Point pnt, Point mousepos, Int32 tol)
        {
            Int32 dx = pnt.X - mousepos.X;
            Int32 dy = pnt.Y - mousepos.Y;
            Int32 dist = (Int32)Math.Sqrt(dx * dx + dy * dy);
            if (dist <= tol)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Selects the whole text of a line, or clears the selection length when the line does not
        /// exist.
        /// </summary>
        public void HighlightLine(Int32 LnID)
        {
            Int32 FirstChar = rtEdit.GetFirstCharIndexFromLine(LnID);
            // A negative first index means the line index is past the last line.
            if (FirstChar < 0)
            {
                rtEdit.SelectionLength = 0;
                return;
            }
            rtEdit.Select(FirstChar, rtEdit.Lines[LnID].Length);
        }
        #endregion
    }
    //Using extended rich textbox for tab size change ability, mostly for C# code alighment
    public class MyRichtextBox : RichTextBox
    {
        /// <summary>
        /// Handles WM_KEYDOWN (0x100) and WM_SYSKEYDOWN (0x104) only; every other message and key
        /// goes to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message Msg, Keys KeyData)
        {
            if (Msg.Msg == 0x100 || Msg.Msg == 0x104)
            {
                if (KeyData == Keys.Tab)
                {
                    // Keeps the selected text and appends TabSize spaces after it; returning true
                    // keeps the Tab from moving focus or inserting a tab character.
                    this.SelectedText = this.SelectedText + new string(' ', TabSize);
                    return true;
                }
            }
            return base.ProcessCmdKey(ref Msg, KeyData);
        }
        /// <summary>
        /// Number of spaces one Tab inserts, shown in the designer's property grid under Settings.
        /// </summary>
        [Browsable(true)]
        [Category("Settings")]
        public int TabSize { get; set; } = 20;
    }
}
