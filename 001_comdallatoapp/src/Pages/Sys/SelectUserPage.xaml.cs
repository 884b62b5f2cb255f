/*
 * Shows a page with the navigation bar hidden, whose title bar right command pushes a new
 * ProjectFilesPage without animation.
 */
using com.dallato.app.Pages.Projects;
using com.dallato.app.Service;
using Xamarin.Forms;
using com.dallato.app.Model;
using com.dallato.app.Pages.My;
using com.dallato.app.Po;

namespace com.dallato.app.Pages.Sys
{
	public partial class SelectUserPage : ContentPage
	{
		public SelectUserPage ()
		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);
			titlebar.RightCommand = new Command (() => {
				AppHelper.PushPage (new ProjectFilesPage(), false);
			});

		}
	}
}
