/*
 * Page with a path field and a text editor: the right title button reads the file at that path and
 * pushes a page showing its text, and any failure shows the exception message in an alert.
 */
using System;
using PCLStorage;
using Xamarin.Forms;

namespace com.dallato.app
{
	public partial class FileViewPage : ContentPage	{
		Editor txtDesc;
		public event EventHandler OnClose;
		public FileViewPage ()		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);
			txtDesc = new Editor{ BackgroundColor = Color.White,VerticalOptions=LayoutOptions.FillAndExpand };
			// The editor goes straight into the layout on iOS and inside a scroll view on Android.
			Device.OnPlatform (()=>{
				slEditor.Children.Add(txtDesc);
			},()=>{
				slEditor.Children.Add(new ScrollView{
					VerticalOptions=LayoutOptions.FillAndExpand,
					Content = new StackLayout{ Spacing = 10,Orientation=StackOrientation.Vertical,VerticalOptions=LayoutOptions.FillAndExpand,
						Children = {txtDesc }
					}
				});
			});

			titlebar.LeftCommand = new Command (() => {
				// Listeners hear OnClose before the page is popped.
				if (OnClose!=null)
					OnClose(this,EventArgs.Empty);
				AppHelper.PopPage (this);
			});

			titlebar.RightCommand = new Command (async () => {
				try{
					Logger.Debug (txtFilename.Text);
					// The path is taken as typed from txtFilename, not from the editor.
					var file = await FileSystem.Current.GetFileFromPathAsync (txtFilename.Text);
					var content = await file.ReadAllTextAsync ();
					AppHelper.PushPage (new TextViewPage (content), false);
				}catch(Exception ex){
					await DisplayAlert ("错误", ex.Message, "确定");
				}
			});
		}

		public string Text{ get { return txtDesc.Text; } }
		protected override void OnAppearing ()		{
			base.OnAppearing ();
		}
	}
}
