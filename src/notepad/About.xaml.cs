/*
 * Shows an about page whose links open an email draft or the store review screen, and whose four
 * heading TextBlocks each expand or collapse a matching description TextBlock. A tap on a heading
 * is routed by the heading's Name to SetOpenSB, which builds a fresh 200 ms Height animation each
 * time, opening a block from 0 to its measured text height or closing it from its current height
 * to 0.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;


namespace Notepad
{
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Each email handler fills in only the recipient before showing the compose task; the
        /// subject and body are left to the user.
        /// </summary>
        private void HyperlinkButton_Click(object sender, RoutedEventArgs e) //To support email.
        {
            EmailComposeTask eTask = new EmailComposeTask();
            eTask.To = "support@notes-app.example";
            eTask.Show();
        }

        private void HyperlinkButton_Click_1(object sender, RoutedEventArgs e) //To application.
        {
            EmailComposeTask eTask = new EmailComposeTask();
            eTask.To = "contact@notes-app.example";
            eTask.Show();
        }

        private void HyperlinkButton_Click_2(object sender, RoutedEventArgs e) //To marketplace.
        {
            MarketplaceReviewTask mTask = new MarketplaceReviewTask();
            mTask.Show();
        }

        private void BackNav_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // One handler serves all four headings, so the sender must be a TextBlock; a Name
            // matching none of the four leaves the page unchanged.
            TextBlock sender2 = (TextBlock)sender;

            if (sender2.Name.Equals("BackNav")) { SetOpenSB(BackNavDescription); }
            else if (sender2.Name.Equals("ListingActions")) { SetOpenSB(ListingActionsDescription); }
            else if (sender2.Name.Equals("OpenTo")) { SetOpenSB(OpenToDescription); }
            else if (sender2.Name.Equals("SendAs")) { SetOpenSB(SendAsDescription); }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void SetOpenSB(TextBlock target)
        {
            Storyboard SB = new Storyboard();
            DoubleAnimation DA = new DoubleAnimation();
            ExponentialEase EE = new ExponentialEase();

            // Height 0 counts as closed. The storyboard keeps its end value (the default HoldEnd),
            // so target.Height afterwards reads the animated value and the next tap on the same
            // heading takes the other branch.
            if (target.Height == 0)
            {
                // A closed block measures 0 high, so the open height is that of its text laid out
                // at the block's width.
                TextBlock measure = new TextBlock { Text = target.Text, TextWrapping = target.TextWrapping, FontFamily = target.FontFamily, FontSize = target.FontSize, Width = target.ActualWidth };
                DA.From = 0.0;
                DA.To = measure.ActualHeight;
            }
            else
            {
                DA.From = target.Height;
                DA.To = 0.0;
            }

            DA.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 200));
            EE.Exponent = 1;
            EE.EasingMode = EasingMode.EaseOut;
            DA.EasingFunction = EE;
            SB.Children.Add(DA);
            Storyboard.SetTarget(SB, target);
            Storyboard.SetTargetProperty(SB, new PropertyPath("Height"));
            SB.Begin();
        }
    }
}
