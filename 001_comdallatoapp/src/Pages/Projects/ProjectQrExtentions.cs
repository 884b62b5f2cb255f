/*
 * Shows ProjectCode.html under a title bar whose right text is empty; it registers no callbacks,
 * so the HTML sends nothing back to native code.
 */
using Acr.UserDialogs;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Service;
using ZXing;

namespace com.dallato.app.Pages.Projects
{
	public partial class ProjectQrExtentions : HybridPageExtention
	{

		TitleBar _titleBar;

		public ProjectQrExtentions()
			: base ( HybridPageExtention.CreateTitleBar ( "二维码", "返回", "" ) )
		{
			try
			{
				ShowLoading = true;
				var page = Page as HybridPage.HybridPage;
				
				_titleBar = page.TitleView as TitleBar;
				
			}
			catch
			{

			}
		}

		public override void RegisterExtentions ()
		{
			
		}

		protected override string HtmlPageFilename { get { return "ProjectCode.html"; } }

	}
}
