/*
 * Lets the user write a note, save it into a folder in isolated storage (directly or through a
 * title page), and pass its text on to other pages or share it. OnNavigatedTo decides from saved
 * page State or from the query string whether the page edits an existing file ("edit") or starts a
 * new one ("createnew"), and every save, title and menu path branches on that PageMode. Most app
 * bar handlers come in pairs: the _Animation handler hooks the real handler to the title fly-out
 * storyboard's Completed event and starts the exit animations, so the action runs only after they
 * finish. OnNavigatedFrom stores the text and fields in State, which OnNavigatedTo reads back when
 * the page returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace Notepad
{
    public partial class NoteEditor : PhoneApplicationPage
    {
        /// <summary>
        /// Application-wide settings store, read here only for the title display options.
        /// </summary>
        private IsolatedStorageSettings MySettings;
        private string FileName;
        /// <summary>
        /// Folder path that FileName is combined with, such as "root\\" in the landing case.
        /// </summary>
        private string NoteParentFilePath;
        /// <summary>
        /// Folder name, such as "root" or "trash"; "trash" makes the Loaded handler hide the app
        /// bar.
        /// </summary>
        private string NoteParentDirectory;
        /// <summary>
        /// Holds "createnew" or "edit"; set in OnNavigatedTo and switched to "edit" after the first
        /// quick save of a new note.
        /// </summary>
        private string PageMode;
        /// <summary>
        /// Set by typing after the first text change, cleared after saves, and checked before
        /// leaving for the folders list.
        /// </summary>
        private bool TextEdited;
        /// <summary>
        /// Stays false until the first TextChanged event, so the page's own initial fill does not
        /// count as an edit.
        /// </summary>
        private bool PageLoaded;
        private List<char> InvalidChars;
        /// <summary>
        /// True only when the page was reached without any known query parameters, which opens a
        /// new note in root without focusing the text box.
        /// </summary>
        private bool IsLandingPage;
        /// <summary>
        /// Set by the hardware back key so that OnNavigatingFrom plays the exit animations only for
        /// that exit.
        /// </summary>
        private bool BackKeyPressed;
        private IsolatedStorageFile myIso;
        private StreamWriter myWriter;
        private bool FileIsOpen;
        /// <summary>
        /// False on a fresh instance; once true, OnNavigatedTo restores the text from State instead
        /// of reading the query string again.
        /// </summary>
        private bool IsOldInstance;

        /// <summary>
        /// Asks before saving a note that is empty or only whitespace; OK continues, and Cancel
        /// leaves for the notes list with no folder parameters. A new note goes to the title page
        /// after the exit animations, while an edited note is saved in place.
        /// </summary>
        void SaveButton_Click_Animation(object sender, EventArgs e)
        {
            MessageBoxResult Confirmation = MessageBoxResult.OK;

            if (this.NewNoteTextBox.Text.Trim().Equals(String.Empty))
            {
                Confirmation = MessageBox.Show("此文档没有任何内容，你要保存空的文档？", "保存空的文档？", MessageBoxButton.OKCancel);
            }

            if (Confirmation == MessageBoxResult.OK)
            {
                // With QuickSaveByDefaultSetting on, a new note is quick saved too.
                bool QuickSaveByDefault;
                if (this.PageMode.Equals("createnew") && !(MySettings.TryGetValue<bool>("QuickSaveByDefaultSetting", out QuickSaveByDefault) && QuickSaveByDefault))
                {
                    NoteTitleFlyOut_Storyboard.Completed += this.SaveAs_Click;
                    NoteTitleFlyOut_Storyboard.Begin(); NavigatingFrom_GrayOut_Storyboard.Begin();
                }
                else
                {
                    this.QuickSave_Click(sender, e);
                }
            }
            else if (Confirmation == MessageBoxResult.Cancel)
            {
                NavigationService.Navigate(new Uri("/ViewingFoldersXaml/ListAllNotes.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Runs either as a Completed handler or directly, and unhooks itself first so later runs
        /// of the same storyboard do not call it again. In edit mode it overwrites the file and
        /// returns to the list; for a new note it hands the text and a generated name to the title
        /// page.
        /// </summary>
        void SaveAs_Click(object sender, EventArgs e)
        {
            NoteTitleFlyOut_Storyboard.Completed -= this.SaveAs_Click;

            // A null folder path becomes empty, so Path.Combine and the query string get a string.
            NoteParentFilePath = (NoteParentFilePath == null) ? "" : NoteParentFilePath;

            List<KeyValuePair<String, String>> Params = new List<KeyValuePair<String, String>>();
            if (this.PageMode.Equals("edit"))
            {
                try
                {
                    // FileMode.Create truncates an existing file, so the whole current text
                    // replaces the old contents.
                    using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                    using (StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(Path.Combine(NoteParentFilePath, FileName), FileMode.Create, FileAccess.Write, isf)))
                    {
                        sw.Write(NewNoteTextBox.Text);
                    }

                    Params.Add(new KeyValuePair<string, string>("filepath", NoteParentFilePath));
                    Params.Add(new KeyValuePair<string, string>("directory", NoteParentDirectory));

                    // Returns to the list for this note's own folder.
                    NavigateTo("/ViewingFoldersXaml/ListAllNotes.xaml", Params);
                }
                catch (Exception ex)
                {
                    // On failure the message is shown and the page stays open, so the typed text
                    // is kept.
                    MessageBox.Show("An error occurred while saving the current document.\r\r" + ex.Message, "An error occurred", MessageBoxButton.OK);
                    return;
                }

            }
            else if (this.PageMode.Equals("createnew"))
            {
                try
                {
                    // Also leaves the FileName field holding the name without ".txt".
                    this.FileName = GenerateAutoFileName();

                    ((App)Application.Current).FileTextForTransfer = NewNoteTextBox.Text;

                    // Only the name and folder go into the query string, so the text itself
                    // travels through App.FileTextForTransfer.
                    Params.Add(new KeyValuePair<string, string>("filename", FileName));
                    Params.Add(new KeyValuePair<string, string>("path", NoteParentFilePath));
                    Params.Add(new KeyValuePair<string, string>("directory", NoteParentDirectory));

                    NavigateTo("/SavingPagesXaml/RequestNoteTitle.xaml", Params);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("An error occurred while saving the current document.\r\r" + ex.Message, "An error occurred", MessageBoxButton.OK);
                    return;
                }
            }
        }

        /// <summary>
        /// Saves without leaving the page. A new note is written under the next free "Untitled"
        /// name and the page switches to edit mode, enabling the menu items that Loaded disabled.
        /// An edited note is overwritten only while its file still exists.
        /// </summary>
        void QuickSave_Click(object sender, EventArgs e)
        {
            MessageBoxResult Confirmation = MessageBoxResult.OK;

            if (this.NewNoteTextBox.Text.Trim().Equals(String.Empty))
            {
                Confirmation = MessageBox.Show("此文档没有任何内容，你要保存空的文档？", "保存空的文档？", MessageBoxButton.OKCancel);
            }

            if (Confirmation == MessageBoxResult.OK)
            {
                if (this.PageMode.Equals("createnew"))
                {
                    try
                    {
                        // This local holds the name with ".txt", while the call leaves the field
                        // with the stem; the field gets the full name once the file is written.
                        string FileName = GenerateAutoFileName();

                        using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // -- Isolated Storage File Creation --
                            using (StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(Path.Combine (NoteParentFilePath, FileName), FileMode.Create, FileAccess.Write, isf)))
                            {
                                sw.Write(NewNoteTextBox.Text);
                            }

                            MessageBox.Show("文件已保存在 " + NoteParentFilePath + " as " + this.FileName + ". 稍后它可以重命名。", "文件已保存成功", MessageBoxButton.OK);

                            TextEdited = false;
                            // From here on, saves overwrite this file instead of creating another
                            // numbered copy.
                            PageMode = "edit";
                            this.FileName = FileName;

                            (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).IsEnabled = true;
                            (ApplicationBar.MenuItems[2] as ApplicationBarMenuItem).IsEnabled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("The file may not have been saved successfully. Please retry or use the full save feature.", "Error saving file", MessageBoxButton.OK);
                        return;
                    }
                }
                else if (this.PageMode.Equals("edit"))
                {
                    try
                    {
                        using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // Writing is skipped if the file was moved or deleted since the page
                            // opened, so this path never recreates it.
                            if (isf.FileExists(Path.Combine(NoteParentFilePath, FileName)))
                            {
                                using (StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(Path.Combine (NoteParentFilePath, FileName), FileMode.Create, FileAccess.Write, isf)))
                                {
                                    sw.Write(NewNoteTextBox.Text);
                                }

                                MessageBox.Show("此文件已成功保存。", "保存成功", MessageBoxButton.OK);
                                TextEdited = false;
                            }
                            else
                            {
                                MessageBox.Show("The file could not be found. Please retry or use the full save feature.", "Error saving file", MessageBoxButton.OK);
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("The file may not have been saved successfully. Please retry or use the full save feature.", "Error saving file", MessageBoxButton.OK);
                        return;
                    }
                }
            }
            else
            {
                // An empty note that was not saved stays edited.
                return;
            }
            TextEdited = false;
        }

        /// <summary>
        /// Finds the first free name in the current folder by counting up from "Untitled". Example:
        /// if "Untitled.txt" and "Untitled (1).txt" exist, the loop tries both, then "Untitled
        /// (2).txt", which it returns, and the FileName field becomes "Untitled (2)".
        /// </summary>
        private string GenerateAutoFileName()
        {
            string TempFileName = "Untitled";
            int NumberOfCopies = 1;
            string ExtensionTemp = TempFileName;

            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                while (isf.FileExists(Path.Combine (NoteParentFilePath, ExtensionTemp.TrimEnd(new char[] { }) + ".txt")))
                {
                    // Cutting back to the length of "Untitled" drops the previous suffix before
                    // the next number is added.
                    ExtensionTemp = ExtensionTemp.Substring(0, TempFileName.Length) +
                        String.Format(" ({0})", NumberOfCopies);

                    NumberOfCopies++;
                }
            }

            FileName = ExtensionTemp;
            return FileName.TrimEnd(new char[] { }) + ".txt";
        }

        /// <summary>
        /// Defers FoldersButton_Click until the title fly-out ends.
        /// </summary>
        void FoldersButton_Click_Animation(object sender, EventArgs e)
        {
            NoteTitleFlyOut_Storyboard.Completed += this.FoldersButton_Click;
            NoteTitleFlyOut_Storyboard.Begin(); NavigatingFrom_GrayOut_Storyboard.Begin();
        }

        void FoldersButton_Click(object sender, EventArgs e)
        {
            NoteTitleFlyOut_Storyboard.Completed -= this.FoldersButton_Click;

            // Offers to save only when the text changed since loading or since the last save.
            if (TextEdited)
            {
                MessageBoxResult Confirmation = MessageBox.Show("Would you like to save your changes to this file?", "Save changes?", MessageBoxButton.OKCancel);

                if (Confirmation == MessageBoxResult.OK)
                {
                    // SaveAs_Click navigates on: to the title page for a new note, to this folder's
                    // list for an edited one. On failure the page stays open.
                    SaveAs_Click(sender, e);
                    return;
                }
            }

            // Opens the list for the note's own folder, passing the same path and folder the page
            // was working in.
            NavigationService.Navigate(new Uri(String.Format("/ViewingFoldersXaml/ListAllNotes.xaml?filepath={0}&directory={1}", Uri.EscapeDataString(NoteParentFilePath), Uri.EscapeDataString(NoteParentDirectory)), UriKind.Relative));
        }

        void SettingsMenuItem_Click_Animation(object sender, EventArgs e)
        {
            NoteTitleFlyOut_Storyboard.Completed += this.SettingsMenuItem_Click;
            NoteTitleFlyOut_Storyboard.Begin(); NavigatingFrom_GrayOut_Storyboard.Begin();
        }

        void SettingsMenuItem_Click(object sender, EventArgs e)
        {
            NoteTitleFlyOut_Storyboard.Completed -= this.SettingsMenuItem_Click;
            NavigationService.Navigate(new Uri("/Settings.xaml?fromnoteeditor=true", UriKind.Relative));
        }

        /// <summary>
        /// Puts the file name in a header line above the note text in the mail body.
        /// </summary>
        void EmailMenuItem_Click(object sender, EventArgs e)
        {
            EmailComposeTask EmailComp = new EmailComposeTask();
            EmailComp.Body = "\r\r---- " + this.FileName + " ----\r\r" + NewNoteTextBox.Text;
            EmailComp.Show();
        }

        /// <summary>
        /// Sends the bare text, without the name header used for e-mail.
        /// </summary>
        void SmsMenuItem_Click(object sender, EventArgs e)
        {
            SmsComposeTask SmsComp = new SmsComposeTask();
            SmsComp.Body = NewNoteTextBox.Text;
            SmsComp.Show();
        }

        /// <summary>
        /// Opens the reminder page with the same three keys that OnNavigatedTo reads when opening
        /// an existing note.
        /// </summary>
        void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            List<KeyValuePair<String, String>> Params = new List<KeyValuePair<String, String>>();
            Params.Add(new KeyValuePair<string, string>("filename", FileName));
            Params.Add(new KeyValuePair<string, string>("filepath", NoteParentFilePath));
            Params.Add(new KeyValuePair<string, string>("parentdirectory", NoteParentDirectory));
            NavigateTo("/AddReminder.xaml", Params);
        }

        /// <summary>
        /// Only resets flags here; PageMode and the folder fields are set later in OnNavigatedTo.
        /// </summary>
        public NoteEditor()
        {
            InitializeComponent();

            MySettings = IsolatedStorageSettings.ApplicationSettings;

            TextEdited = false;
            PageLoaded = false;
            IsLandingPage = false;
            BackKeyPressed = false;
            IsOldInstance = false;

            // Starts from the platform's invalid path characters and adds '#' and '"'.
            InvalidChars = Path.GetInvalidPathChars().ToList();
            InvalidChars.Add('#');
            InvalidChars.Add('"');
        }

        /// <summary>
        /// Sets up the page in two stages. If State holds all five saved keys, the fields come back
        /// from there. After that, a fresh instance reads the query string, while a returning
        /// instance only restores the text.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            object PickledIsOldInstance;
            object PickledPageMode;
            object PickledFileName;
            object PickledNoteParentFilePath;
            object PickledParentNoteDirectory;

            if (this.State.TryGetValue("IsOldInstance", out PickledIsOldInstance) &&
                this.State.TryGetValue("PageMode", out PickledPageMode) &&
                this.State.TryGetValue("FileName", out PickledFileName) &&
                this.State.TryGetValue("NoteParentFilePath", out PickledNoteParentFilePath) &&
                this.State.TryGetValue("NoteParentDirectory", out PickledParentNoteDirectory))
            {

                this.IsOldInstance = (bool)PickledIsOldInstance;
                this.PageMode = PickledPageMode.ToString();
                this.NoteParentFilePath = PickledNoteParentFilePath.ToString();
                this.NoteParentDirectory = PickledParentNoteDirectory.ToString();

                // FileName is taken back only in edit mode, because a new note has no file yet.
                if (PageMode.Equals("edit"))
                {
                    this.FileName = PickledFileName.ToString();
                }
            }
            
            if (!this.IsOldInstance)
            {
                // Set before the query string is read, so the value saved in State makes later
                // arrivals skip this block.
                this.IsOldInstance = true;

                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string FileName = "";
                    string FilePath = "";
                    string ParentDirectory = "";

                    // Checked in order. Filename with filepath and parentdirectory opens a file
                    // for editing. Filepath with directory starts a new note using text parked in
                    // App.FileTextForTransfer. Path with directory starts an empty note in that
                    // folder. Anything else is the landing case in root.
                    if (NavigationContext.QueryString.TryGetValue("filename", out FileName) &&
                        NavigationContext.QueryString.TryGetValue("filepath", out FilePath) &&
                        NavigationContext.QueryString.TryGetValue("parentdirectory", out ParentDirectory))
                    {
                        this.PageMode = "edit";
                        this.FileName = FileName;
                        this.NoteParentFilePath = FilePath;
                        this.NoteParentDirectory = ParentDirectory;

                        FillTextBox(Path.Combine(NoteParentFilePath, this.FileName));
                    }
                    else if (NavigationContext.QueryString.TryGetValue("filepath", out FilePath) &&
                             NavigationContext.QueryString.TryGetValue("directory", out ParentDirectory))
                    {
                        this.PageMode = "createnew";
                        this.NoteParentDirectory = ParentDirectory;
                        this.NoteParentFilePath = FilePath;

                        // The shared text is cleared right after use, so a later visit does not
                        // pick it up again.
                        this.NewNoteTextBox.Text = ((App)Application.Current).FileTextForTransfer;
                        ((App)Application.Current).FileTextForTransfer = "";
                    }
                    else if (NavigationContext.QueryString.TryGetValue("path", out FilePath) &&
                        NavigationContext.QueryString.TryGetValue("directory", out ParentDirectory))
                    {
                        this.PageMode = "createnew";
                        this.NoteParentFilePath = FilePath;
                        this.NoteParentDirectory = ParentDirectory;
                    }
                    else
                    {
                        // With no parameters, the page opens a new note in root, the folder that
                        // Application_Launching creates.
                        this.PageMode = "createnew";
                        this.IsLandingPage = true;
                        this.NoteParentDirectory = "root";
                        this.NoteParentFilePath = "root\\";
                    }
                }
            }

            else
            {
                object PickledTextBoxString;

                // The text saved by OnNavigatedFrom replaces what the controls hold, which also
                // covers a page rebuilt after suspension.
                if (this.State.TryGetValue("NewNoteTextBox.Text", out PickledTextBoxString))
                {
                    NewNoteTextBox.Text = PickledTextBoxString.ToString();
                }
            }
        }

        /// <summary>
        /// Saves everything OnNavigatedTo needs on return, including the current text, every time
        /// the page is left.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            this.State["NewNoteTextBox.Text"] = this.NewNoteTextBox.Text;

            this.State["IsOldInstance"] = this.IsOldInstance;
            this.State["PageMode"] = this.PageMode;
            this.State["FileName"] = this.FileName;
            this.State["NoteParentFilePath"] = this.NoteParentFilePath;
            this.State["NoteParentDirectory"] = this.NoteParentDirectory;
        }

        /// <summary>
        /// Loads the file into the text box; a missing file leaves the box as it was.
        /// </summary>
        private void FillTextBox(string FileString)
        {
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isf.FileExists(FileString))
                {
                    using (StreamReader sr = new StreamReader(new IsolatedStorageFileStream(FileString, System.IO.FileMode.Open, isf)))
                    {
                        NewNoteTextBox.Text = sr.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// The first change event is taken as the initial fill from a file or from State; only
        /// later changes mark the note as edited.
        /// </summary>
        private void NewNoteTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PageLoaded)
            {
                this.TextEdited = true;
            }

            PageLoaded = true;
        }

        /// <summary>
        /// Landscape hides the title; turning back to portrait goes through DisplayNoteTitle, which
        /// applies the settings and replays the fly-in.
        /// </summary>
        protected override void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            base.OnOrientationChanged(e);

            //check for landscape orientation; hide note title textblock if landscape
            if ((e.Orientation & PageOrientation.Landscape) != 0)
            {
                NoteTitleTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                DisplayNoteTitle();
            }
        }

        /// <summary>
        /// Runs after OnNavigatedTo, so PageMode and the folder fields are already set. New notes
        /// get keyboard focus unless this is the landing page. The reminder and e-mail menu items
        /// stay disabled until a file exists.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (PageMode.Equals("createnew") && !IsLandingPage)
            {
                NewNoteTextBox.Focus();
            }

            DisplayNoteTitle();

            if (PageMode.Equals("createnew"))
            {
                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).IsEnabled = false;
                (ApplicationBar.MenuItems[2] as ApplicationBarMenuItem).IsEnabled = false;
            }

            // Notes opened from the trash folder get no save, folder or menu commands.
            if (this.NoteParentDirectory.Equals("trash"))
            {
                this.ApplicationBar.IsVisible = false;
            }
        }

        /// <summary>
        /// Shows the lowercased file name in edit mode, or a fixed label for a new note, and drops
        /// ".txt" when DisplayFileExtensionSetting is false: "Untitled (1).txt" shows as "untitled
        /// (1)". If DisplayNoteTitleSetting is missing, visibility is left alone. The fly-in and
        /// fade-in always start.
        /// </summary>
        private void DisplayNoteTitle()
        {
            bool DisplayNoteTitleBool;

            if (MySettings.TryGetValue<bool>("DisplayNoteTitleSetting", out DisplayNoteTitleBool))
            {
                if (DisplayNoteTitleBool)
                {
                    NoteTitleTextBlock.Text = (PageMode.Equals("edit")) ? FileName.ToLower() : "新文档";

                    bool DisplayFileExtension;

                    if (MySettings.TryGetValue<bool>("DisplayFileExtensionSetting", out DisplayFileExtension))
                    {
                        if (!DisplayFileExtension)
                        {
                            if (NoteTitleTextBlock.Text.ToLower().EndsWith(".txt"))
                            {
                                NoteTitleTextBlock.Text = NoteTitleTextBlock.Text.Substring(0, NoteTitleTextBlock.Text.Length - 4);
                            }
                        }
                    }

                    NoteTitleTextBlock.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    NoteTitleTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            NoteTitleFlyIn_Storyboard.Begin();
            NavigatingTo_GrayIn_Storyboard.Begin();
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            BackKeyPressed = true;
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Other exits start these storyboards in their _Animation handlers, so only the back key
        /// needs them here.
        /// </summary>
        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            if (BackKeyPressed)
            {
                NavigatingFrom_GrayOut_Storyboard.Begin();
                NoteTitleFlyOut_Storyboard.Begin();
            }
        }

        /// <summary>
        /// Builds "path?key=value&amp;..." and trims the last character. One pair gives
        /// "/AddReminder.xaml?filename=a.txt", and an empty list trims the "?" back to the bare
        /// path. Values are escaped, so a name holding '&amp;', '#' or '=' reaches the page whole.
        /// </summary>
        private void NavigateTo(string path, List<KeyValuePair<string, string>> parameters)
        {
            string navigation = path + "?";

            foreach (var p in parameters)
            {
                navigation = navigation + p.Key + "=" + Uri.EscapeDataString(p.Value) + "&";
            }
            navigation = navigation.Substring(0, navigation.Length - 1);

            NavigationService.Navigate(new Uri(navigation, UriKind.Relative));
        }
    }
}
