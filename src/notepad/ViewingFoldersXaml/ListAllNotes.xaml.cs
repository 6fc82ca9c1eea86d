/*
 * Shows one folder of notes kept in isolated storage as a list: the query string decides which
 * folder, the store supplies its subfolders and .txt documents, and the results fill an observable
 * collection bound to the list box. Tapping an entry plays a highlight storyboard, and when it
 * completes the page opens the note editor or another instance of this page for the subfolder. A
 * ".." entry may be added or removed at index 0, depending on two saved settings, for moving up a
 * level. Context menu handlers delete notes (to the trash folder, or for good when already in it),
 * pin or unpin start tiles, rename, move and send notes. The path fields are set once in
 * OnNavigatedTo and every later handler builds paths from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;

using System.Windows.Navigation;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.IO;
using Path = System.IO.Path;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

namespace Notepad
{
    public partial class ListAllNotes : PhoneApplicationPage
    {
        /// <summary>
        /// Backslash-separated store path of the folder shown, starting with "root" or "trash", for
        /// example "root\\work\\ideas"; joined with each entry's FileName to reach files.
        /// </summary>
        private string CurrentFilePath;
        /// <summary>
        /// Name of the folder shown, used for the title; "root" and "trash" are treated specially
        /// in several places.
        /// </summary>
        private string CurrentDirectory;
        private bool isLoaded;
        private bool AnimationIsOver;
        private bool BackKeyPressed;
        private bool isTrash;
        private string _filepath { get; set; }
        private string _directory { get; set; }

        /// <summary>
        /// Bound as the list box DataContext, so adding or removing items updates the list
        /// directly; when present, the ".." entry sits at index 0.
        /// </summary>
        private ObservableCollection<Listing> ListItemCollection = new ObservableCollection<Listing>();

        /// <summary>
        /// isLoaded starts false so the first OnNavigatedTo fills the list.
        /// </summary>
        public ListAllNotes()
        {
            InitializeComponent();
            isLoaded = false;
            AnimationIsOver = true;
            BackKeyPressed = false;
        }

        /// <summary>
        /// Runs on every arrival, including a return to this page instance from another page; the
        /// isLoaded guard keeps the list from being filled twice.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);


            if (!isLoaded)
            {
                CheckQueryStrings(); //assigns CurrentFilePath and CurrentDirectory, the primary two variables used when rendering the page. Are populated from querystring.
                bool allowBackKey;
                bool showBackDirectory;
                // The ".." entry is added before FillListItemCollection so that it stays first,
                // above folders and documents, and only when back-key-up is off and showing the
                // back directory is on.
                if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("BackKeyUpDirectorySetting", out allowBackKey) && allowBackKey == false
                    && IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("DisplayBackDirectorySetting", out showBackDirectory) && showBackDirectory == true)
                {
                    if (!CurrentDirectory.Equals("root") && !CurrentDirectory.Equals("trash"))
                        ListItemCollection.Add(new Listing("..", "directory", ""));
                }
                FillListItemCollection(); //populates ListItemCollection object. ErrorHandling: If neither doc nor dir contains items, then NoContentTextBlock text and visibility are adjusted.
                PageTitle.Text = PageTitle.Text = CurrentDirectory.ToLower();
                myDirectoriesListBox.DataContext = ListItemCollection;
                isLoaded = true;
            }

            // Runs on every arrival, so changes made on the Settings page take effect: the ".."
            // entry is dropped if either setting now hides it, but only if it is actually at index
            // 0.
            bool backKeyUp;
            bool displayBackDirectory;
            //coming back from Settings, the back directory goes if either setting now hides it
            if ((IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("BackKeyUpDirectorySetting", out backKeyUp) && backKeyUp == true)
                || (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("DisplayBackDirectorySetting", out displayBackDirectory) && displayBackDirectory == false))
            {
                if (!CurrentDirectory.Equals("root") && !CurrentDirectory.Equals("trash") && ListItemCollection.Count > 0 && ListItemCollection[0].FileName.Equals(".."))
                    ListItemCollection.RemoveAt(0);
            }

            // Stops the tap highlight so a returning page does not keep the highlight of the item
            // that was opened.
            ItemSelect_HighlightSelectedItem_Storyboard.Stop();
            ItemSelect_HighlightSelectedItem_Storyboard_Opacity.Stop();
        }

        /// <summary>
        /// Three cases: filepath, directory and istrash all present (the trash menu item's link),
        /// only filepath and directory present (a subfolder or parent link), or neither (the root).
        /// </summary>
        private void CheckQueryStrings()
        {
            string qCurrentDirectory = "";
            string qCurrentFilePath = "";
            string tempBool;
            // Only the presence of istrash is tested, not its value; the values of the other two
            // keys are used as given.
            if (NavigationContext.QueryString.TryGetValue("filepath", out qCurrentFilePath) && NavigationContext.QueryString.TryGetValue("directory", out qCurrentDirectory) && NavigationContext.QueryString.TryGetValue("istrash", out tempBool))
            {
                //querystring contains both objects
                //remove trailing \
                CurrentFilePath = qCurrentFilePath.EndsWith("\\") ? qCurrentFilePath.Substring(0, qCurrentFilePath.Length - 1) : qCurrentFilePath;
                CurrentFilePath = qCurrentFilePath;
                CurrentDirectory = qCurrentDirectory;
                isTrash = true;
            }
            else if (NavigationContext.QueryString.TryGetValue("filepath", out qCurrentFilePath) && NavigationContext.QueryString.TryGetValue("directory", out qCurrentDirectory))
            {
                // remove trailing \
                CurrentFilePath = qCurrentFilePath.EndsWith("\\") ? qCurrentFilePath.Substring(0, qCurrentFilePath.Length - 1) : qCurrentFilePath;
                // prefix with root if missing
                CurrentFilePath = (!CurrentFilePath.ToLower().StartsWith("root") ? "root\\" + CurrentFilePath : CurrentFilePath);
                // For example "work\\" becomes "work" and then "root\\work"; a path that already
                // starts with "root" keeps its prefix.
                CurrentDirectory = qCurrentDirectory;
            }
            else
            {
                //querystring is empty, which means user is currently on root directory.
                CurrentFilePath = "root";
                CurrentDirectory = "root";
            }
        }

        /// <summary>
        /// Subfolders are sorted and added first, then documents, so the list shows folders above
        /// notes and each group is in alphabetical order.
        /// </summary>
        private void FillListItemCollection()
        {
            using (IsolatedStorageFile fileDirectoryContainer = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string directorySearchPattern = "";
                if (CurrentFilePath.Equals("")) directorySearchPattern = "*";
                else directorySearchPattern = CurrentFilePath + "/*";
                // GetDirectoryNames and GetFileNames return bare names, not full paths, which is
                // why each Listing also gets CurrentFilePath.
                string[] dirs = fileDirectoryContainer.GetDirectoryNames(directorySearchPattern);
                Array.Sort(dirs);
                if (dirs.Length > 0)
                {
                    foreach (string directory in dirs)
                    {
                        ListItemCollection.Add(
                            new Listing(directory, "directory", CurrentFilePath));
                    }

                }
                if (CurrentFilePath.Equals("")) directorySearchPattern = "";
                else directorySearchPattern = CurrentFilePath;
                // Only files ending in .txt are listed, so other files in the folder stay hidden;
                // Path.Combine("", "*.txt") searches the store root.
                string[] files = fileDirectoryContainer.GetFileNames(Path.Combine(directorySearchPattern, "*.txt"));
                Array.Sort(files);
                if (files.Length > 0)
                {
                    foreach (string file in files)
                    {
                        ListItemCollection.Add(
                            new Listing(file, "document", CurrentFilePath));
                    }
                }
                // Called after both groups are added so the empty message reflects the final
                // count.
                DisplayEmpty();

            }
        }

        /// <summary>
        /// Called after filling and after each delete; it only makes the message visible and never
        /// hides it again.
        /// </summary>
        private void DisplayEmpty()
        {
            // With no entries at all (the root or the trash, which get no ".."), the message
            // shows; in the trash its text is replaced.
            if (ListItemCollection.Count == 0)
            {
                if (CurrentDirectory.Equals("trash"))
                {
                    NoContentTextBlock.Text = "目前在垃圾桶中没有项目。";
                }
                NoContentTextBlock.Visibility = Visibility.Visible;
            }
            else if (ListItemCollection.Count == 1 && ListItemCollection.ElementAt(0).DisplayName.Equals(".."))
            {
                //this case is specific to two things. 1: not on root. 2: no directories or documents, meaning ListItemCollection is automatically instantiated with "..".
                //so by the time NoContentTextBlock is made Visible, it will lay on top of ..
                NoContentTextBlock.Margin = new Thickness(12, 100, 0, 0);
                // The earlier margin change moves the message below the lone ".." entry instead of
                // over it.
                NoContentTextBlock.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs after OnNavigatedTo has set the path fields, so CurrentFilePath is valid here.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            bool displayFilePath;
            // With the setting missing, the application title is left as the page markup sets it.
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("DisplayFilePathSetting", out displayFilePath))
            {
                // Shows the full store path in upper case, such as "ROOT\\WORK", or the fixed app
                // name.
                ApplicationTitle.Text = (displayFilePath ? CurrentFilePath.ToUpper() : "记事本");
                
            }

            bool backKeyUp;
            bool displayBackDirectory;
            // Repeats the ".." check from OnNavigatedTo so the entry appears when the page is
            // reloaded after those settings change; index 0 is tested first to avoid a second
            // "..".
            if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("BackKeyUpDirectorySetting", out backKeyUp) && backKeyUp == false
                && IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("DisplayBackDirectorySetting", out displayBackDirectory) && displayBackDirectory == true)
            {
                if (!CurrentDirectory.Equals("root") && !CurrentDirectory.Equals("trash"))
                {
                    if (ListItemCollection.Count > 0 && !ListItemCollection[0].FileName.Equals(".."))
                        ListItemCollection.Insert(0, new Listing("..", "directory", ""));
                    else if (ListItemCollection.Count == 0)
                        ListItemCollection.Add(new Listing("..", "directory", ""));
                }
            }
            // remove ablity to add new items and go back to parent if in trash directory
            if (CurrentFilePath.StartsWith("trash"))
            {
                // Hides the whole application bar in the trash, which removes the add, parent and
                // menu commands there.
                ApplicationBar.IsVisible = false;
            }
        }
        /// <summary>
        /// With the back-key-up setting on, the back key moves up one folder instead of leaving the
        /// page; at the root it exits the app.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            BackKeyPressed = true;
            // The transition is set before navigating so moving up slides right in both
            // directions, as a backward move does.
            if ((bool)IsolatedStorageSettings.ApplicationSettings["BackKeyUpDirectorySetting"] == true)
            {
                //substitute in for default back key UI parent directory animation
                this.SetValue(Microsoft.Phone.Controls.TransitionService.NavigationOutTransitionProperty, new Microsoft.Phone.Controls.NavigationOutTransition()
                {
                    Backward = new Microsoft.Phone.Controls.SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut },
                    Forward = new Microsoft.Phone.Controls.SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut }
                });
                // At the root there is no parent folder, so ApplicationShouldExit is thrown in
                // place of a normal back navigation.
                if (CurrentDirectory.ToLower().Equals("root"))
                {
                    bool isFirstClose;
                    // The warning is shown once; saving the flag as false keeps it from showing
                    // again.
                    if (IsolatedStorageSettings.ApplicationSettings.TryGetValue<bool>("IsFirstClose", out isFirstClose) && isFirstClose == true)
                    {
                        MessageBox.Show("When the \"Override back key\" setting is enabled, pressing the back key from the root directory will close the app.", "Application closing", MessageBoxButton.OK);
                        IsolatedStorageSettings.ApplicationSettings["IsFirstClose"] = false;
                        IsolatedStorageSettings.ApplicationSettings.Save();
                    }
                    throw new ApplicationShouldExit();
                }
                else
                {
                    // Cancelling the default back navigation and going up manually makes the back
                    // key act as a parent-folder command.
                    e.Cancel = true;
                    ApplicationBarBackButton_Press(new object(), new EventArgs());
                }
            }
            base.OnBackKeyPress(e);
        }

        /// <summary>
        /// Restores the usual transitions, a left slide going forward, after the back-key or ".."
        /// handlers set a right slide both ways.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {

            //replace back key animation with regular behavior
            this.SetValue(Microsoft.Phone.Controls.TransitionService.NavigationOutTransitionProperty, new Microsoft.Phone.Controls.NavigationOutTransition()
            {
                Backward = new Microsoft.Phone.Controls.SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut },
                Forward = new Microsoft.Phone.Controls.SlideTransition { Mode = SlideTransitionMode.SlideLeftFadeOut }
            });
            base.OnNavigatedFrom(e);
        }

        #region Application Bar/Menu Bar Padding Clicks
        private EventArgs eForBackNavButtonPress;
        private void ApplicationBarBackButton_Press_Animate(object sender, EventArgs e)
        {
            ApplicationBarBackButton_Press(sender, e);
        }
        /// <summary>
        /// Drops the last path segment. For "root\\work\\ideas" the tokens are root, work, ideas;
        /// newPath becomes "root\\work\\" and newDirectory "work". CheckQueryStrings strips the
        /// trailing backslash on arrival.
        /// </summary>
        private void ApplicationBarBackButton_Press(object sender, EventArgs e)
        {
            string newFilePath = "";
            string newDirectory = "";
            char[] delimiter = { '\\' };
            StringBuilder newPath = new StringBuilder();

            // Split always returns at least one element, so the first branch is not reached for a
            // non-null path.
            String[] tokenizedString = CurrentFilePath.Split(delimiter);
            if (tokenizedString.Length == 0)
            {//probably unnecessary; there will always be length 1 because of root being the first in the String
                return;
            }
            else if (tokenizedString.Length == 1)
            {
                // One segment means the root or the trash, and both go back to the root listing.
                MenuBarButton_GoToRoot_Press_Animate(sender, e);
                return;
            }
            else
            {
                // Copies every segment but the last, each followed by a backslash.
                for (int i = 0; i < tokenizedString.Length - 1; i++)
                {
                    newPath.Append(tokenizedString[i] + "\\");
                }
                // The second-to-last segment is the parent's name, used as its title.
                newDirectory = tokenizedString[tokenizedString.Length - 2];
            }
            newFilePath = newPath.ToString();
            // A new page is pushed on the stack, with direction=back as an extra query value.
            NavigationService.Navigate(new Uri(String.Format(
                "/ViewingFoldersXaml/ListAllNotes.xaml?directory={0}&filepath={1}&direction=back", Uri.EscapeDataString(newDirectory), Uri.EscapeDataString(newFilePath)), UriKind.Relative));

        }

        private void AddNewItem_Press_Animate(object sender, EventArgs e)
        {
            AddNewItem_Press(sender, e);
        }
        /// <summary>
        /// The current path and folder go to the redirect page so a new note or folder is made
        /// here.
        /// </summary>
        private void AddNewItem_Press(object sender, EventArgs e)
        {
            //need to adjust the file path as current url is based on where I want to add a new item, not my current location within the app.
            NavigationService.Navigate(new Uri(String.Format("/ViewingFoldersXaml/AddNewItemRedirect.xaml?filepath={0}&directory={1}",
                Uri.EscapeDataString(CurrentFilePath), Uri.EscapeDataString(CurrentDirectory)), UriKind.Relative));
        }


        private void MenuBarButton_Settings_Press_Animate(object sender, EventArgs e)
        {
            MenuBarButton_Settings_Press(sender, e);
        }
        private void MenuBarButton_Settings_Press(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Settings.xaml", UriKind.Relative));
        }
        private void ApplicationBarMenuItem_Click_3(object sender, EventArgs e)
        {
            // Opens the trash with all three query keys, which CheckQueryStrings treats as the
            // trash case.
            NavigationService.Navigate(new Uri("/ViewingFoldersXaml/ListAllNotes.xaml?filepath=trash&directory=trash&istrash=1", UriKind.Relative));
        }
        private void ApplicationBarMenuItem_Click_1(object sender, EventArgs e)
        {
            // Passes the current location to the backup page, escaped because paths hold
            // backslashes.
            string url = String.Format("/BackupAllNotes.xaml?filepath={0}&directory={1}", Uri.EscapeDataString(CurrentFilePath), Uri.EscapeDataString(CurrentDirectory));

            NavigationService.Navigate(new Uri(url, UriKind.Relative));
        }
        private void ApplicationBarMenuItem_Click_2(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/About.xaml", UriKind.Relative));
        }
        private void MenuBarButton_GoToRoot_Press_Animate(object sender, EventArgs e)
        {
            MenuBarButton_GoToRoot_Press(sender, e);
        }
        private void MenuBarButton_GoToRoot_Press(object sender, EventArgs e)
        {
            // No query string leads CheckQueryStrings to its root case.
            NavigationService.Navigate(new Uri("/ViewingFoldersXaml/ListAllNotes.xaml", UriKind.Relative));
        }
        #endregion
        #region Delete
        /*Delete option. User can delete any directory or document they want, including theurging of any pinned live tiles corresponding to said items.
         * As deleting a populated directory results in a run-time error, we implement warning visual to the user when they attempt to do so.*/
        private void MenuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            //calling Container.FromItem((sender as MenuItem).DataContext) makes the listbox item whose particular menu item which is tapped so easily accessible
            ListBoxItem activeItem =
            myDirectoriesListBox.ItemContainerGenerator.
            ContainerFromItem((sender as MenuItem).DataContext)
            as ListBoxItem;
            // The item's Content is the bound Listing; the container is needed as well so the row
            // can be collapsed at once after a delete.
            Listing myListItem = (Listing)activeItem.Content;
            if (myListItem.ListingType.Equals("directory"))
            {
                // Folders are deleted outright and never go to the trash.
                if (MessageBoxResult.Cancel == MessageBox.Show("You are about to delete this folder. Would you like to continue?", "Continue delete?", MessageBoxButton.OKCancel))
                {
                    return;
                }

                // Any exception in this block, including one from DeleteDirectory on a non-empty
                // folder, ends at the same message and leaves the list as it was.
                try
                {
                    using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // The row is collapsed only after DeleteDirectory returns without error.
                        userStore.DeleteDirectory(Path.Combine(CurrentFilePath, myListItem.FileName));
                        activeItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    // A tile is found by whether its navigation URI contains this listing's URI,
                    // so the tile for a deleted folder goes too.
                    string navUri = myListItem.BuildUri(CurrentDirectory, CurrentFilePath);
                    ShellTile ExistingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(navUri));
                    if (ExistingTile != null)
                    {
                        ExistingTile.Delete();
                    }
                }
                catch
                {
                    // Returning here skips removing the listing, so it stays in the collection.
                    MessageBox.Show("That directory has to be empty before you delete it. Please delete all documents and directories inside it and try again.", "Oops!", MessageBoxButton.OK);
                    return;
                }
            }
            else if (myListItem.ListingType.Equals("document"))
            {
                //document deletion behavior changes if deleting from trash directory or from any other directory
                if (CurrentFilePath.StartsWith("trash"))
                {
                    // In the trash a delete removes the file for good; anywhere else it moves the
                    // note to the trash.
                    if (MessageBoxResult.Cancel == MessageBox.Show("你将要永久删除此文档，继续？", "永久删除?", MessageBoxButton.OKCancel))
                    {
                        return;
                    }
                    try
                    {
                        using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // The row is collapsed only after DeleteFile returns without error.
                            userStore.DeleteFile(Path.Combine(CurrentFilePath, myListItem.FileName));
                            activeItem.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        string navUri = myListItem.BuildUri(CurrentDirectory, CurrentFilePath);
                        ShellTile ExistingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(navUri));
                        if (ExistingTile != null)
                        {
                            ExistingTile.Delete();
                        }
                    }
                    catch
                    {
                        MessageBox.Show("The delete operation was unsuccessful. Please navigate back to this page and try again.", "Operation unsuccessful", MessageBoxButton.OK);
                        return;
                    }
                }
                else
                {//user is deleting a document from any directory besides trash
                    // Cancel returns before anything is moved.
                    if (MessageBoxResult.Cancel == MessageBox.Show("您将删除此文档到垃圾箱中。", "删除些记事？", MessageBoxButton.OKCancel))
                    {
                        return;
                    }
                    // MoveToTrash reports failure only by leaving the row visible, so its
                    // visibility is checked next.
                    MoveToTrash(myListItem, activeItem);
                    // MoveToTrash collapses the item only once the note is in the trash.
                    if (activeItem.Visibility != System.Windows.Visibility.Collapsed)
                    {
                        return;
                    }
                    string navUri = myListItem.BuildUri(CurrentDirectory, CurrentFilePath);
                    ShellTile ExistingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(navUri));
                    if (ExistingTile != null)
                    {
                        ExistingTile.Delete();
                    }
                }
            }
            // Reached only after a successful delete or move, so the list and the store stay in
            // step; DisplayEmpty then shows the empty message if needed.
            ListItemCollection.Remove(myListItem);
            DisplayEmpty();
        }

        /// <summary>
        /// The note moves to "trash\\" plus its name, e.g. "root\\work\\a.txt" to "trash\\a.txt",
        /// so two notes with the same name cannot both be in the trash.
        /// </summary>
        private void MoveToTrash(Listing myListItem, ListBoxItem activeItem)
        {
            string originalFilePath = Path.Combine(CurrentFilePath, myListItem.FileName);
            string destinationPath = Path.Combine("trash", myListItem.FileName); ;

            try
            {
                // A false result comes when a file of that name is already in the trash;
                // MoveAllowed has shown a message by then and this one follows it.
                if (!TryMoveFile(originalFilePath, destinationPath))
                {
                    MessageBox.Show("The delete operation was unsuccessful. Please navigate back to this page and try again.", "Operation unsuccessful", MessageBoxButton.OK);
                }
                else { activeItem.Visibility = System.Windows.Visibility.Collapsed; }
            }
            catch (IsolatedStorageException) { MessageBox.Show("The delete operation was unsuccessful. Please navigate back to this page and try again.", "Operation unsuccessful", MessageBoxButton.OK); }
        }

        /// <summary>
        /// Copies the text, then deletes the original, instead of moving the file; the original is
        /// deleted only if both steps finished.
        /// </summary>
        private bool TryMoveFile(string originalPath, string destinationPath)
        {

            string textToTransfer = "";
            using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                bool readSucceeded = false;
                bool writeSucceeded = false;

                // The destination check comes first, so an existing trash file is never
                // overwritten by FileMode.Create.
                if (!MoveAllowed(userStore, destinationPath))
                {
                    return false;
                }

                // If opening or reading throws, the flags stay false and nothing is written or
                // deleted.
                using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(originalPath, FileMode.Open, userStore)))
                {
                    textToTransfer = reader.ReadToEnd();
                    readSucceeded = true;
                }
                // Create makes the destination file, or empties one if it exists.
                using (StreamWriter writer = new StreamWriter(new IsolatedStorageFileStream(destinationPath, FileMode.Create, userStore)))
                {
                    writer.Write(textToTransfer);
                    writeSucceeded = true;
                }

                // Deleting only after both flags are set keeps the note in its folder if the copy
                // did not finish.
                if (readSucceeded && writeSucceeded)
                {
                    userStore.DeleteFile(originalPath);
                }
                return (readSucceeded && writeSucceeded);
            }
        }

        /// <summary>
        /// Returns false and shows a message when NewFilePath exists; otherwise the move may go
        /// ahead.
        /// </summary>
        private bool MoveAllowed(IsolatedStorageFile myIsolatedStorage, string NewFilePath)
        {
            // Test to determine whether file already exists.
            if (myIsolatedStorage.FileExists(NewFilePath))
            {
                MessageBox.Show("A file with this name already exists in the destination directory.", "Error moving file", MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        #endregion
        #region Rename, Pin, Share

        private void MenuItem_Rename_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem activeItem =
            myDirectoriesListBox.ItemContainerGenerator.
            ContainerFromItem((sender as MenuItem).DataContext)
            as ListBoxItem;
            Listing myListItem = (Listing)activeItem.Content;

            // Passes name, path and folder to the title page; the rename itself happens there.
            NavigationService.Navigate(new Uri(String.Format("/SavingPagesXaml/RequestNoteTitle.xaml?filename={0}&filepath={1}&directory={2}", Uri.EscapeDataString(myListItem.FileName), Uri.EscapeDataString(CurrentFilePath), Uri.EscapeDataString(CurrentDirectory)), UriKind.Relative));
        }

        /// <summary>
        /// Toggles a start tile: creates one with this listing's URI if none contains it, otherwise
        /// deletes the existing tile.
        /// </summary>
        private void MenuItem_Pin_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem activeItem =
            myDirectoriesListBox.ItemContainerGenerator.
            ContainerFromItem((sender as MenuItem).DataContext)
            as ListBoxItem;
            Listing myListItem = (Listing)activeItem.Content;

            // BuildUri gives the same URI used for lookups in delete and in ContextMenu_Opened, so
            // those find tiles made here.
            string navUri = myListItem.BuildUri(CurrentDirectory, CurrentFilePath);
            ShellTile ExistingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(navUri));
            if (ExistingTile == null)
            {
                StandardTileData NewTileData = new StandardTileData
                {
                    Title = myListItem.FileName,
                    BackgroundImage = new Uri("/Application_TileImage_173x173.png", UriKind.Relative)
                };

                ShellTile.Create(new Uri(navUri, UriKind.Relative), NewTileData);
            }
            else
            {
                // Tapping again with a tile present unpins it, matching the unpin header that
                // ContextMenu_Opened sets.
                ExistingTile.Delete();
            }

        }
        private void MenuItem_Email_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem activeItem =
            myDirectoriesListBox.ItemContainerGenerator.
            ContainerFromItem((sender as MenuItem).DataContext)
            as ListBoxItem;
            Listing myListItem = (Listing)activeItem.Content;

            // Only an existing file is read; for folders and missing files nothing happens.
            using (IsolatedStorageFile fileDirectoryContainer = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (fileDirectoryContainer.FileExists(Path.Combine(CurrentFilePath, myListItem.FileName)))
                {
                    using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(Path.Combine(CurrentFilePath, myListItem.FileName), FileMode.Open, fileDirectoryContainer)))
                    {
                        EmailComposeTask emailComposeTask = new EmailComposeTask();
                        // The body starts with two blank lines, then a line with the file name
                        // between dashes, then the full note text.
                        emailComposeTask.Body = "\r" + "\r" + "---- " + myListItem.FileName + " ----" + "\r" + "\r" + reader.ReadToEnd();
                        emailComposeTask.Show();
                    }
                }
            }
        }

        private void MenuItem_Sms_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem activeItem =
            myDirectoriesListBox.ItemContainerGenerator.
            ContainerFromItem((sender as MenuItem).DataContext)
            as ListBoxItem;
            Listing myListItem = (Listing)activeItem.Content;

            using (IsolatedStorageFile fileDirectoryContainer = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (fileDirectoryContainer.FileExists(Path.Combine(CurrentFilePath, myListItem.FileName)))
                {
                    using (StreamReader reader = new StreamReader(new IsolatedStorageFileStream(Path.Combine(CurrentFilePath, myListItem.FileName), FileMode.Open, fileDirectoryContainer)))
                    {
                        SmsComposeTask smsComposeTask = new SmsComposeTask();
                        // The SMS body is the note text alone, with no name header.
                        smsComposeTask.Body = reader.ReadToEnd();
                        smsComposeTask.Show();
                    }
                }
            }
        }

        private void MenuItem_Move_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem activeItem =
            myDirectoriesListBox.ItemContainerGenerator.
            ContainerFromItem((sender as MenuItem).DataContext)
            as ListBoxItem;
            Listing myListItem = (Listing)activeItem.Content;

            // Passes the file name and its current folder to the picker, which does the move.
            NavigationService.Navigate(new Uri(String.Format("/DirectoryPicker.xaml?filename={0}&filepath={1}", Uri.EscapeDataString(myListItem.FileName), Uri.EscapeDataString(CurrentFilePath)), UriKind.Relative));
        }
        #endregion
        #region Listbox Event Handling
        /// <summary>
        /// Plays the highlight first; navigation waits for its Completed event, which calls
        /// myDirectoriesListBox_SelectionChanged.
        /// </summary>
        private void myDirectoriesListBox_SelectionChanged_Animate(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 after handling raises this event again, and this check
            // ignores that second call.
            if (myDirectoriesListBox.SelectedIndex == -1) return;
            try
            {
                ItemSelect_HighlightSelectedItem_Storyboard.Stop();
                ItemSelect_HighlightSelectedItem_Storyboard_Opacity.Stop();
                // The handler is added on each selection and removed in the handler, so one tap
                // runs it once.
                ItemSelect_HighlightSelectedItem_Storyboard.Completed += new EventHandler(myDirectoriesListBox_SelectionChanged);

                ItemSelect_HighlightSelectedItem_Storyboard.Begin();
                ItemSelect_HighlightSelectedItem_Storyboard_Opacity.Begin();
                // Saved because the Completed event carries no selection data; the handler reads
                // the chosen item from here.
                eForSelectionChanged = e;
            }
            catch (InvalidOperationException)
            {
                // If the storyboards cannot start, the handler is removed and the selection
                // cleared so the next tap works.
                ItemSelect_HighlightSelectedItem_Storyboard.Completed -= new EventHandler(myDirectoriesListBox_SelectionChanged);
                myDirectoriesListBox.SelectedIndex = -1;
            }
        }
        private SelectionChangedEventArgs eForSelectionChanged;
        /// <summary>
        /// Runs when the highlight ends; unsubscribing first prevents the handler from piling up on
        /// later taps.
        /// </summary>
        private void myDirectoriesListBox_SelectionChanged(object sender, EventArgs e)
        {
            ItemSelect_HighlightSelectedItem_Storyboard.Completed -= new EventHandler(myDirectoriesListBox_SelectionChanged);
            using (IsolatedStorageFile fileDirectoryContainer = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // AddedItems[0] is the entry just selected in the saved event.
                Listing mySelectedListing = (Listing)eForSelectionChanged.AddedItems[0];
                if (mySelectedListing.FileName.Equals(".."))
                {
                    //use the parent directory animation
                    this.SetValue(Microsoft.Phone.Controls.TransitionService.NavigationOutTransitionProperty, new Microsoft.Phone.Controls.NavigationOutTransition()
                    {
                        Backward = new Microsoft.Phone.Controls.SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut },
                        Forward = new Microsoft.Phone.Controls.SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut }
                    });

                    // ".." acts as the parent-folder command, with the right slide set just above.
                    ApplicationBarBackButton_Press(sender, e);
                    return;
                }
                // Opening requires the file or folder to exist in the store; if it does not, only
                // the selection is cleared.
                if (mySelectedListing.ListingType.Equals("document") && fileDirectoryContainer.FileExists(Path.Combine(CurrentFilePath, mySelectedListing.FileName)))
                {
                    NavigationService.Navigate(new Uri(String.Format("/NoteEditor.xaml?filename={0}&filepath={1}&parentdirectory={2}",
                    Uri.EscapeDataString(mySelectedListing.FileName), Uri.EscapeDataString(CurrentFilePath), Uri.EscapeDataString(CurrentDirectory)), UriKind.Relative));
                }
                else if (mySelectedListing.ListingType.Equals("directory") && fileDirectoryContainer.DirectoryExists(Path.Combine(CurrentFilePath, mySelectedListing.FileName)))
                {
                    // The child path is the current one plus the name, e.g. "root\\work" and
                    // "ideas" give "root\\work\\ideas".
                    NavigationService.Navigate(new Uri(String.Format(
                    "/ViewingFoldersXaml/ListAllNotes.xaml?directory={0}&filepath={1}", Uri.EscapeDataString(mySelectedListing.FileName), Uri.EscapeDataString(Path.Combine(CurrentFilePath, mySelectedListing.FileName))), UriKind.Relative));
                }
            }
            // Clearing the selection lets the same item be tapped again.
            myDirectoriesListBox.SelectedIndex = -1; //precondition: myDirectoriesListBox.SelectedIndex != -1
        }
        /// <summary>
        /// On touch start the item turns the accent color and both highlight storyboards are
        /// pointed at this item before selection begins.
        /// </summary>
        private void ListBoxItem_Select(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            // PhoneAccentColor is a Color resource, read as Color? and unwrapped with Value.
            item.Foreground = new SolidColorBrush((System.Windows.Application.Current.Resources["PhoneAccentColor"] as Color?).Value);

            TextBlock targetTextBlock = this.GetTextBlock(item);
            ItemSelect_HighlightSelectedItem_Storyboard_Opacity.Stop();
            ItemSelect_HighlightSelectedItem_Storyboard.Stop();
            // The first storyboard targets the name text block and the opacity storyboard the
            // whole item.
            Storyboard.SetTarget(ItemSelect_HighlightSelectedItem_Storyboard, targetTextBlock);
            Storyboard.SetTarget(ItemSelect_HighlightSelectedItem_Storyboard_Opacity, item);
        }
        /// <summary>
        /// Walks the item template: a StackPanel whose second child is a StackPanel whose first
        /// child is the TextBlock; returns null if Content is null.
        /// </summary>
        private TextBlock GetTextBlock(ListBoxItem myItem)
        {
            if (myItem.Content != null)
            {
                // The casts assume this layout, so changing the item template requires changing
                // this method.
                StackPanel outerPanel = (StackPanel)myItem.Content;
                if (outerPanel.Children[1] != null)
                {
                    StackPanel innerPanel = (StackPanel)outerPanel.Children[1];
                    if (innerPanel.Children[0] != null)
                    {
                        return (TextBlock)innerPanel.Children[0];
                    }
                }
            }
            return null;

        }
        /// <summary>
        /// Touch end returns the item to the theme foreground brush set in ListBoxItem_Select.
        /// </summary>
        private void ListBoxItem_Deselect(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)sender;
            item.Foreground = (SolidColorBrush)(Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush);
        }
        #endregion


        /// <summary>
        /// Runs each time a menu opens, so enabled items and the pin header reflect the current
        /// listing and tile state.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            //this is called whereever a menu can potentially be opened, but had problems with calling it from the actual items i wanted to modify.
            ContextMenu myContextMenu = (ContextMenu)sender;
            Listing myListItem = (Listing)myContextMenu.DataContext;
            // The third and fourth items are turned on or off together, depending on whether the
            // listing is a document.
            if (myListItem.ListingType.Equals("document"))
            {//the third and fourth menu items only apply to documents
                ((myContextMenu.Items[2] as MenuItem)).IsEnabled = true;
                ((myContextMenu.Items[3] as MenuItem)).IsEnabled = true;
            }
            else
            {
                ((myContextMenu.Items[2] as MenuItem)).IsEnabled = false;
                ((myContextMenu.Items[3] as MenuItem)).IsEnabled = false;
            }
            // Same lookup as MenuItem_Pin_Click, so the header matches what a tap on that item
            // will do.
            string navUri = myListItem.BuildUri(CurrentDirectory, CurrentFilePath);
            ShellTile ExistingTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains(navUri));
            // The second item shows pin when no tile contains this URI, and unpin when one does.
            if (ExistingTile == null)
            {
                ((myContextMenu.Items[1] as MenuItem)).Header = "固定到开始";
            }
            else ((myContextMenu.Items[1] as MenuItem)).Header = "unpin from start";
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the picker without a file name or path.
            NavigationService.Navigate(new Uri("/DirectoryPicker.xaml", UriKind.Relative));
        }





    }
}
