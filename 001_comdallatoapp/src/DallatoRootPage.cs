/*
 * Abstract root page base whose RootGrid stays null unless a subclass overrides it.
 */
using Xamarin.Forms;
using com.dallato.app.Service;

namespace com.dallato.app
{
    public abstract class DallatoRootPage : ContentPage
    {
        public virtual Grid RootGrid
        {
            get { return null; }
        }
    }
}
