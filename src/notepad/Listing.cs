/*
 * Holds the values one row of a folder or note list binds to, and derives the display values from
 * the file name and type when it is built. Both constructors set ListingType and FileName before
 * calling SetSpecificProperties. That method picks font size, margins, icon and display name for
 * document rows, or for any other type treated as a folder. BuildUri turns a row back into the
 * page address that opens it, and CompareTo lets a list of rows be sorted by shown name.
 * ApplicationShouldExit is a separate exception type with no members of its own.
 */
using System;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Notepad {
    public class Listing : IComparable<Listing>{
        private string _filename;
        private string _displayName;
        private string _ListingType;
        private int _fontSize;
        private string _filePath;
        private int _StackPanelHeight;
        private string _TBName;
        /// <summary>
        /// Left at its default Visible for folder rows; only documents set it to Collapsed.
        /// </summary>
        private Visibility _ImageVisibility;
        private Visibility _SPVisibility;
        private BitmapImage _ImageSource;
        private Thickness _LeftMargin;
        private Thickness _ListBoxItemMargin;

        public string FileName {
            get { return this._filename; }
            set { this._filename = value; }
        }

        public string DisplayName {
            get { return this._displayName; }
            set { this._displayName = value; }
        }

        public string ListingType {
            get { return this._ListingType; }
            set { this._ListingType = value; }
        }

        public int FontSize {
            get { return this._fontSize; }
            set { this._fontSize = value; }
        }

        public string FilePath {
            get { return this._filePath; }
            set { this._filePath = value; }
        }

        public int StackPanelHeight {
            get { return this._StackPanelHeight; }
            set { this._StackPanelHeight = value; }
        }

        /// <summary>
        /// Copied from DisplayName at the end of each constructor, so later DisplayName changes
        /// don't update it.
        /// </summary>
        public string TBName {
            get { return this._TBName; }
            set { this._TBName = value; }
        }

        public Visibility ImageVisibility {
            get { return this._ImageVisibility; }
            set { this._ImageVisibility = value; }
        }

        public Visibility StackPanelVisibility {
            get { return this._SPVisibility; }
            set { this._SPVisibility = value; }
        }

        public BitmapImage ImageSource {
            get { return this._ImageSource; }
            set { this._ImageSource = value; }
        }

        public Thickness LeftMargin {
            get { return this._LeftMargin; }
            set { this._LeftMargin = value; }
        }

        public Thickness ListBoxItemMargin {
            get { return this._ListBoxItemMargin; }
            set { this._ListBoxItemMargin = value; }
        }

        public Listing(string filename, string type, string filepath) {
            this.ListingType = type;
            this.FileName = filename;
            // FilePath starts as the parent path joined with the name. SetSpecificProperties then
            // clears it for documents and for the .. row.
            this.FilePath = Path.Combine(filepath, filename);
            SetSpecificProperties();  // Depends on FileType being set already, to either folder or document
            this.TBName = this.DisplayName;
        }

        public Listing(string filename, string type, string filepath, int indentNumber) {
            this.FilePath = filepath;
            this.ListingType = type;
            this.FileName = filename;
            // Picker rows start at a base of 10 and move right 30 units per level: indent 1 gives
            // 40.
            this.LeftMargin = new Thickness(10 + 30 * indentNumber, 0, 0, 0);
            SetSpecificProperties();
            // Must follow SetSpecificProperties, which sets the base size. A folder at indent 2
            // ends at 50 - 14 = 36.
            this.FontSize -= (7 * indentNumber);
            this.TBName = this.DisplayName;
        }

        private void SetSpecificProperties() {
            // Only the exact string document is treated as a note; every other type gets the
            // folder look.
            if (this.ListingType.Equals("document")) {
                this.FontSize = 46;
                this.ImageVisibility = Visibility.Collapsed;
                SetDisplayName();
                this.FilePath = "";
                this.ListBoxItemMargin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                this.FontSize = 50;
                this.DisplayName = this.FileName;
                // In reference to the "..", or back folder, button
                if (this.DisplayName.Equals("..")) {
                    this.FilePath = "";
                }
                this.ListBoxItemMargin = new Thickness(0, 0, 0, 15);
                // Set colors for folder icon images
                string _ImgSource = ((System.Windows.Media.Color)Application.Current.Resources["PhoneBackgroundColor"] == System.Windows.Media.Colors.Black) 
                    ? "/Images/folder.open.white.png" 
                    : "/Images/folder.open.black.png";
                ImageSource = new BitmapImage(new Uri(_ImgSource, UriKind.Relative));   
            }
        }

        // Trim off .txt from display title
        private void SetDisplayName() {
            // Full names are shown only when the setting exists and is true. Otherwise the last
            // four characters are dropped, which fits a .txt name: note.txt shows as note.
            bool displayFileExtensions;
            // Check the IsolatedStorageSetting for control of the display of the FileExtension
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("DisplayFileExtensionSetting", out displayFileExtensions) && displayFileExtensions == true) {
                this.DisplayName = this.FileName;
            }
            else
            {
                this.DisplayName = this.FileName.TrimEnd().Substring(0, this.FileName.Length - 4);
            }
        }

        public int CompareTo(Listing other) {
            // Uses string.CompareTo on DisplayName, a culture-sensitive comparison, so sorted rows
            // follow what the user sees rather than FileName.
            return this.DisplayName.CompareTo(other.DisplayName);
        }

        /// <summary>
        /// The FilePath parameter shadows the property, and both branches use the parameter. A note
        /// opens NoteEditor with its name, that path and CurrentDirectory as parentdirectory. A
        /// folder opens ListAllNotes with the path joined to its DisplayName: root and a give
        /// filepath root\a with directory=a.
        /// </summary>
        public string BuildUri(string CurrentDirectory, string FilePath) {
            if (this.ListingType.Equals("document")) {
                return string.Format("/NoteEditor.xaml?filename={0}&filepath={1}&parentdirectory={2}",
                    Uri.EscapeDataString(this.FileName),
                    Uri.EscapeDataString(FilePath),
                    Uri.EscapeDataString(CurrentDirectory));
            }
            else
            {
                return string.Format("/ViewingFoldersXaml/ListAllNotes.xaml?filepath={0}&directory={1}",
                    Uri.EscapeDataString(Path.Combine(FilePath, this.DisplayName)),
                    Uri.EscapeDataString(this.DisplayName));
            }
        }
    }

    public class ApplicationShouldExit : System.Exception {
        public ApplicationShouldExit() : base() { }
    }
}
