/*
 * Builds a fixed-height title bar: a row of three tappable areas (left icon, centred title with an
 * optional indicator, right icon) above a thin splitter strip. Each area carries one tap
 * recognizer. Its handler reads the matching command field only when a tap happens and runs it if
 * set, so commands can be assigned or swapped at any time after construction. The icon labels and
 * any replacement views are input-transparent and share their area's recognizer, so a tap anywhere
 * in an area reaches the same handler. Public properties write straight through to the child
 * labels and layouts built in the constructor.
 */
using System.Linq;
using Xamarin.Forms;

namespace com.dallato.app
{
	/// <summary>
	/// App 标题栏
	/// </summary>
	public class TitleBar : ContentView
	{
		/// <summary>
		/// 左侧图标,可选 
		/// </summary>
		private FontAwesomeLabel lbLeft;

		/// <summary>
		/// 右侧图标,可选
		/// </summary>
		private FontAwesomeLabel lbRight;

		/// <summary>
		/// 标题字 必选
		/// </summary>
		private Label lbTitle;

		/// <summary>
		/// 左侧区域,可选
		/// </summary>
		private StackLayout slLeft;

		/// <summary>
		/// 右侧区域,可选
		/// </summary>
		private StackLayout slRight;

		/// <summary>
		/// 标题区域
		/// </summary>
		private StackLayout slTitle;

		/// <summary>
		/// 标题指示符区域
		/// </summary>
		private StackLayout slTitleIndicator;

		/// <summary>
		/// 标题指示符
		/// </summary>
		private FontAwesomeLabel lbIndicator;

		/// <summary>
		/// 左侧区域点击命令
		/// </summary>
		private Command cmdLeft;

		/// <summary>
		/// 右侧区域点击命令
		/// </summary>
		private Command cmdRight;

		/// <summary>
		/// 标题区域点击命令
		/// </summary>
		private Command cmdTitle;

		protected override void OnParentSet ()
		{
			base.OnParentSet ();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TitleBar"/> class.
		/// </summary>
		public TitleBar ()
		{
			// Both icon labels start with empty Text and show their glyph through Icon;
			// InputTransparent lets taps fall through to the surrounding area.
			lbLeft = new FontAwesomeLabel {
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				Icon = AweIcon.X,
				FontName = FontName.fontcustom,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Button,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				InputTransparent = true,
				Text = ""
			};

			lbRight = new FontAwesomeLabel {
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				Icon = AweIcon.设置,
				FontName = FontName.fontcustom,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Button,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				InputTransparent = true,
				Text = ""
			};

			// The title fills the space between the side areas and is cut off with an ellipsis
			// when too long; it shows "Title" until Title is set.
			lbTitle = new Label {
				TextColor = UIConstants.Instance.Color_TitleBar_Title,
				FontSize = UIConstants.Instance.FontSize_TitleBar_Title,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				LineBreakMode = LineBreakMode.TailTruncation,
				InputTransparent = true,
				Text = "Title"
			};

			//标题指示符
			slTitleIndicator = new StackLayout {
				Padding = new Thickness (0, 3, 0, 0),
				Spacing =0,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			// This label stays out of the layout until IndicatorIcon is set, so by default the
			// title shows no indicator. Its container starts empty, with a 3-unit top padding that
			// nudges the glyph down.
			lbIndicator = new FontAwesomeLabel {
				TextColor = Color.FromHex("#888888"),
				Icon = AweIcon.项目下拉指示符,
				FontName = FontName.fontcustom,
				FontSize = 16,
				InputTransparent = true,
				HorizontalOptions =  LayoutOptions.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Text = ""
			};



			slTitle = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Padding =0,
				Children = { lbTitle, slTitleIndicator }
			};
			// cmdTitle is looked up at tap time, so with no TitleCommand a tap does nothing. e is
			// the recognizer's command parameter, which this code never sets.
			slTitle.GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command (e => {
					if (cmdTitle != null) {
						cmdTitle.Execute (e);
					}
				})
			});


			// Both side areas get the same fixed width, keeping the row symmetric around the
			// title.
			slLeft = new StackLayout {
				WidthRequest = UIConstants.Instance.Width_TitleBar_Button,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.Start,
				Children = { lbLeft }
			};
			slLeft.GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command (e => {
					if (cmdLeft != null) {
						cmdLeft.Execute (e);
					}
				})
			});

			slRight = new StackLayout {
				WidthRequest = UIConstants.Instance.Width_TitleBar_Button,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.End,
				Children = { lbRight }
			}; 
			slRight.GestureRecognizers.Add (new TapGestureRecognizer {
				Command = new Command (e => {
					if (cmdRight != null) {
						cmdRight.Execute (e);
					}
				})
			});

			// These lines rely on the recognizers added just above being each area's first. The
			// same instance is attached to the icon label, so a tap on the icon runs the same
			// handler as a tap on its area.
			lbLeft.GestureRecognizers.Add (slLeft.GestureRecognizers.First ());
			lbRight.GestureRecognizers.Add (slRight.GestureRecognizers.First ());


			// The area row sits on top and the splitter strip at the bottom, with zero spacing so
			// they touch.
			var content = new StackLayout {
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = UIConstants.Instance.Color_TitleBar_Background,
				Padding = 0,
				Spacing=0,
				Children = {
					new StackLayout {
						Orientation=StackOrientation.Horizontal,
						HorizontalOptions=LayoutOptions.FillAndExpand,
						VerticalOptions =LayoutOptions.FillAndExpand,
						Padding= new Thickness(UIConstants.Instance.Width_TitleBar_PaddingLeftRight,0,UIConstants.Instance.Width_TitleBar_PaddingLeftRight,0),
						Children={ 
							slLeft, slTitle, slRight}
					},
					new StackLayout{
						HeightRequest=UIConstants.Instance.Height_TitleBar_SplitterHeight,
						BackgroundColor=UIConstants.Instance.Color_TitleBar_Splitter,
						VerticalOptions=LayoutOptions.End,
						HorizontalOptions=LayoutOptions.FillAndExpand
					}
				}
			};

			this.HeightRequest = 44;
			this.Padding = Padding = 0;
			this.Content = content;
		} 

		/// <summary>
		/// 标题,必选
		/// </summary>
		/// <value>The title.</value>
		public string Title {
			set {
				lbTitle.Text = value;
			}
			get {
				return lbTitle.Text;
			}
		}

		/// <summary>
		/// 左侧区域,可选
		/// </summary>
		public View LeftView {

			// Replaces whatever the left area holds, including the default icon label. value must
			// not be null, because it is dereferenced before being added. It gets the area's
			// recognizer and is made input-transparent so taps behave as they do on the icon.
			// Afterwards LeftIcon and LeftFontName still change lbLeft, but lbLeft is no longer
			// shown.
			set {
				slLeft.Children.Clear ();
				value.VerticalOptions = LayoutOptions.CenterAndExpand;
				value.HorizontalOptions = LayoutOptions.Start;
				value.InputTransparent = true;
				value.GestureRecognizers.Add (slLeft.GestureRecognizers.First ());
				slLeft.Children.Add (value);
			}

			// Returns lbLeft until LeftView is set, then the assigned view; it returns null only
			// if the area is empty.
			get {
				if (slLeft.Children.Count > 0) {
					return slLeft.Children [0];
				}
				return null;
			}
		}

		/// <summary>
		/// 右侧区域,可选
		/// </summary>
		public View RightView {

			// Mirrors LeftView on the right side, aligned to the end.
			set {
				slRight.Children.Clear ();
				value.VerticalOptions = LayoutOptions.CenterAndExpand;
				value.HorizontalOptions = LayoutOptions.End;
				value.InputTransparent = true;
				value.GestureRecognizers.Add (slRight.GestureRecognizers.First ());
				slRight.Children.Add (value);
			}

			get {
				if (slRight.Children.Count > 0) {
					return slRight.Children [0];
				}
				return null;
			}
		}

		/// <summary>
		/// 左侧图标
		/// </summary>
		public AweIcon LeftIcon {
			set {
				lbLeft.Icon = value;
			}
			get {
				return lbLeft.Icon;
			}
		}

		/// <summary>
		/// 左侧图标的字库
		/// </summary>
		public FontName LeftFontName {
			set {
				lbLeft.FontName = value;
			}
			get {
				return lbLeft.FontName;
			}
		}

		/// <summary>
		/// 标题指示符
		/// </summary>
		/// <value>The indicator icon.</value>
		public AweIcon IndicatorIcon {
			// Write-only. The first set puts lbIndicator into the empty indicator area; clearing
			// first keeps it to a single child on later sets.
			set {
				lbIndicator.Icon = value;
				slTitleIndicator.Children.Clear ();
				slTitleIndicator.Children.Add (lbIndicator);
			}
		}

		/// <summary>
		/// 右侧图标
		/// </summary>
		public AweIcon RightIcon {
			set {
				lbRight.Icon = value;
			}
			get {
				return lbRight.Icon;
			}

		}

		/// <summary>
		/// 右侧图标的字库
		/// </summary>
		public FontName RightFontName {
			set {
				lbRight.FontName = value;
			}
			get {
				return lbRight.FontName;
			}
		}

		/// <summary>
		/// 左侧区域点击命令
		/// </summary>
		public Command LeftCommand {
			// Taps read this field when they happen, so null leaves left taps with no effect.
			set {
				cmdLeft = value;
			}
			get {
				return cmdLeft;
			}
		}

		/// <summary>
		/// 右侧区域点击命令
		/// </summary>
		public Command RightCommand {
			set {
				cmdRight = value;
			}
			get {
				return cmdRight;
			}
		}

		/// <summary>
		/// 标题区域点击命令
		/// </summary>
		public Command TitleCommand {
			set {
				cmdTitle = value;
			}
			get {
				return cmdTitle;
			}
		}

	}



}
