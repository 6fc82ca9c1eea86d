/*
 * Helpers shared by the WinForms tests: temp files that hold given text, calling an object's
 * protected On... methods by reflection, and building a file-drop event.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WinForms.Tests
{
    static class Fixtures
    {
        public static string TempFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(path, text);
            return path;
        }

        // Raises an object's own protected event method (OnDragDrop, OnKeyPress, OnPrintPage, ...), as a user's action would.
        public static void Raise(object target, string method, EventArgs e)
        {
            MethodInfo m = null;
            // The walk starts at the runtime type and moves up, and DeclaredOnly makes the most
            // derived declaration win; the method must exist somewhere in the chain.
            for (Type t = target.GetType(); m == null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            m.Invoke(target, new object[] { e });
        }

        public static DragEventArgs FileDrop(params string[] paths)
        {
            // The data holds the paths in the FileDrop format, at point 0,0, with Link as both the
            // allowed and the chosen effect.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.Link, DragDropEffects.Link);
        }
    }
}
