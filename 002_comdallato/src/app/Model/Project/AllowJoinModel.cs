namespace com.dallato.app.Model.Project
{
    /// <summary>
    /// 同意加入
    /// </summary>
    public class AllowJoinModel
    {
        /// <summary>
        /// 操作同意人
        /// </summary>
        public long agree_user_id { get; set; }
        /// <summary>
        /// 请求加入Id
        /// </summary>
        public long join_request_id { get; set; }
        /// <summary>
        /// 本项目中的我的姓名，对应project_member.name
        /// </summary>
        public string personName { get; set; }

        /// <summary>
        /// 本项目中我的职位，对应project_member.job_ids
        /// </summary>
        public string job_ids { get; set; }

        /// <summary>
        /// 本项目中我的职位自定义称呼，对应project_member.job_custom_titles
        /// </summary>
        public string job_titles { get; set; }
    }
}
