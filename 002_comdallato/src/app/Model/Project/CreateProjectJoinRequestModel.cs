namespace com.dallato.app.Model.Project
{
    /// <summary>
    /// 请求加入项目
    /// </summary>
    public class CreateProjectJoinRequestModel
    {
        /// <summary>
        /// 项目Id
        /// </summary>
        public long projectId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public long userId { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public long phoneNumber { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string userName { get; set; }
    }
}
