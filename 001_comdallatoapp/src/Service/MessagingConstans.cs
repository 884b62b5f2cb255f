/*
 * Collects the string names of app messages in one place, grouped by the area that raises them:
 * user, project, WeChat and project messages. A message is matched by its exact name, so senders
 * and receivers should both refer to these constants rather than repeat the strings.
 */
using Xamarin.Forms;

namespace com.dallato.app.Service
{
	public class MessagingConstans
	{
		public const string Message_UserService_UserChanged = "user_changed";

		public const string Message_ProjectService_Current_Changed = "Project_Current_Changed";
		public const string Message_ProjectService_ProjectInfoChanged = "project_info_changed";
		public const string Message_ProjectService_ProjectInfoDeleted = "project_info_deleted";
		public const string Message_ProjectService_ProjectMemberChanged = "project_member_changed";
		public const string Message_ProjectService_ProjectJoinRequestChanged = "project_join_request_changed";


		public const string Message_Wechat_Auth_Success = "wechat_auth_success";
		public const string Message_Wechat_SendMessage_Success = "wechat_sendmessage_success";

		public const string Message_ProjectMessageService_Update = "project_message_update";
		public const string Message_ProjectMessageService_New = "project_message_new";
		public const string Message_ProjectMessageService_Delete = "project_message_delete";

		
	}
}
