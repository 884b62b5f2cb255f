using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// Work or project history entry, held in user_intro_info.user_jobs. It is a free-text record,
    /// not a link to project_info.
    /// </summary>
    public class user_jobs
    {
        /// <summary>
        /// Key of the entry; a user can have several.
        /// </summary>
        public long id { get; set; }
        public long user_id { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string project_name { get; set; }

        /// <summary>
        /// 项目中的职位
        /// </summary>
        public string project_position { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime startTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime endTime { get; set; }

        /// <summary>
        /// 项目介绍
        /// </summary>
        public string introduction { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public byte status { get; set; }
    }
}
