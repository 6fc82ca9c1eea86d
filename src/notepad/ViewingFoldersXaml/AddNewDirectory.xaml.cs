/*
 * Page for creating a folder in isolated storage under the path it was given. OnNavigatedTo
 * records the filepath, directory and type query values. The accept handler trims the typed name,
 * checks it against the character list the constructor builds, checks that no folder of that name
 * exists, creates the folder and navigates to ListAllNotes with the directory and filepath values.
 * Cancel navigates to the same page without creating anything. A failed check shows a message and
 * leaves the page open.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Linq;

namespace Notepad.ViewingFoldersXaml {
    public partial class AddNewItem : PhoneApplicationPage {

        public string CurrentDirectory { get; set; }
        public string CurrentFilePath { get; set; }
        public string Type { get; set; }
        private List<char> GenDelimiters { get; set; }
        private string NewDirectoryName { get; set; }
        private bool IsLoaded { get; set; }
        
        /// <summary>
        /// Validation runs before the existence check, so a name with a path character never
        /// reaches Path.Combine. TrimEnd removes only trailing whitespace, so leading spaces stay
        /// in the name.
        /// </summary>
        private void AcceptButton_Click_Animation(object sender, EventArgs e) {
            // Check that the name is valid
            NewDirectoryName = NewDirectoryNameTextBox.Text.TrimEnd();
            if (DirectoryNameIsValid(NewDirectoryName)) {
                // Ensure that a directory with that name does not already exist in the current directory
                if (DirectoryDoesNotExist()) {
                    AcceptButton_Click(sender, e);
                }
            }
        }

        // Check that the directory does not exist
        private bool DirectoryDoesNotExist() {
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                // The new folder goes under CurrentFilePath, not CurrentDirectory;
                // CurrentDirectory is only passed on in the return link.
                string newDirectoryPath = Path.Combine(CurrentFilePath, NewDirectoryName);
                if (myIsolatedStorage.DirectoryExists(newDirectoryPath)) {
                    MessageBox.Show("A directory with that name already exists in the destination folder. Please specify a different directory name.", "Directory already exists", MessageBoxButton.OK);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Reached only through AcceptButton_Click_Animation, after validation and the existence
        /// check have passed.
        /// </summary>
        private void AcceptButton_Click(object sender, EventArgs e) {
            // Create the new directory
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication()) {
                string newDirectoryPath = Path.Combine(CurrentFilePath, NewDirectoryName);
                myIsolatedStorage.CreateDirectory(newDirectoryPath);
                // Uri.EscapeDataString keeps characters such as '&' in the values from breaking
                // the query string, and it throws ArgumentNullException if OnNavigatedTo did not
                // set both values.
                string AddNewItemUri = string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?directory={0}&filepath={1}",
                    Uri.EscapeDataString(CurrentDirectory),
                    Uri.EscapeDataString(CurrentFilePath));
                NavigationService.Navigate(new Uri(AddNewItemUri, UriKind.Relative));
            }
        }

        // Check that the File name is valid; that it does not contain any of the invalid path characters
        private bool DirectoryNameIsValid(string NewDirectoryName) {
            // Is the name empty? Does it contain any of the characters in the delimiters list?
            foreach (char c in GenDelimiters) {
                // Any character from GenDelimiters rejects the name, and the message names the
                // first one found in list order.
                if (NewDirectoryName.Contains(c)) {
                    MessageBox.Show(string.Format("The note title cannot include the '{0}' character. Please provide an alternate directory name.", c), "Invalid file name", MessageBoxButton.OK);
                    return false;
                }
            }
            // The suffix test ignores case through ToLower, so "Work.TXT" is refused as well as
            // "work.txt".
            if (NewDirectoryName.ToLower().EndsWith(".txt")) {
                MessageBox.Show("Directory names may not end with \".txt.\" This is to prevent confusion in the \"delete item\" function. Please provide an alternate directory name.", "Invalid directory name", MessageBoxButton.OK);
                return false;
            }
            else if (NewDirectoryName.Equals("") ||
                NewDirectoryName.Equals(".txt") ||
                NewDirectoryName.Equals(".")) {
                MessageBox.Show("Directory names may not be an empty string or \".txt.\" Please provide an alternate directory name.", "Invalid directory name", MessageBoxButton.OK);
                return false;
            }
            else if (NewDirectoryName.Equals("..")) {
                // ".." is refused here and "." above, so the new path cannot resolve to the
                // current folder or its parent.
                MessageBox.Show("Directory name may not be \"..\". Please select an alternate directory name.", "Invalid directory name.", MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        private void CancelButton_Click_Animation(object sender, EventArgs e) {
            CancelButton_Click(sender, e);
        }

        private void CancelButton_Click(object sender, EventArgs e) {
            string CancelUri = string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?directory={0}&filepath={1}", 
                Uri.EscapeDataString(CurrentDirectory),
                Uri.EscapeDataString(CurrentFilePath));
            NavigationService.Navigate(new Uri(CancelUri, UriKind.Relative));
        }

        private void NewDirectoryNameTextBox_GotFocus(object sender, RoutedEventArgs e) {
            // Selecting all means the first keystroke replaces the whole current text.
            TextBox my_tb = (TextBox)sender;
            my_tb.SelectAll();
            my_tb.Foreground = new SolidColorBrush(Colors.Black);
        }

        private void NewDirectoryNameTextBox_LostFocus(object sender, RoutedEventArgs e) {
            TextBox my_tb = (TextBox)sender;
            SolidColorBrush mGray = new SolidColorBrush(Color.FromArgb(255, 115, 115, 115));  // #FF737373 in opaque hexadecimal
            my_tb.Foreground = mGray;
        }

        public AddNewItem() {
            InitializeComponent();
            // Generate list of delimiters
            GenDelimiters = new List<char>();
            foreach (char c in Path.GetInvalidPathChars())
                GenDelimiters.Add(c);
            // Backslash, question mark and forward slash are added to the platform's invalid path
            // characters, so a separator cannot turn the name into a nested path.
            foreach (char c in new char[] { '\\', '?', '/' })
                GenDelimiters.Add(c);
            IsLoaded = false;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e) {
            // The first arrival at this instance only marks it as loaded. Any later arrival calls
            // GoBack, and the rest of the method still runs after that.
            if (IsLoaded) {
                NavigationService.GoBack();
            }
            else {
                IsLoaded = true;
            }
            string filepath = "";
            string currentdirectory = "";
            string type = "";
            base.OnNavigatedTo(e);
            NewDirectoryNameTextBox.Focus();
            // The values are stored only when all three keys are present. If any key is missing,
            // none is assigned and the properties keep their previous values, which are null on
            // the first arrival.
            if (this.NavigationContext.QueryString.TryGetValue("filepath", out filepath) &&
                this.NavigationContext.QueryString.TryGetValue("directory", out currentdirectory) &&
                this.NavigationContext.QueryString.TryGetValue("type", out type)) {

                this.CurrentFilePath = filepath;
                this.CurrentDirectory = currentdirectory;
                this.Type = type;
            }
        }
    }
}
