using System.Collections.Generic;

namespace com.dallato.app.ViewModel.Project
{
	/// <summary>
	/// A group within a project and the members listed under it.
	/// </summary>
	public class ProjectGroupViewModel
	{
		/// <summary>
		/// 组ID
		/// </summary>
		/// <value>The groupid.</value>
		public long groupid{ get; set; }
		/// <summary>
		/// 组名
		/// </summary>
		/// <value>The name of the group.</value>
		public string groupName{ get; set; }
		/// <summary>
		/// 组成员数
		/// </summary>
		/// <value>The member count.</value>
		public int memberCount{ get; set; }
		/// <summary>
		/// 组成员
		/// </summary>
		public List<ProjectMemberViewModel> userlist{ get; set; }
		/// <summary>
		/// userlist starts empty rather than null, so callers can add or iterate without a null
		/// check.
		/// </summary>
		public ProjectGroupViewModel()
		{
			userlist =new List<ProjectMemberViewModel> ();
		}
	}


	/// <summary>
	/// 当前用户参与的项目信息
	/// </summary>
	public class ProjectInfoViewModel
	{
		public string name{ get; set; }
		public long id{ get; set; }
		public long icon_id{ get; set; }
		public int member_count{ get; set; }
		/// <summary>
		/// 当前用户是否有管理员权限
		/// </summary>
		/// <value>The isadmin.</value>
		public bool isadmin{get;set;}

		public int new_message_count{ get; set; }
	}

	/// <summary>
	/// 项目成员信息
	/// </summary>
	public class ProjectMemberViewModel{
		public long id{ get; set; }
		public long groupid{ get; set; }
		public string img{ get; set; }
		public string name{ get; set; }
		public string tag{ get; set; }
		/// <summary>
		/// The phone number is held as a number, so leading zeros or a plus sign cannot be kept.
		/// </summary>
		public long phone{ get; set; }
		public long user_id{ get; set; }
		/// <summary>
		/// canCall is a byte flag, not a bool.
		/// </summary>
		public byte canCall{ get; set; }
		/// <summary>
		/// 是否是负责人
		/// </summary>
		/// <value><c>true</c> if ismanager; otherwise, <c>false</c>.</value>
		public bool isManager{ get; set; }
		public bool isAdmin{ get; set; }
		public bool isHidePhone{ get; set; }
		public bool isActive{ get; set; }
		/// <summary>
		/// 负责人的ID
		/// </summary>
		/// <value>The admin userid.</value>
		public long admin_userid{ get; set; }
	}

}
