/*
 * Bindable data for a notice, its owner and its recipients, who are split into a confirmed list
 * and an unconfirmed list of users.
 */
using System;
using System.Collections.Generic;
using com.dallato.app.Po;
using com.dallato.app.Service;

namespace com.dallato.app.ViewModel.Notice
{
	public class NoticeInfoViewModel: BaseViewModel
	{
		public NoticeInfoViewModel ()
		{
		}

		public long Id { get; set;}
		public DateTime CreateTime{ get; set; }
		string title;
		/// <summary>
		/// Only Title raises a change notification, through SetField; the other properties set
		/// silently.
		/// </summary>
		public string Title
		{
			get { return title; }
			set { this.SetField(ref title, value); }
		}
		public string OwnerHeadImg{ get; set; }
		/// <summary>
		/// Recomputed from CreateTime on every read. The empty setter discards any value written by
		/// a binding.
		/// </summary>
		public string CreateTimeString
		{
			get{ return Utils.GetTimeFromNow (this.CreateTime);}
			set{ }
		}
		public string Attachment{ get; set; }
		public long OwnerId{ get; set; }
		public string Content{ get; set; }

		public List<NoticeUserViewModel> ConfirmedList{ get; set; }
		public List<NoticeUserViewModel> UnconfirmedList{ get; set; }
	}

	public class NoticeUserViewModel
	{
		public long Id { get; set; }
		public string HeadImg{ get; set; }
		public long UserId{ get; set; }
		public bool Confirmed{ get; set; }
		public string Name{ get; set; }
		public long PhoneNum{ get; set; }
	}
}
