/*
 * Runs the education-history HTML page for one user id. LoadData reads that user's intro,
 * deserializes its user_edu text into a list of entries and sends the list to the page as
 * "loaddata". Adding or editing opens ChangeUserEdu, with entry id 0 for a new record, and closing
 * that page reloads the list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using com.dallato.app.Model.Po;
using com.dallato.app.Service;
using com.dallato.app.Po;

namespace com.dallato.app.Pages.My
{
	public class MyUserEdu : HybridPageExtention
	{
		long user_id = 0;
		/// <summary>
		/// Set only by LoadData. AddUserEduAction reads it, so adding needs a completed load.
		/// </summary>
		UserIntroInfo info;
		public MyUserEdu (long userid):base(CreateTitleBar("教育经历","返回",""))
		{
			user_id = userid;
		}
		protected override string HtmlPageFilename {
			get {
				return "education.html";
			}	
		}

		public override void RegisterExtentions ()
		{
			RegisterCallback ("add_useredu", this.AddUserEduAction);
			RegisterCallback ("edit_useredu" , this.EditUserEduAction);	
		
		}

		public Action<String> AddUserEduAction {
			get {
				return async (data) =>
				{
					// Caps the list at 20 entries, and a null list counts as empty.
					var eduinfo = Deserialize<List<user_edu>>(info.user_edu);
					if(eduinfo!=null && eduinfo.Count>=20)
					{
						await Page.DisplayAlert("提示","教育经历最多只能添加20条","确定");
						return;
					}

					var uec = new ChangeUserEdu (user_id,0);
					uec.OnClose += (s, e) => {
						LoadData ();
					};
					AppHelper.PushPage (uec.Page,false);
				};
			}
		}
		public Action<String> EditUserEduAction {
			get {
				return  (data) =>
				{
					// The data must be a numeric entry id, because Int64.Parse throws otherwise.
					var id = Int64.Parse(data);
					var uec = new ChangeUserEdu (user_id,id);
					uec.OnClose += (s, e) => {
						LoadData ();
					};
					AppHelper.PushPage (uec.Page,false);
				};
			}
		}


		public async void LoadData()
		{
			info = await  UserService.Instance.GetUserIntro(user_id);
			var eduinfo = Deserialize<List<user_edu>>(info.user_edu);
			CallbackFunction("loaddata",eduinfo);
		}
		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			LoadData ();
		}
	}
}
