using System;
using Xamarin.Forms;

namespace com.dallato.app
{
	/// <summary>
	/// Picks when a notice goes out: "立即发送" or a time typed as yyyy-MM-dd HH:mm; 确定 hands it
	/// back through OnSendTimeFinish.
	/// </summary>
	public class SendRetimePage : ContentPage
	{
		public class SendTimeEventArges : EventArgs
		{
			public string sendTime { get; set; }
		}

		public event EventHandler OnSendTimeFinish;

		public SendRetimePage (string initdata)
		{
			NavigationPage.SetHasNavigationBar (this, false);
			var txtTime = new Entry { Text = initdata, Placeholder = "yyyy-MM-dd HH:mm" };
			var btnNow = new Button { Text = "立即发送", Command = new Command (() => txtTime.Text = "立即发送") };
			var titlebar = HybridPageExtention.CreateTitleBar ("发送时间", "取消", "确定");
			titlebar.LeftCommand = new Command (() => AppHelper.PopPage (this));
			titlebar.RightCommand = new Command (() => {
				if (OnSendTimeFinish != null)
					OnSendTimeFinish.Invoke (this, new SendTimeEventArges { sendTime = txtTime.Text });
				AppHelper.PopPage (this);
			});
			Content = new StackLayout { Children = { titlebar, txtTime, btnNow } };
		}
	}
}
