/*
 * Page for editing a project description of up to 300 characters; the confirmed text goes back
 * through OnDescFinish as ProjectDescEditEventArgs before the page pops.
 */
using Acr.UserDialogs;
using System;
using Xamarin.Forms;

namespace com.dallato.app
{
	public partial class ProjectDescPage : ContentPage    {

		Editor txtDesc;
		public class ProjectDescEditEventArgs: EventArgs
		{
			public ProjectDescEditEventArgs ()
			{
			}
			public string Desc{ get; set; }
		};

		/// <summary>
		/// Holds the starting text, which is copied into the editor each time the page appears.
		/// </summary>
		ProjectDescEditEventArgs args;
		public event EventHandler OnDescFinish;
		public ProjectDescPage (string desc)		{
			InitializeComponent ();
			NavigationPage.SetHasNavigationBar (this, false);
			args = new ProjectDescEditEventArgs{ Desc = desc };
			txtDesc = new Editor{ BackgroundColor = Color.White,
				HeightRequest = 200
			};

			Device.OnPlatform (()=>{
				slEditor.Children.Add(txtDesc);
			},()=>{
				slEditor.Children.Add(new ScrollView{
					HeightRequest=200,
					Content = new StackLayout{ Spacing = 10,Orientation=StackOrientation.Vertical,VerticalOptions=LayoutOptions.FillAndExpand,
						Children = {txtDesc }
					}
				});
			});

			NavigationPage.SetHasNavigationBar (this, false);
			txtDesc.TextChanged += (s, e) => {
				lbCount.Text = "(" + txtDesc.Text.Length + "/300)";
				int fontheight = 18;
				int countPerLine = 20;
				Device.OnPlatform(() =>
				{
					fontheight = 12;
					countPerLine = 30;
				},null,null,null);

				// Rough line estimate: 300 characters at the default sizes gives 300/20*18 = 270,
				// so the editor grows to 270; on iOS 300/30*12 = 120 stays under 200. The height
				// is never lowered here.
				var height =(txtDesc.Text.Length / countPerLine)* fontheight;

				if (height > 200) {
					txtDesc.HeightRequest = height;
				}

			};

			titlebar.LeftCommand = new Command (() => {
				AppHelper.PopPage (this);
			});

			titlebar.RightCommand = new Command (() => {
				// More than 300 characters only warns and keeps the page open.
				if(txtDesc.Text.Length>300){
					UserDialogs.Instance.WarnToast("简介内容不能超过300字");
					return;
				}
				if (OnDescFinish != null)
					OnDescFinish.Invoke (this, new ProjectDescEditEventArgs{ Desc = txtDesc.Text });
				AppHelper.PopPage (this);
			});
		}

		protected override void OnAppearing ()		{
			base.OnAppearing ();
			txtDesc.Text = args.Desc;
		}
	}
}
