/*
 * Settings page that opens on its second pivot item when reached with the query value
 * fromnoteeditor=true.
 */
using System;
using System.Windows;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;

namespace Notepad
{
    public partial class Settings : PhoneApplicationPage
    {
        public Settings()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string navigatedFromNoteEditor;
            // The match is exact and case-sensitive; a missing key or any other value keeps the
            // default pivot.
            if (NavigationContext.QueryString.TryGetValue("fromnoteeditor", out navigatedFromNoteEditor) && navigatedFromNoteEditor.Equals("true"))
            {
                SettingsPivot.SelectedIndex = 1;
            }
            base.OnNavigatedTo(e);
        }
    }
}
