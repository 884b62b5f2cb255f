/*
 * A stack layout for press feedback: TouchDown greys the background and TouchUp resets it to
 * white.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class DallatoStackLayout : StackLayout
    {
        public DallatoStackLayout() { }

        public void TouchDown()
        {
            BackgroundColor = Color.FromHex("#E6E6E6");
        }

        public void TouchUp()
        {
            BackgroundColor = Color.White;
        }
    }
}
