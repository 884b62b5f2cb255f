/*
 * Builds a title bar view: a row with a left tap area, a centered title followed by an arrow, and
 * a right tap area, above a thin splitter, all sized and colored from UIConstants.Instance. Taps
 * on either side call whatever command is stored in LeftCommand or RightCommand at that moment, so
 * pages may set these after construction. Each side shows an icon label until a view assigned
 * through LeftView or RightView takes its place.
 */
using Xamarin.Forms;

namespace com.dallato.app
{
	public class SelectUserTitleBar:ContentView
	{
		/// <summary>
		/// Default side labels, which LeftView and RightView can replace.
		/// </summary>
		FontAwesomeLabel lbLeft,lbRight;
		Label lbTitle;
		StackLayout slLeft,slCenter,slRight;
		/// <summary>
		/// Run by the side taps; null makes a tap do nothing.
		/// </summary>
		Command cmdLeft, cmdRight;

		protected override void OnParentSet ()		{
			base.OnParentSet ();
		}

		public SelectUserTitleBar ()		{
			lbLeft = new FontAwesomeLabel { 
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				Icon = AweIcon.noicon,
				FontName = FontName.fontcustom,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Button,
				HorizontalOptions =  LayoutOptions.Start,
				Text = ""
			};
			lbRight = new FontAwesomeLabel { 
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				Icon = AweIcon.noicon,
				FontName = FontName.fontcustom,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Button,
				HorizontalOptions =  LayoutOptions.End,
				Text = ""
			};
			lbTitle = new Label {
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Title,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions =  LayoutOptions.CenterAndExpand,
				Text = "Title"
			};

			// Title plus a small arrow glyph, expanding to fill the width left between the side
			// areas.
			slCenter = new StackLayout{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions =  LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
				Children = { lbTitle,new Label{
						VerticalOptions = LayoutOptions.CenterAndExpand,
						Text="▼",
						FontSize = 12,
					} }
			};
			// Both side areas use the same width request, so the title sits between equal margins.
			slLeft = new StackLayout{ 
				WidthRequest= UIConstants.Instance.Width_TitleBar_Button,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions =  LayoutOptions.Start,
				Children={lbLeft}
			};
			// The tap is caught on the stack, not the label, so it survives LeftView replacing the
			// child; cmdLeft is read at tap time, so later LeftCommand assignments take effect.
			slLeft.GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command (e => {
					if (cmdLeft != null)
						cmdLeft.Execute (e);
				})
			});

			slRight = new StackLayout{ 
				WidthRequest= UIConstants.Instance.Width_TitleBar_Button,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions =  LayoutOptions.End,
				Children={lbRight}
			};
			slRight.GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command (e => {
					if (cmdRight != null)
						cmdRight.Execute (e);
				})
			});

			// Vertical stack: the padded button row, then a strip whose height request and color
			// draw the splitter line.
			Content = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				Orientation = StackOrientation.Vertical,
				BackgroundColor = UIConstants.Instance.Color_TitleBar_Background,
				Padding = 0,
				Spacing = 0,
				Children = {
					new StackLayout {
						Orientation = StackOrientation.Horizontal, 
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Padding=new Thickness(0,UIConstants.Instance.Height_TitleBar_Padding_Top,0,UIConstants.Instance.Height_TitleBar_Padding_Bottom),
						Children = {
							slLeft,
							slCenter,
							slRight
						}
					},
					new StackLayout{
						HeightRequest = UIConstants.Instance.Height_TitleBar_SplitterHeight, 
						BackgroundColor =UIConstants.Instance.Color_TitleBar_Splitter, 
						HorizontalOptions = LayoutOptions.FillAndExpand 
					}
				}
		 }; 
		}

		public string Title{ get { return lbTitle.Text; } set{ lbTitle.Text = value; } }
		public View LeftView{
			get {
				// Returns the single child, or null if the area holds none.
				if (slLeft.Children.Count > 0)
					return slLeft.Children [0];
				return null;
			}
			set{ 
				// Clearing first keeps exactly one child, so the default label is dropped when a
				// view is set.
				slLeft.Children.Clear ();
				slLeft.Children.Add(value);
			}
		}
		public View RightView{
			get {
				if (slRight.Children.Count > 0)
					return slRight.Children [0];
				return null;
			}
			set{ 
				slRight.Children.Clear ();
				slRight.Children.Add(value);
			}
		}

		/// <summary>
		/// These edit the default labels directly.
		/// </summary>
		public AweIcon LeftIcon{ get { return lbLeft.Icon; } set{ lbLeft.Icon = value; } }
		public FontName LeftFontName{ get { return lbLeft.FontName; } set{ lbLeft.FontName = value; } }
		public AweIcon RightIcon{ get { return lbRight.Icon; } set{ lbRight.Icon = value; } }
		public FontName RightFontName{ get { return lbRight.FontName; } set{ lbRight.FontName = value; } }
		public Command LeftCommand{ get { return cmdLeft; } set{ cmdLeft = value; } }
		public Command RightCommand{ get { return cmdRight; } set{ cmdRight = value; } }
	}
}
