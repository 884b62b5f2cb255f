using System;
using System.Globalization;
using com.dallato.app.Po;
using com.dallato.app.Service;

namespace com.dallato.app.ViewModel.Notice
{
	/// <summary>
	/// Wraps a NoticeInfo and writes the delivery-channel and send-time choices straight into it,
	/// so edits are visible to anyone holding the same object.
	/// </summary>
	public class SendNoticeViewModel: BaseViewModel
	{
		NoticeInfo poNi;
		public SendNoticeViewModel (NoticeInfo po)
		{
			poNi = po;
		}

		public bool IsSendByWechat
		{
			get{ return poNi.is_send_by_wechat; }
			set{ poNi.is_send_by_wechat = value;
				OnPropertyChanged ("IsSendByWechat"); }
		}
		public bool IsSendByPhonechat
		{
			get{ return poNi.is_send_by_phone; }
			set{ poNi.is_send_by_phone = value; OnPropertyChanged ("IsSendByPhonechat"); }
		}
		public bool IsSendByAppchat
		{
			get{ return poNi.is_send_by_app; }
			set{ poNi.is_send_by_app = value; OnPropertyChanged ("IsSendByAppchat"); }
		}
		public bool IsSendNow
		{
			get{ return poNi.is_send_now; }
		}
		public DateTime SendTime
		{
			get{ return poNi.send_time; }
		}

		/// <summary>
		/// 格式：立即发送，或2014年12月2日 15时30分
		/// </summary>
		/// <value>The type of the send.</value>
		public string SendType
		{
			get{
				if (poNi.is_send_now)
					return "立即发送";
				return string.Format ("{0}年{1}月{2}日 {3}时{4}分", poNi.send_time.Year, poNi.send_time.Month, poNi.send_time.Day, poNi.send_time.Hour, poNi.send_time.Minute);
			}
			// "立即发送" marks the notice for immediate sending and resets send_time to 1970-1-1; any
			// other text is read in the getter's format, e.g. "2014年12月2日 15时30分", or else must
			// be a date string that DateTime.Parse accepts, otherwise it throws.
			set{
				if (value == "立即发送")
				{
					poNi.is_send_now = true;
					poNi.send_time = DateTime.Parse ("1970-1-1");
				} else {
					poNi.is_send_now = false;
					poNi.send_time = DateTime.TryParseExact (value, "yyyy年M月d日 H时m分", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time) ? time : DateTime.Parse (value);
				}
				OnPropertyChanged ("SendType");
			}
		}

	}
}
