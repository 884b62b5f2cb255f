using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// 黑名单
    /// </summary>
    public class user_blackname
    {
        /// <summary>
        /// One row per blocked user for each owner.
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 拥有人
        /// </summary>
        public long owner_user_id { get; set; }

        /// <summary>
        /// 黑名单用户
        /// </summary>
        public long black_user_id { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }
    }
}
