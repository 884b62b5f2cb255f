/*
 * Shows one tappable row of a form: a title on the left; a value (text or a custom view) and a ">"
 * marker on the right; a splitter below; and an optional extra view under that. A tap anywhere on
 * the root stack raises OnClick. Displayed text comes either from Value directly or from a binding
 * through ValueProperty.
 */
using System;
using Xamarin.Forms;

namespace com.dallato.app
{
	public class UserInfoTextEditor : ContentView
	{
		Label lbValue;
		Label lbTitle;
		Label lbIndicator;
		StackLayout slValue;
		StackLayout slExtentions;
		DallatoStackLayout root;
		public event EventHandler OnClick;

		/// <summary>
		/// Binding changes reach the label only through the changed callback, which calls the Value
		/// setter. Value reads and writes lbValue.Text rather than the property store, so assigning
		/// Value directly leaves the stored property value unchanged.
		/// </summary>
		public static readonly BindableProperty ValueProperty =BindableProperty.Create<UserInfoTextEditor, string>(editor =>editor.Value,"",
			BindingMode.OneWay,null,(bindable, oldValue, newValue) => {((UserInfoTextEditor)bindable).Value = newValue;});

		public UserInfoTextEditor()
		{
			lbTitle= new Label{TextColor=UIConstants.Instance.Color_PersonEditor_Value,VerticalOptions=LayoutOptions.CenterAndExpand,HorizontalOptions=LayoutOptions.StartAndExpand,FontSize=16};
			lbValue= new Label{TextColor=UIConstants.Instance.Color_PersonEditor_Value,VerticalOptions=LayoutOptions.CenterAndExpand,HorizontalOptions=LayoutOptions.End,FontSize=16};
			slValue =new StackLayout{VerticalOptions=LayoutOptions.CenterAndExpand, HorizontalOptions=LayoutOptions.End,Children={lbValue}};
			lbIndicator = new Label{TextColor=UIConstants.Instance.Color_PersonEditor_Value,VerticalOptions=LayoutOptions.CenterAndExpand,HorizontalOptions=LayoutOptions.End,Text=">",FontSize=30};
			slExtentions =new StackLayout{ HorizontalOptions=LayoutOptions.FillAndExpand,Padding=0};
			// The root sets only the left and top inset; the right and bottom inset sit on the
			// inner row, so the splitter reaches the right edge.
			root = new DallatoStackLayout { 
				Orientation = StackOrientation.Vertical,
				HorizontalOptions=LayoutOptions.FillAndExpand,
				BackgroundColor=UIConstants.Instance.Color_PersonEditor_Background,
				Spacing=0,
				Padding=new Thickness(UIConstants.Instance.Width_PersonEditor_Padding_Left,UIConstants.Instance.Height_PersonEditor_Padding_Top,0,0),
				Children={
					new StackLayout{
						Orientation=StackOrientation.Horizontal,
						HorizontalOptions=LayoutOptions.FillAndExpand,
						Padding=new Thickness(0,0,UIConstants.Instance.Width_PersonEditor_Padding_Right,UIConstants.Instance.Height_PersonEditor_Padding_Bottom),
						Children={lbTitle,slValue,lbIndicator}
					},
					new StackLayout{
						HeightRequest=UIConstants.Instance.Height_PersonEditor_SplitterHeight,
						BackgroundColor=UIConstants.Color_Splitter,
						HorizontalOptions=LayoutOptions.FillAndExpand
					},
					slExtentions
				}
			};
			this.Content = root;
			// OnClick is raised with this editor as sender; with no subscribers a tap does
			// nothing.
			root.GestureRecognizers.Add(new TapGestureRecognizer{Command=new Command(()=>{
					if(OnClick!=null)
						OnClick(this,new EventArgs());
				})
			});
		}

		public string Title{
			set{lbTitle.Text=value;}
			get{return lbTitle.Text;}
		}

		public double PaddingLeft{
			set{
				// Thickness is a value type, so the padding is rebuilt with only Left changed.
				this.root.Padding=new Thickness{Bottom=root.Padding.Bottom,Left=value,Right=root.Padding.Right,Top=root.Padding.Top};
			}
			get{
				return root.Padding.Left;
			}
		}

		public string Value{
			set{	lbValue.Text=value;}
			get{return lbValue.Text;}
		}

		public View CustomValueView{
			set{
				// Replaces lbValue, so afterwards Value still updates a label that is no longer
				// shown.
				slValue.Children.Clear ();
				slValue.Children.Add (value);
			}
			get{
				if(slValue.Children.Count>0)
					return slValue.Children[0];
				return null;
			}
		}

		public View ExtentionView{
			set{
				// The area has zero padding until an extension view is set, then gets a 5,10,5,5
				// inset.
				this.slExtentions.Padding=new Thickness(5,10,5,5);
				slExtentions.Children.Clear ();
				slExtentions.Children.Add (value);
			}
			get{
				if(slExtentions.Children.Count>0)
					return slExtentions.Children[0];
				return null;
			}
		}
	}
}
