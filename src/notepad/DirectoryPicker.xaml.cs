/*
 * Shows the root folder and every subfolder as an indented list, and acts on the folder the user
 * taps. Opened without a note, a tap just opens that folder in ListAllNotes. Opened with filename
 * and filepath in the query, a tap moves that note there: it copies the text to the new path,
 * deletes the original and removes a pinned tile that still points at the old folder. The
 * constructor builds the list once from GetAllDirectories. OnNavigatedTo captures the note to move
 * and sends a returning user straight back a page.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace Notepad {
    public partial class DirectoryPicker : PhoneApplicationPage {

        /// <summary>
        /// Bound to the list box. The first entry is root with an empty path, followed by each
        /// subfolder in sorted depth-first order.
        /// </summary>
        private ObservableCollection<Listing> myDirectories { get; set; }
        /// <summary>
        /// Name of the note to move. It stays null when the page is opened without filename and
        /// filepath, which switches the selection handler to browsing.
        /// </summary>
        private string FileName { get; set; }
        /// <summary>
        /// Full store path of the note to move, built from the query's filepath joined with
        /// filename.
        /// </summary>
        private string FilePath { get; set; }
        /// <summary>
        /// False until the first OnNavigatedTo. Any later arrival at this page goes back instead of
        /// showing the picker again.
        /// </summary>
        private bool IsLoaded { get; set; }

        public DirectoryPicker() {
            InitializeComponent();
            this.myDirectories = new ObservableCollection<Listing>();
            FillDirectoriesCollection();
            myDirectoriesListBox.DataContext = myDirectories;
            IsLoaded = false;
        }

        private void FillDirectoriesCollection() {
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                // List the root folder directory first
                myDirectories.Add(new Listing("root", "directory", "", 0));
                List<string> directories = GetAllDirectories("root\\*", myIsolatedStorage);
                foreach (string directory in directories) {
                    // Each entry keeps its relative path, such as a/b, but shows only its last
                    // segment, b. It is indented by depth, so a/b gets indent 1 while top-level a
                    // shares indent 0 with root.
                    myDirectories.Add(new Listing(GetDirectoryName(directory), "directory", directory, GetIndentNumber(directory)));
                }
            }
        }

        private void ListBoxItem_ManipulationStarted(object sender, ManipulationStartedEventArgs e) { }

        private void ListBoxItem_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e) { }
        
        // Process user selection
        private void myDirectoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // OnNavigatedTo resets the selection to -1, which raises this event again. The guard
            // keeps that reset from being treated as a choice.
            if (myDirectoriesListBox.SelectedIndex != -1) {
                
                MovingFileProgressBar.Visibility = Visibility.Visible;
                Listing selectedDirectory = (Listing)e.AddedItems[0];
                // Opened with no note to move, the chosen folder opens in ListAllNotes, root with no keys
                if (this.FileName == null) {
                    // Root has an empty FilePath and opens the list with no query. For a/b the
                    // query carries directory=b and filepath=a\b, because the slashes from the
                    // directory walk are swapped for backslashes.
                    NavigationService.Navigate(new Uri(selectedDirectory.FilePath.Equals("") ? "/ViewingFoldersXaml/ListAllNotes.xaml"
                        : string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?directory={0}&filepath={1}", Uri.EscapeDataString(selectedDirectory.FileName), Uri.EscapeDataString(selectedDirectory.FilePath.Replace('/', '\\'))), UriKind.Relative));
                }
                // Do the actual moving here, check for failures
                else if (TryMoveFile(selectedDirectory.FilePath)) {
                    // Navigate to root folder upon success
                    NavigationService.Navigate(new Uri("/ViewingFoldersXaml/ListAllNotes.xaml", UriKind.Relative));
                }
                MovingFileProgressBar.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds the destination as root\ plus the chosen folder's path joined with the note name.
        /// Root gives root\n.txt for a note n.txt. Returns false when MoveAllowed refuses, and true
        /// once it allows the move and the copy goes through.
        /// </summary>
        private bool TryMoveFile(string DestinationPath) {
            // IsolatedStorageFile.Move method variant not supported on WP7
            string FileContents = "";
            string BackTo = "root\\" + Path.Combine(DestinationPath, this.FileName);
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                if (MoveAllowed(myIsolatedStorage, BackTo)) {
                    // Write and then delete original file
                    bool read = false;
                    bool wrote = false;
                    using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(this.FilePath, FileMode.Open, myIsolatedStorage))) {
                        FileContents = reader.ReadToEnd();
                        read = true;
                    }
                    using (StreamWriter writer = new StreamWriter(new IsolatedStorageFileStream(BackTo, FileMode.Create, myIsolatedStorage))) {
                        writer.Write(FileContents);
                        wrote = true;
                    }
                    // Delete original if there was no error in read/write
                    if (read == true && wrote == true) {
                        // Delete the previously pinned app bar tile
                        myIsolatedStorage.DeleteFile(this.FilePath);
                        // Strips the separator and file name off FilePath to get the note's old
                        // folder: root\a\n.txt with FileName n.txt gives root\a. The tile match
                        // looks for the editor URI carrying that name and folder up to
                        // parentdirectory=, so a tile with any parentdirectory value matches.
                        string OldPartialNavigationUri = this.FilePath.Substring(0, this.FilePath.Length - this.FileName.Length - 1);
                        string partialNavUri = string.Format("/NoteEditor.xaml?filename={0}&filepath={1}&parentdirectory=", Uri.EscapeDataString(this.FileName), Uri.EscapeDataString(OldPartialNavigationUri));
                        ShellTile tileToDelete = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(partialNavUri));
                        if (tileToDelete != null) {
                            tileToDelete.Delete();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refuses in three cases: the destination path equals the note's current path, the note is
        /// no longer at its path (with no message), or a file of that name already sits at the
        /// destination. Only a present source with a free destination returns true.
        /// </summary>
        private bool MoveAllowed(IsolatedStorageFile myIsolatedStorage, string NewFilePath) {
            // File can't be moved to the same folder it's in currently
            if (this.FilePath.Equals(NewFilePath)) {
                MessageBox.Show("目标目录是相同的初始目录。", "移动错误", MessageBoxButton.OK);
                return false;
            }
            else if (myIsolatedStorage.FileExists(this.FilePath)) {
                if (myIsolatedStorage.FileExists(NewFilePath)) {
                    MessageBox.Show("A file with this name already exists in the destination directory.", "Error moving file", MessageBoxButton.OK);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        // Get and return a list of all the sub directories
        public static List<string> GetAllDirectories(string pattern, IsolatedStorageFile storeFile) {
            string DirectoryWithoutPattern = Path.GetDirectoryName(pattern);
            if (DirectoryWithoutPattern != "") {
                DirectoryWithoutPattern += "/";
            }
            var directories = new List<string>(storeFile.GetDirectoryNames(pattern));
            directories.Sort();
            for (int i = 0, z = directories.Count; i < z; i++) {
                string temp = directories[i] + "/";
                List<string> nest = GetAllDirectories(DirectoryWithoutPattern + temp + "*", storeFile);

                for (int j = 0; j < nest.Count; j++) {
                    nest[j] = temp + nest[j];
                }

                directories.InsertRange(i + 1, nest);
                // Skipping i and z past the inserted entries keeps the loop from recursing into
                // them a second time.
                i += nest.Count;
                z += nest.Count;
            }
            return directories;
        }

        // Return just the name of the directory without the full path that's in there
        private string GetDirectoryName(string directory) {
            // Accepts either separator: a/b and a\b both give b.
            string[] directories = directory.Split(new char[] { '\\', '/' });
            return directories[directories.Length - 1];
        }

        private int GetIndentNumber(string directory) {
            string[] directories = directory.Split(new char[] { '\\', '/' });
            // Segment count minus one: a gives 0, a/b gives 1, a/b/c gives 2.
            return directories.Count() - 1;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
            // Any arrival after the first sends the user one more page back, so the picker is not
            // shown again. The first arrival only marks the page as loaded.
            if (IsLoaded) {
                // User navigated back
                NavigationService.GoBack();
            }
            else {
                IsLoaded = true;
            }
            base.OnNavigatedTo(e);
            string filename = "";
            string filepath = "";
            if (this.NavigationContext.QueryString.TryGetValue("filename", out filename) &&
                this.NavigationContext.QueryString.TryGetValue("filepath", out filepath)) {
                    this.FileName = filename;
                    this.FilePath = Path.Combine(filepath, filename);
            }
            if (myDirectoriesListBox.SelectedIndex != -1) {
                // Clearing the selection lets the same folder be chosen again, since the list box
                // raises SelectionChanged only when the selection changes.
                myDirectoriesListBox.SelectedIndex = -1;
            }
        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
