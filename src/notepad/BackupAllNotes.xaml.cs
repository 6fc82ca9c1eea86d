/*
 * Collects the text of every note file under the storage's root folder and its subfolders, and
 * hands it to the phone's email composer as one message body. Accept_Click asks GetAllFiles for
 * root-prefixed paths. GetAllFiles relies on GetAllDirectories to walk the folder tree
 * depth-first. OnNavigatedTo remembers the folder the page was opened from, and Cancel_Click uses
 * those two values to return to that folder's listing.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Notepad {
    public partial class BackupAllNotes : PhoneApplicationPage {

        /// <summary>
        /// Raw query-string values saved by OnNavigatedTo. They stay null unless the page was
        /// opened with both keys, and Cancel_Click escapes them back into the return URI.
        /// </summary>
        private string _filepath { get; set; }
        private string _directory { get; set; }

        public BackupAllNotes() {
            InitializeComponent();
        }

        private void Accept_Click(object sender, System.EventArgs e) {
            // Each existing file adds a header with its path, then its whole text, in the order
            // GetAllFiles returns them. A root note n.txt and a note a/m.txt give two such blocks.
            // A listed path that no longer exists only costs a message box: the loop keeps going,
            // and the email is still composed with whatever was read.
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                List<string> AllFiles = GetAllFiles("root/*", myIsolatedStorage);
                StringBuilder emailBody = new StringBuilder();
                // Get the text of all the note files
                foreach (string fileName in AllFiles) {
                    if (myIsolatedStorage.FileExists(fileName)) {
                        using (var myReader = new StreamReader(new IsolatedStorageFileStream(fileName, FileMode.Open, myIsolatedStorage))) {
                            emailBody.Append("\r\r---- " + fileName + " ----\r\r" + myReader.ReadToEnd());
                        }
                    }
                    else {
                        // File wasn't found at path provided
                        string errorText = string.Format("There was an error finding the file at {0}. Backing up will continue, but without that file's text.", fileName);
                        MessageBox.Show(errorText, "File not found", MessageBoxButton.OK);
                    }
                }
                // Email the file list to the user
                EmailComposeTask emailComposeTask = new EmailComposeTask();
                emailComposeTask.Body = emailBody.ToString();
                emailComposeTask.Subject = "Notepad App Backup";
                // Show opens the composer with the subject and body filled in. No recipient is
                // set, so the user still chooses one and sends.
                emailComposeTask.Show();
            }
        }

        public static List<string> GetAllFiles(string pattern, IsolatedStorageFile storeFile) {
            string filter = Path.GetFileName(pattern);
            List<string> fileNames = new List<string>();
            // Manually pull root files; [path]/* will list all files, not just the ones in the first layer directory
            foreach (string file in storeFile.GetFileNames(pattern)) {
                fileNames.Add("root/" + file);
            }
            List<string> directories = GetAllDirectories("root/*", storeFile);
            foreach (string directory in directories) {
                // Directory names come back relative to root, such as a/b, so root/ is added again
                // both for the query and for the stored path.
                foreach (string file in storeFile.GetFileNames("root/" + directory + "/" + filter)) {
                    fileNames.Add("root/" + directory + "/" + file);
                }
            }
            return fileNames;
        }

        // Get and return a list of all the sub directories
        public static List<string> GetAllDirectories(string pattern, IsolatedStorageFile storeFile) {
            string BackTo = Path.GetDirectoryName(pattern);
            if (BackTo != "") {
                BackTo += "/";
            }
            var directories = new List<string>(storeFile.GetDirectoryNames(pattern));
            for (int i = 0, z = directories.Count; i < z; i++) {
                string temp = directories[i] + "/";
                List<string> nest = GetAllDirectories(BackTo + temp + "*", storeFile);

                for (int j = 0; j < nest.Count; j++) {
                    nest[j] = temp + nest[j];
                }

                // Inserting the nested names right after their parent keeps each subtree under it.
                // Moving i and z past them stops the loop from recursing into entries that already
                // hold full relative paths.
                directories.InsertRange(i + 1, nest);
                i += nest.Count;
                z += nest.Count;
            }
            return directories;
        }

        private void Cancel_Click_Animate(object sender, System.EventArgs e) {
            Cancel_Click(sender, e);
        }

        private void Cancel_Click(object sender, System.EventArgs e) {
            // Returns to ListAllNotes for the folder this page was opened from, using the values
            // OnNavigatedTo stored.
            string BackTo = string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?filepath={0}&directory={1}", System.Uri.EscapeDataString(this._filepath), System.Uri.EscapeDataString(this._directory));
            NavigationService.Navigate(new System.Uri(BackTo, System.UriKind.Relative));
        }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            string directory = "";
            string filepath = "";
            // Both keys must be present for either to be stored. With only one, the fields keep
            // their earlier values.
            if (this.NavigationContext.QueryString.TryGetValue("directory", out directory) &&
                this.NavigationContext.QueryString.TryGetValue("filepath", out filepath)) {
                this._directory = directory;
                this._filepath = filepath;
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
