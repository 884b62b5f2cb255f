/*
 * A navigation page that keeps its root typed as DallatoRootPage, hiding the base RootPage
 * property.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
    public class DallatoNavigationPage : NavigationPage
    {
        new public DallatoRootPage RootPage { get; private set; }

        public DallatoNavigationPage(DallatoRootPage rootPage)
            : base(rootPage)
        {
            this.RootPage = rootPage;
        }
    }
}
