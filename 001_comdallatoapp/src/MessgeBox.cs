/*
 * A 20x20 red badge whose label shows a count; setting the count updates the text and shows the
 * badge only while the count is positive.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    /// <summary>
    /// Red badge showing the count of new messages; hidden while the count is 0.
    /// </summary>
    public class MessgeBox : ContentView
    {
        Label lbCount = new Label
        {
            FontSize = 10,
            TextColor = Color.White,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public MessgeBox()
        {
            BackgroundColor = Color.Red;
            WidthRequest = 20;
            HeightRequest = 20;
            Content = lbCount;
            IsVisible = false;
        }

        public int MessageCount
        {
            set
            {
                // Counts above 99 read 99+, e.g. 150 gives 99+; zero or negatives keep the badge
                // hidden.
                lbCount.Text = value > 99 ? "99+" : value.ToString();
                IsVisible = value > 0;
            }
        }
    }
}
