/*
 * A page whose editor holds the current introduction; the right title-bar button raises
 * OnUserDescFinish with the edited text, if anyone subscribed, and then pops the page, while the
 * left button pops without raising it.
 */
using System;
using Xamarin.Forms;

namespace com.dallato.app
{
	/// <summary>
	/// Edits the personal introduction; 完成 hands the text back through OnUserDescFinish.
	/// </summary>
	public class UserDescPage : ContentPage
	{
		public class UserDescEditEventArgs : EventArgs
		{
			public string Desc { get; set; }
		}

		public event EventHandler OnUserDescFinish;

		public UserDescPage (string introduction)
		{
			NavigationPage.SetHasNavigationBar (this, false);
			var txtDesc = new Editor { BackgroundColor = Color.White, HeightRequest = 200, Text = introduction };
			var titlebar = HybridPageExtention.CreateTitleBar ("个人简介", "返回", "完成");
			titlebar.LeftCommand = new Command (() => AppHelper.PopPage (this));
			titlebar.RightCommand = new Command (() => {
				// Raised before the pop, with this page as sender.
				if (OnUserDescFinish != null)
					OnUserDescFinish.Invoke (this, new UserDescEditEventArgs { Desc = txtDesc.Text });
				AppHelper.PopPage (this);
			});
			Content = new StackLayout { Children = { titlebar, txtDesc } };
		}
	}
}
