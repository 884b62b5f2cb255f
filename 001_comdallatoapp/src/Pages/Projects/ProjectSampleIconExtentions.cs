/*
 * Lets the user choose one of the sample icons on IconExample.html and hands the choice back
 * through OnFinishSelect. _args holds the current choice: the constructor seeds it, each on_change
 * from the page replaces it, and the right command raises the event with it before popping the
 * page.
 */
using System;
using com.dallato.app.Pages.HybridPage;
using Xamarin.Forms;

namespace com.dallato.app.Pages.Projects
{
	public partial class ProjectSampleIconExtentions : HybridPageExtention
	{

		public class SampleIconEventArgs : EventArgs
		{
			public long icon_id { get; set; }
			public string icon_url { get; set; }
		}
		SampleIconEventArgs _args;
		TitleBar _titleBar;
		protected override string HtmlPageFilename { get { return "IconExample.html"; } }

		public event EventHandler OnFinishSelect;

		public ProjectSampleIconExtentions ( long iconId )
			: base ( HybridPageExtention.CreateTitleBar ( "示例图片", "返回", "确定" ) )
		{
			ShowLoading = false;
			
			_args = new SampleIconEventArgs ();
			
			// An iconId of 0 is replaced by a fixed default id.
			if ( iconId != 0 )
			{
				_args.icon_id = iconId;
			}
			else
			{
				_args.icon_id = 1000000001295;
			}

			_args.icon_url = "http://cdn.example/attachment/notice/c54756cb-91d2-4e24-ac79-18b7c120c8f4/icon.jpg";
			
			try
			{
				var page = Page as HybridPage.HybridPage;

				_titleBar = page.TitleView as TitleBar;

				
				if ( _titleBar != null )
				{
					_titleBar.RightCommand = new Command ( () =>
					 {
						 if (OnFinishSelect != null)
						 {
							 OnFinishSelect ( this, _args );
						 }

						 AppHelper.PopPage(Page);

					 } );

				}

			}
			catch
			{
			}
		}
		
		public override void RegisterExtentions ()
		{
			RegisterCallback ( "on_change", ChangeAction );
		}
		public Action<string> ChangeAction
		{
			get
			{
				return ( data ) =>
				{
					try
					{
						// A payload that fails to deserialize is only logged, and the previous
						// choice stays.
						_args = serializer.Deserialize<SampleIconEventArgs> ( data );

					}
					catch (Exception ex)
					{
						Logger.Debug(ex.Message);
					}

				};
			}
		}
		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			Reload ();
		}
		public void Reload ()
		{
			// Only icon_id is sent to the page, not icon_url.
			CallbackFunction ( "loaddata", _args.icon_id );
		}
	}
}
