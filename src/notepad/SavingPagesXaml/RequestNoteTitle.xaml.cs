/*
 * Collects a note title and writes the note text, held in the app-wide FileTextForTransfer field,
 * to a .txt file in isolated storage. It works either on a new note or as a rename, which also
 * removes the old file and its pinned tile. OnNavigatedTo picks the mode and names from the query
 * string, and the Loaded handler reads the existing text in rename mode. The save handler then
 * validates the title, normalizes it into NewFileName, writes the file, clears the shared text and
 * navigates to the folder list; Cancel returns to the editor or the folder list depending on the
 * mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Linq;

//Page used to request new file title and save text.  Also used when renaming.
//Does not display file extension.

namespace Notepad
{
    public partial class RequestNoteTitle : PhoneApplicationPage
    {
        string FileText { get; set; }
        List<char> GenDelimiters { get; set; }
        string FilePath { get; set; }
        string FileParentDirectory { get; set; }
        string NewFileName { get; set; }
        /// <summary>
        /// Set only by the overwrite prompt and never reset here, so once the user agrees, later
        /// saves from this page instance are not stopped by an existing file.
        /// </summary>
        bool OverwriteAllowed { get; set; }
        /// <summary>
        /// Either "new" or "rename", taken from the query string; the save, cancel and Loaded
        /// handlers all branch on it.
        /// </summary>
        string PageMode { get; set; }
        string OriginalFileName { get; set; } //Used when renaming.  Allows this file to be deleted.
        bool IsLoaded { get; set; }
        ShellTile currTile { get; set; }

        void ApplicationBarSaveButton_Click_Animation(object sender, EventArgs e)
        {
            try
            {
                #region No invalid file name and file does not exist (or overwrite allowed)
                // FileDoesNotExist sits left of the ||, so it always runs once the title is valid,
                // and it refreshes NewFileName before the write. When the file exists it returns
                // false, but if the user accepted the overwrite prompt, OverwriteAllowed lets this
                // same test pass.
                if (FileNameIsValid(FileNameTextBox.Text) && (FileDoesNotExist() || OverwriteAllowed))
                {
                    #region Disable buttons while saving
                    (base.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
                    (base.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = false;
                    SavingProgressBar.Visibility = Visibility.Visible;
                    #endregion

                    #region Save new file
                    using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // FileMode.Create truncates an existing file, which is how an accepted
                        // overwrite replaces it.
                        using (StreamWriter writer = new StreamWriter(new IsolatedStorageFileStream(System.IO.Path.Combine(FilePath, NewFileName), System.IO.FileMode.Create, FileAccess.Write, isoFile)))
                        {
                            writer.Write((Application.Current as App).FileTextForTransfer);
                        }

                        // Deletion is skipped when the names differ only in letter case. The tile
                        // found by the Loaded handler is removed together with the old file.
                        if (PageMode.Equals("rename") && !string.Equals(OriginalFileName, NewFileName, StringComparison.OrdinalIgnoreCase)) //Delete old file if rename action.
                        {
                            isoFile.DeleteFile(System.IO.Path.Combine(FilePath, OriginalFileName));

                            if (currTile != null)
                            {
                                currTile.Delete();
                            }
                        }

                        (Application.Current as App).FileTextForTransfer = "";
                    }
                    #endregion

                    // Navigation happens only after a successful write; when a check fails, the
                    // user stays on the page with the title unchanged.
                    ApplicationBarSaveButton_Click(sender, e);
                }
                #endregion
            }
            catch (Exception)
            {
                (base.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
                (base.ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = true;
                // Any exception from the checks, the write or the delete lands here, so the
                // buttons disabled for the save are restored before the message appears.
                SavingProgressBar.Visibility = Visibility.Collapsed;

                string message = "This is most likely caused by the presence of illegal characters in the filename.\r\r" +
                    "Please remove any unusual characters and retry.";

                MessageBox.Show(message, "File not created", MessageBoxButton.OK);
            }
        }

        void ApplicationBarSaveButton_Click(object sender, EventArgs e)
        {
            //Navigate back to ListAllNotes, as all save/navigation logic is handled in OnNavigatedTo event.
            NavigationService.Navigate(new Uri(string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?directory={0}&filepath={1}", Uri.EscapeDataString(FileParentDirectory), Uri.EscapeDataString(FilePath)), UriKind.Relative));
        }

        /// <summary>
        /// Rejects a title containing any character from GenDelimiters (reporting the first one
        /// found), or one that trims to empty or to exactly ".txt". For example, " .txt" fails
        /// while "a.txt" passes. The parameter hides the NewFileName property, so the raw text-box
        /// value is checked before any extension is added.
        /// </summary>
        bool FileNameIsValid(string NewFileName) //Causes Save to fail if filename incopmatible.
        {
            foreach (char delim in GenDelimiters)
            {
                if (NewFileName.Contains(delim)) //Avoids errors.
                {
                    MessageBox.Show(string.Format("The note title cannot include the character '{0}'.", delim), "Invalid file name", MessageBoxButton.OK);
                    return false;
                }
            }

            if (NewFileName.Trim().Equals("") || NewFileName.Trim().Equals(".txt")) //Avoids errors.
            {
                MessageBox.Show("The note title cannot be blank or \".txt\". Please provide an alternate file name.", "Invalid file name", MessageBoxButton.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Normalizes the title into NewFileName and returns true when no file of that name exists
        /// under FilePath. When one does, it asks whether to overwrite, stores the answer in
        /// OverwriteAllowed and returns false.
        /// </summary>
        bool FileDoesNotExist() //If not, asks whether to overwite (setting is a result).
        {
            #region Clean up file name

            NewFileName = FileNameTextBox.Text;

            // For example, "Shopping" becomes "Shopping.txt", "Shopping.txt  " is trimmed at the
            // end to "Shopping.txt", and "Plan.TXT" is kept as is because the test lowercases
            // first.
            if (!NewFileName.ToLower().EndsWith(".txt"))
            {
                if (NewFileName.ToLower().TrimEnd().EndsWith(".txt"))
                {
                    NewFileName = NewFileName.TrimEnd();
                }
                else
                {
                    NewFileName = NewFileName + ".txt";
                }
            }

            #endregion

            #region Check for file existence

            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isoFile.FileExists(System.IO.Path.Combine(FilePath, NewFileName)))
                {
                    OverwriteAllowed = MessageBox.Show("A file with that name already exists in the current directory. Would you like to overwrite it?", "Overwrite Existing?", MessageBoxButton.OKCancel) == MessageBoxResult.OK;
                    return false;
                }
                else { return true; }
            }

            #endregion
        }

        void ApplicationBarCancelButton_Click_Animation(object sender, EventArgs e)
        {
            ApplicationBarCancelButton_Click(sender, e);
        }

        /// <summary>
        /// Any mode other than "new" or "rename" leads to no navigation.
        /// </summary>
        void ApplicationBarCancelButton_Click(object sender, EventArgs e)
        {
            //Go back to ListAllNotes or NoteEditor, as appropriate.
            if (PageMode.Equals("new"))
                NavigationService.Navigate(new Uri(string.Format("/NoteEditor.xaml?filepath={0}&directory={1}", Uri.EscapeDataString(FilePath), Uri.EscapeDataString(FileParentDirectory)), UriKind.Relative));
            else if (PageMode.Equals("rename"))
                NavigationService.Navigate(new Uri(string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?filepath={0}&directory={1}", Uri.EscapeDataString(FilePath), Uri.EscapeDataString(FileParentDirectory)), UriKind.Relative));
        }

        /// <summary>
        /// Selects only the part before a trailing ".txt", so typing replaces the title but keeps
        /// the extension. For "Shopping.txt", the length 12 minus 4 selects 8 characters,
        /// "Shopping"; any other text is selected whole.
        /// </summary>
        private void FileNameTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = (TextBox)sender;

            if (tBox.Text.ToLower().TrimEnd().EndsWith(".txt"))
            {
                FileNameTextBox.Select(0, FileNameTextBox.Text.TrimEnd().Length - 4);
            }
            else
            {
                FileNameTextBox.SelectAll();
            }
        }

        private void FileNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        public RequestNoteTitle()
        {
            InitializeComponent();
            #region Initialize constants for filename testing
            // Holds the invalid path characters plus a fixed set of extra ones. A character in
            // both lists is simply checked twice, since any single match rejects the title.
            GenDelimiters = new List<char>();

            foreach (char delim in System.IO.Path.GetInvalidPathChars())
            {
                GenDelimiters.Add(delim);
            }

            foreach (char delim in new char[] { '\\', '/', '?', '#', '*', '`', '"', ':' })
            {
                GenDelimiters.Add(delim);
            }
            #endregion

            FilePath = "";
            FileParentDirectory = ""; //For UI design purposes, set to "".

            IsLoaded = false; //Used to prevent all events in OnNavigatedTo from being doubled.
        }
        
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            #region Handles bug where if user navigates back to this page, then uses FNTBox key and presses return, OnNavigatedTo will occur twice.

            // On a second arrival the page goes back, but the rest of this method still runs and
            // re-reads the query string.
            if (IsLoaded)
            {
                NavigationService.GoBack();
            }
            else
            {
                IsLoaded = true;
            }
            
            #endregion

            base.OnNavigatedTo(e);

            #region If saving a new note
            string filename = "";
            string path = "";
            string directory = "";

            // New mode needs filename, path and directory, while rename mode needs filepath
            // instead of path. The rename test runs second, so a query with both path and filepath
            // ends in rename mode; with neither, the mode and names keep their earlier values.
            if (NavigationContext.QueryString.TryGetValue("filename", out filename)
                && NavigationContext.QueryString.TryGetValue("path", out path)
                && NavigationContext.QueryString.TryGetValue("directory", out directory))
            {
                PageMode = "new";
                NewFileName = filename;
                FilePath = path;
                FileParentDirectory = directory;
            }
            #endregion

            #region If renaming existing note
            if (NavigationContext.QueryString.TryGetValue("filename", out filename)
                && NavigationContext.QueryString.TryGetValue("filepath", out path)
                && NavigationContext.QueryString.TryGetValue("directory", out directory))
            {
                PageMode = "rename";
                FilePath = path;
                NewFileName = filename;
                // OriginalFileName keeps the name as passed in, for deleting the old file and
                // finding its tile, while NewFileName is later replaced by the normalized title.
                OriginalFileName = filename;
                FileParentDirectory = directory;
            }
            #endregion

            FileNameTextBox.Text = NewFileName;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            FileNameTextBox.Focus();
            SavingProgressBar.Visibility = Visibility.Visible;

            // In rename mode, the file's text is loaded into FileTextForTransfer so the save can
            // write it under the new name; in new mode, this handler leaves that field alone.
            if (PageMode.Equals("rename")) //If rename paged, loads note text for transfer to NoteEditor on save.
            {
                #region Transfer file data to NoteEditor
                using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // If the file is missing, the shared text keeps its previous value and only a
                    // message is shown.
                    if (isoFile.FileExists(System.IO.Path.Combine(FilePath, NewFileName)))
                    {
                        using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(System.IO.Path.Combine(FilePath, NewFileName), System.IO.FileMode.Open, isoFile)))
                        {
                            (Application.Current as App).FileTextForTransfer = reader.ReadToEnd();
                        }
                    }
                    else { MessageBox.Show("The selected file does not exist. This may be caused by navigating to this page using the hardware back key.", "File does not exist", MessageBoxButton.OK); } //If user navigates using back key.
                }

                Listing pinItem = new Listing(OriginalFileName, "document", FilePath);
                string navUri = pinItem.BuildUri(FileParentDirectory, FilePath);
                // Captures the first pinned tile whose link contains the listing's URI for the
                // original name, or null; the save deletes it together with the old file.
                currTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(navUri)); //Gets corresponding active tile, if it exists.
                #endregion
            }

            SavingProgressBar.Visibility = Visibility.Collapsed;
        }
    }
}
