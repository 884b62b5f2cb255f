/*
 * Code-behind for a XAML content page that only loads its markup.
 */
using Xamarin.Forms;

namespace com.dallato.app.Pages.Projects
{
	public partial class ProjectFilesPage : ContentPage
	{
		public ProjectFilesPage()
		{
			InitializeComponent();
		}
	}
}
