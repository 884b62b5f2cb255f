using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// Starts at 1; user_edu.education stores these as a raw byte.
    /// </summary>
    public enum EducationStatus : byte
    {
        高中及以下 = 1,

        专科 = 2,

        本科 = 3,

        硕士=4,

        博士 = 5,

        博士后 = 6
    }

    /// <summary>
    /// Education entry for a user, held in user_intro_info.user_edu.
    /// </summary>
    public class user_edu
    {
        /// <summary>
        /// Key of the entry; a user can have several.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public long user_id { get; set; }

        /// <summary>
        /// 学校
        /// </summary>
        public string school { get; set; }

        /// <summary>
        /// 专业
        /// </summary>
        public string major { get; set; }

        /// <summary>
        /// 学历
        /// </summary>
        public byte education { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime startTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime endTime { get; set; }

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
