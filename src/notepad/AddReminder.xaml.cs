/*
 * Sets a reminder for the note that NoteEditor has open. OnNavigatedTo reads the same three keys
 * that NoteEditor reads when opening an existing note, and the reminder's link carries them back,
 * so tapping the reminder opens that note in NoteEditor.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;

namespace Notepad
{
    public partial class AddReminder : PhoneApplicationPage
    {
        private string FileName;
        private string NoteParentFilePath;
        private string NoteParentDirectory;

        public AddReminder()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            NavigationContext.QueryString.TryGetValue("filename", out FileName);
            NavigationContext.QueryString.TryGetValue("filepath", out NoteParentFilePath);
            NavigationContext.QueryString.TryGetValue("parentdirectory", out NoteParentDirectory);

            NoteNameTextBlock.Text = FileName;
        }

        /// <summary>
        /// Adds a reminder, named on its own and titled with the note's name, at the chosen date
        /// and time, then goes back to the note. A time that is not in the future is refused and
        /// the page stays open.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            DateTime BeginTime = ReminderDatePicker.Value.Value.Date + ReminderTimePicker.Value.Value.TimeOfDay;

            if (BeginTime <= DateTime.Now)
            {
                MessageBox.Show("提醒的时间必须在将来。", "无法添加提醒", MessageBoxButton.OK);
                return;
            }

            Reminder NoteReminder = new Reminder(Guid.NewGuid().ToString());
            NoteReminder.Title = FileName;
            NoteReminder.BeginTime = BeginTime;
            NoteReminder.NavigationUri = new Uri(String.Format("/NoteEditor.xaml?filename={0}&filepath={1}&parentdirectory={2}",
                Uri.EscapeDataString(FileName), Uri.EscapeDataString(NoteParentFilePath), Uri.EscapeDataString(NoteParentDirectory)), UriKind.Relative);

            ScheduledActionService.Add(NoteReminder);
            NavigationService.GoBack();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            NavigationService.GoBack();
        }
    }
}
