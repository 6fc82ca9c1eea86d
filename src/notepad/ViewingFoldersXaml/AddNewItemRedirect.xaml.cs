/*
 * Offers a choice between creating a directory and creating a document for the folder named in the
 * query string. OnNavigatedTo stores the filepath and directory values and starts the entrance
 * storyboards. Picking a list item starts the exit storyboards, and when the label's exit
 * storyboard completes the page navigates to the directory-creation page or the note editor,
 * forwarding both values. The cancel button navigates to the note listing with the same values,
 * and Loaded clears the list selection.
 */
using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using System.Windows.Input;
namespace Notepad.ViewingFoldersXaml
{
    public partial class AddNewItemRedirect : PhoneApplicationPage
    {
        string currentFilePath;
        /// <summary>
        /// Holds the filepath query value, which is escaped and forwarded in every outgoing
        /// navigation URI.
        /// </summary>
        public string CurrentFilePath
        {
            get { return currentFilePath; }
            set { currentFilePath = value; }
        }
        string currentDirectory;
        public string CurrentDirectory
        {
            get { return currentDirectory; }
            set { currentDirectory = value; }
        }
        public AddNewItemRedirect()
        {
            InitializeComponent();
            isOldInstance = false; 
            
        }
        /// <summary>
        /// Kept from the selection event so the storyboard Completed handler, which only gets plain
        /// EventArgs, can read the chosen item.
        /// </summary>
        SelectionChangedEventArgs eForSelectionChanged;
        bool isOldInstance;
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // On any arrival after the first, the page steps back in history when it can; the rest
            // of the method still runs.
            if (isOldInstance)
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            }
            isOldInstance = true;
            BeginNavigatingToAnimations();
            // Uses the theme's foreground brush so both choices follow the light or dark theme.
            SolidColorBrush ForegroundBrush = (SolidColorBrush)Application.Current.Resources["PhoneForegroundBrush"];
            AddNewDirectory.Foreground = ForegroundBrush;
            AddNewDocument.Foreground = ForegroundBrush;
            base.OnNavigatedTo(e);
            string filePath="";
            string directory="";
            // Both keys must be present; otherwise the properties keep their earlier values, which
            // are null on a fresh page.
            if (NavigationContext.QueryString.TryGetValue("filepath", out filePath) && NavigationContext.QueryString.TryGetValue("directory", out directory))
            {
                CurrentFilePath = filePath;
                CurrentDirectory = directory;
            }
        }
        private void BeginNavigatingToAnimations()
        {
            LayoutRootFadeIn_Storyboard.Begin();
            NavigatingTo_Storyboard_AddNewDirectory.Begin();
            NavigatingTo_Storyboard_AddNewDocument.Begin();
            NavigatingTo_Storyboard_NewLabel.Begin();
        }

        private void AddNewItem_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            ListBoxItem theItem = (ListBoxItem)sender;
        }

        private void AddNewItem_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            ListBoxItem theItem = (ListBoxItem)sender;
        }

        private void ListBox_SelectionChanged_Animate(object sender, SelectionChangedEventArgs e)
        {
            if (MyListBox.SelectedIndex != -1)
            {
                eForSelectionChanged = e;
                // Navigation is deferred until the label's exit storyboard completes, so the
                // fade-out shows before the page changes.
                NavigatingFrom_Storyboard_NewLabel.Completed += new EventHandler(ListBox_SelectionChanged);
                BeginNavigatingFromAnimations();
            }
        }

        private void BeginNavigatingFromAnimations()
        {
            if (MyListBox.SelectedIndex != - 1)
            {
                LayoutRootFadeOut_Storyboard.Begin();
                NavigatingFrom_Storyboard_NewLabel.Begin();
                NavigatingFrom_Storyboard_AddNewDirectory.Begin();
                NavigatingFrom_Storyboard_AddNewDocument.Begin();
            }
        }

        

        private void ListBox_SelectionChanged(object sender, System.EventArgs e)
        {
            ListBoxItem item=(ListBoxItem)eForSelectionChanged.AddedItems[0];
            // A Tag of "directory" leads to the directory page, with type set to that tag; any
            // other Tag opens the note editor.
            if(item.Tag.Equals("directory"))
            {
                //go to the directory page:
                NavigationService.Navigate(new Uri(String.Format("/ViewingFoldersXaml/AddNewDirectory.xaml?filepath={0}&directory={1}&type={2}",Uri.EscapeDataString(CurrentFilePath),Uri.EscapeDataString(CurrentDirectory),item.Tag),UriKind.Relative));
            }
            else
            {
                // The note editor receives the path under the key "path", not "filepath".
                NavigationService.Navigate(new Uri(String.Format("/NoteEditor.xaml?path={0}&directory={1}", Uri.EscapeDataString(CurrentFilePath), Uri.EscapeDataString(CurrentDirectory)), UriKind.Relative));
            }
        }
               
        private void ApplicationBarCancelButton_Click(object sender, EventArgs e)
        {
            
            NavigationService.Navigate(new Uri(String.Format("/ViewingFoldersXaml/ListAllNotes.xaml?filepath={0}&directory={1}",Uri.EscapeDataString(CurrentFilePath),Uri.EscapeDataString(CurrentDirectory)), UriKind.Relative));
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets the same item be chosen again; the -1 guard in
            // ListBox_SelectionChanged_Animate ignores the change this causes.
            if (MyListBox.SelectedIndex != -1)
            {
                MyListBox.SelectedIndex = -1;
            }
        }
           
    }
}
