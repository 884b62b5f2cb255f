/*
 * Shows a string passed at construction in an editor, placed directly on iOS and inside a scroll
 * view on Android; the left title button raises OnClose, then pops the page.
 */
using System;
using Xamarin.Forms;

namespace com.dallato.app
{
	public partial class TextViewPage : ContentPage	{
		Editor txtDesc;
		string _text;
		public event EventHandler OnClose;
		public TextViewPage (string text)		{
			_text = text;
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);
			txtDesc = new Editor{ BackgroundColor = Color.White,VerticalOptions=LayoutOptions.FillAndExpand };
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
				if (OnClose!=null)
					OnClose(this,EventArgs.Empty);
				AppHelper.PopPage (this);
			});
		}

		public string Text{ get { return txtDesc.Text; } }
		protected override void OnAppearing ()		{
			base.OnAppearing ();
			// Rewritten on every appearance, so any edits are replaced by the original text when
			// the page shows again.
			txtDesc.Text = _text;
		}
	}
}
