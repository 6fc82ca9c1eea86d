/*
 * Builds one window around a ctrlNotepad, gives it two keywords, two reserved words and sample
 * text, then runs the message loop. The two control events only record a message, and the title is
 * rewritten on each KeyUp.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GeneralControls;

namespace GeneralControlsExample
{
    // Puts one ctrlNotepad on a form and shows in the title what the control reports.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form { Text = "ctrlNotepad example", Width = 640, Height = 400 };
            ctrlNotepad notepad = new ctrlNotepad { Dock = DockStyle.Fill };
            notepad.SetKeyword(new List<String> { "print", "max" });
            notepad.SetReservedWord(new List<String> { "let", "return" });
            String reported = "";
            notepad.KeywordDetected += (sender, keyword) => reported = "Keyword: " + keyword + "  ";
            notepad.LetterKeyPressed += (sender, keybuffer) => reported = "Typed: " + keybuffer + "  ";
            // The title changes only on KeyUp and shows whichever message was recorded last, or
            // none before any event has fired.
            notepad.KeyUp += (sender, e) => form.Text = reported + "Line, column: " + notepad.GetCursorPosition();
            form.Controls.Add(notepad);
            notepad.Text = "let x = max(1, (2 + 3))\nprint(x) // shows x\nreturn x";
            Application.Run(form);
        }
    }
}
