/*
 * Builds a 44-high title bar with two tappable areas above a thin splitter strip. The left area
 * holds the title label and a dropdown indicator, and the right area holds an icon label. Taps on
 * each area go to the LeftCommand or RightCommand, which is looked up when the tap happens. Title,
 * LeftView and RightView read or replace what those two areas show.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
	public class ProjectTitleBar : ContentView
	{
		/// <summary>
		/// Gets its own icon and font, but the constructor never places it in a layout; LeftIcon
		/// and LeftFontName act only on this label.
		/// </summary>
		private FontAwesomeLabel lbLeft;
		/// <summary>
		/// Shown inside slRight until RightView replaces the contents of that area.
		/// </summary>
		private FontAwesomeLabel lbRight;
		private Label lbTitle;
		private StackLayout slLeft;
		private StackLayout slRight;
		Command cmdLeft;
		Command cmdRight;
		protected override void OnParentSet ()
		{
			base.OnParentSet ();
		}
		public ProjectTitleBar ()
		{
			lbLeft = new FontAwesomeLabel {
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				Icon=AweIcon.设置,FontName=FontName.fontcustom,FontSize = 16,
				HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand,
				Text =""
			};
			lbRight = new FontAwesomeLabel {
				TextColor = UIConstants.Instance.Color_TitleBar_Title, Icon=AweIcon.noicon,FontName=FontName.fontcustom,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Button, VerticalOptions = LayoutOptions.CenterAndExpand, 
				HorizontalOptions = LayoutOptions.End,Text=""
			};
			lbTitle = new Label {
				TextColor=UIConstants.Instance.Color_TitleBar_Title,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Title, 
				LineBreakMode=LineBreakMode.TailTruncation,
				VerticalOptions = LayoutOptions.CenterAndExpand, 
				HorizontalOptions = LayoutOptions.Start, 
				Text = "Title" 
			};

			// The title comes first and the indicator second, so by default the LeftView getter
			// returns the title label.
			slLeft=new StackLayout {
				Children = {
					lbTitle,
					new StackLayout{
						Padding=new Thickness(0,3,0,0),Spacing=0,
						HorizontalOptions=LayoutOptions.Start,
						VerticalOptions=LayoutOptions.CenterAndExpand,
						Children={
							new FontAwesomeLabel {
								TextColor=Color.FromHex("#888888"),
								Icon=AweIcon.项目下拉指示符,FontName=FontName.fontcustom,FontSize = 16,
								HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.CenterAndExpand,
								Text =""
							}
						}
					}
				},
				HeightRequest=44,
				WidthRequest = 200, 
				VerticalOptions = LayoutOptions.CenterAndExpand, 
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Orientation=StackOrientation.Horizontal
			};
			// cmdLeft is read at tap time rather than captured, so LeftCommand can be set or
			// swapped after construction. With none set, a tap does nothing. No CommandParameter
			// is given, so the command receives null.
			slLeft.GestureRecognizers.Add (new TapGestureRecognizer ()
				{
					Command = new Command(e=>{
						if(cmdLeft!=null)
						cmdLeft.Execute(e);
					})
				});
			slRight=new StackLayout {
				WidthRequest=UIConstants.Instance.Width_TitleBar_Button,
				Children = { lbRight ,},
				VerticalOptions = LayoutOptions.CenterAndExpand, 
				HorizontalOptions = LayoutOptions.End,
				HeightRequest=44
			};
			// Same dispatch as the left area, but it runs cmdRight.
			slRight.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					Command = new Command(e=>{
						if(cmdRight!=null)
							cmdRight.Execute(e);
					})
				});
			//title
			Content= new StackLayout{
				Orientation=StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor=UIConstants.Instance.Color_TitleBar_Background,
				Padding=0,
				Spacing=0,
				Children={
					new StackLayout{
						// slLeft expands to fill the remaining width, while slRight keeps its
						// fixed button width at the end of the row.
						Orientation=StackOrientation.Horizontal,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Padding=new Thickness(UIConstants.Instance.Width_TitleBar_PaddingLeftRight,0,UIConstants.Instance.Width_TitleBar_PaddingLeftRight,0),
						Children={
							slLeft,slRight
						}
					},
					new StackLayout{
						HeightRequest = UIConstants.Instance.Height_TitleBar_SplitterHeight, 
						BackgroundColor = UIConstants.Instance.Color_TitleBar_Splitter, 
						HorizontalOptions = LayoutOptions.FillAndExpand
					}
				}
			};
			this.HeightRequest = 44;
		}
			
		public string Title
		{
			get { 
				return this.lbTitle.Text;
			}
			set{
				this.lbTitle.Text = value;
			}
		}

		/// <summary>
		/// Returns slLeft's first child, which is the title label unless it has been replaced.
		/// Setting it removes both the title and the indicator and leaves only the given view;
		/// after that, Title still reads and writes the detached label.
		/// </summary>
		public View LeftView
		{
			get{
				if (slLeft.Children.Count > 0)
					return slLeft.Children [0];
				return null;
			}
			set{
				slLeft.Children.Clear ();
				slLeft.Children.Add (value);
			}
		}
		/// <summary>
		/// Returns lbRight until replaced. After a set clears slRight, RightIcon changes a label
		/// that is no longer shown.
		/// </summary>
		public View RightView
		{
			get{
				if (slRight.Children.Count > 0)
					return slRight.Children [0];
				return null;
			}
			set{
				slRight.Children.Clear ();
				slRight.Children.Add (value);
			}
		}
		public AweIcon LeftIcon
		{
			get { 
				return this.lbLeft.Icon;
			}
			set{
				this.lbLeft.Icon = value;
			}
		}
		public FontName LeftFontName{
			get{
				return this.lbLeft.FontName;
			}
			set{
				this.lbLeft.FontName = value;
			}
		}
		public AweIcon RightIcon
		{
			get { 
				return this.lbRight.Icon;
			}
			set{
				this.lbRight.Icon = value;
			}
		}
		public FontName RightFontName{
			get{
				return this.lbRight.FontName;
			}
			set{
				this.lbRight.FontName = value;
			}
		}

		/// <summary>
		/// Null is allowed here, because the tap handlers check for null before they execute.
		/// </summary>
		public Command LeftCommand
		{
			get{ return cmdLeft; }
			set{ cmdLeft = value; }
		}
		public Command RightCommand
		{
			get{ return cmdRight; }
			set{ cmdRight = value; }
		}

	}
}
