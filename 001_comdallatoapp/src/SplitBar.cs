/*
 * A thin horizontal divider: an inner StackLayout whose height and colour start from UIConstants.
 * SplitHeight and SplitColor read and write that layout directly, so they can be changed after
 * construction.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class SplitBar : ContentView
    {
        StackLayout slSplit;
        public SplitBar()
        {
            

            slSplit = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = UIConstants.Instance.Height_SplitBar,
                BackgroundColor = UIConstants.Instance.Color_SplitBar_Background
            };
            this.Content = slSplit;
        }

        public double SplitHeight
        {
            get { return this.slSplit.HeightRequest; }
            set
            {
                // Writes HeightRequest, so the value is a size request to layout rather than a
                // guaranteed height.
                this.slSplit.HeightRequest = value;
            }
        }
        public Color SplitColor
        {
            get { return this.slSplit.BackgroundColor; }
            set
            {
                this.slSplit.BackgroundColor = value;
            }
        }
    }
}
