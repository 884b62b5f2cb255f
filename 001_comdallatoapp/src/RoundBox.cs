/*
 * A ContentView that starts with zero padding and adds nothing else.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class RoundBox : ContentView
    {
        public RoundBox()
        {
            Padding = 0;
        }
    }
}
