namespace com.dallato.app.Model.Project
{
    /// <summary>
    /// 发送项目成员邀请
    /// </summary>
    public class CreateProjectMemberModel
    {
        /// <summary>
        /// 项目Id
        /// </summary>
        public long projectId { get; set; }

        /// <summary>
        /// Id of the project admin sending the invite, kept apart from the invitee whose phone
        /// number and name follow.
        /// </summary>
        public long adminUserId { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public long phoneNumber { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string memberName { get; set; }

        /// <summary>
        /// 职位Ids  1001,1005
        /// </summary>
        public string jobIds { get; set; }

        /// <summary>
        /// 职位自定义称呼 十八,韭菜
        /// </summary>
        public string job_custom_titles { get; set; }
    }
}
