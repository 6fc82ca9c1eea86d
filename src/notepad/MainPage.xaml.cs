/*
 * Acts as a launch router. It throws ApplicationShouldExit when a stored IsAppStart flag is
 * present and false; otherwise it navigates to the folder list or the note editor according to the
 * stored OpenToFoldersListSetting, then saves IsAppStart as false.
 */
using System;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;

namespace Notepad
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            #region Handles device restart as desired

            bool isAppStart = false;

            // A missing key makes TryGetValue return false, so the first run passes through; once
            // false is saved below, later arrivals throw for as long as it stays false.
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("IsAppStart", out isAppStart) && !isAppStart)
            {
                throw new ApplicationShouldExit();
            }

            #endregion

            #region Handles navigating to folders list

            bool OpenToFoldersList = false;

            // Reads the same key string that AppSettings uses and, like its default, treats a
            // missing value as false.
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("OpenToFoldersListSetting", out OpenToFoldersList) && OpenToFoldersList)
            {
                NavigationService.Navigate(new System.Uri("/ViewingFoldersXaml/ListAllNotes.xaml", System.UriKind.Relative));
            }
            else //Go to NoteEditor
            {
                NavigationService.Navigate(new System.Uri("/NoteEditor.xaml", System.UriKind.Relative));
            }

            #endregion

            #region Updates values for next call

            IsolatedStorageSettings.ApplicationSettings["IsAppStart"] = false;
            IsolatedStorageSettings.ApplicationSettings.Save();

            #endregion

            base.OnNavigatedTo(e);
        }
    }
}
