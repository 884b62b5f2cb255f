/*
 * Shows toasts, modal views and a main menu over the app's root grid, all through one shared panel
 * on a single instance. Each show method fills the panel, adds it to a grid and fades the content
 * in. _lastGrid records that grid so HideModal can clear the panel and remove it from the same
 * place. A tap on the panel, or the toast timer, calls HideModal, which raises OnHideModal before
 * tearing down.
 */
using System;
using System.Collections.Generic;
using Acr.UserDialogs;
using com.dallato.app.Pages;
using Xamarin.Forms;

namespace com.dallato.app.Service
{
	/// <summary>
	/// UI展示服务
	/// </summary>
	public class AlertService
	{
		/// <summary>
		/// Shared by every show method. ShowToast and ShowMainMenu clear it first, while ShowModal
		/// adds to whatever it already holds.
		/// </summary>
		StackLayout rootPanel;
		Grid _lastGrid;
		bool _menuIsShow;
		public event EventHandler OnHideModal;
		AlertService()
		{
			rootPanel=new StackLayout{ 
				Orientation=StackOrientation.Horizontal,
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				Padding=new Thickness(5, 5, 5, 5),
				Spacing=0
			};
			// A tap anywhere on the panel, padding included, dismisses it.
			rootPanel.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					Command = new Command(()=>{
						HideModal();
					})
				});
		}
			
		static AlertService instance = new AlertService();
		public static AlertService Instance{ get{ return instance; } }

		public Grid RootGrid
		{
			get{ return HomePage.GetRootGrid (); }
		}
		public bool MenuIsShow
		{
			get{ return _menuIsShow; }
			set{ _menuIsShow = value; }
		}

		/// <summary>
		/// The delay starts only after the 0.7 fade-in ends, so a default toast stays about 3000 ms
		/// plus the fade times.
		/// </summary>
		public async void ShowToast(string message, double milliseconds = 3000)
		{
			rootPanel.BackgroundColor = Color.Transparent;
			this.rootPanel.Children.Clear ();
			var txt = new Label {TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand, Text = message };
			var slText = new StackLayout{
				VerticalOptions=LayoutOptions.End,Padding=new Thickness(10,5,10,7),
				HorizontalOptions=LayoutOptions.CenterAndExpand,
				BackgroundColor=Color.Black,Opacity=0,
				Children ={ txt }
			};

			rootPanel.Children.Add (new StackLayout{ 
				Orientation=StackOrientation.Horizontal,
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.EndAndExpand,
				Padding=new Thickness(0,0,0,70),
				Spacing=0,
				Children ={slText }
			});
			RootGrid.Children.Add (rootPanel);
			// _lastGrid is assigned before the fade-in, so a HideModal call made during the fade
			// removes the panel from this grid.
			_lastGrid = RootGrid;
			await slText.FadeTo (0.7);
			// Returning false makes the timer fire only once, and the fade-out is posted to the
			// main thread.
			Device.StartTimer(TimeSpan.FromMilliseconds(milliseconds), () => 
				{
					Device.BeginInvokeOnMainThread(async () => 
						{
							await slText.FadeTo (0);
							// Only the toast is hidden: a modal or menu shown since then stays.
							if (rootPanel.Children.Count == 1 && rootPanel.Children[0] == slText.Parent)
								HideModal ();
						});
					return false;
				});
		}

		/// <summary>
		/// Shows the modal window。
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="grid">Grid.</param>
		public async void ShowModal(View view,Grid grid=null)
		{
			view.HorizontalOptions = LayoutOptions.EndAndExpand;
			view.VerticalOptions = LayoutOptions.StartAndExpand;
			rootPanel.BackgroundColor = Color.White;
			// A zero-length fade hides the view before it is added, so it fades in to 0.9 instead
			// of appearing at once.
			await view.FadeTo (0, 0);
			rootPanel.Children.Add (view);
			// A null grid falls back to the root grid.
			_lastGrid = grid;
			if (grid == null)
				_lastGrid = RootGrid;
			_lastGrid.Children.Add (rootPanel);
			await view.FadeTo (0.9);
		}

		public async void ShowMainMenu(View menuView)
		{
			rootPanel.BackgroundColor = Color.Transparent;
			this.rootPanel.Children.Clear ();
			await menuView.FadeTo (0, 0);
			rootPanel.Children.Add (menuView);
			RootGrid.Children.Add (rootPanel);
			_lastGrid = RootGrid;
			await menuView.FadeTo (0.9);
			// Set only after the fade-in completes; HideModal clears it.
			_menuIsShow = true;
		}

		public void HideModal()
		{
			// Listeners run before the panel is cleared, so they still see the shown content.
			if (OnHideModal != null)
				OnHideModal (this, EventArgs.Empty);
			if(this.RootGrid!=null&&rootPanel!=null)
			{
				this.rootPanel.Children.Clear ();
				_lastGrid.Children.Remove (rootPanel);
				_menuIsShow = false;
			}
		}
	}
}
