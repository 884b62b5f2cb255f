using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// One-directional link from owner to friend, so a mutual friendship needs two rows.
    /// </summary>
    public class user_friendship
    {
        /// <summary>
        /// Key of the link row.
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 属主
        /// </summary>
        public long owner_user_id { get; set; }

        /// <summary>
        /// 朋友
        /// </summary>
        public long friend_user_id { get; set; }

        /// <summary>
        /// 标星通讯录
        /// </summary>
        public bool is_mark { get; set; }

        /// <summary>
        /// 置顶
        /// </summary>
        public bool is_top { get; set; }

        /// <summary>
        /// 黑名单
        /// </summary>
        public bool is_blackname { get; set; }

        /// <summary>
        /// 备注名
        /// </summary>
        public string remark_name { get; set; }

        /// <summary>
        /// 1.项目 2.电话会议 3.会议通知 4.代办通知 5.推广 6名片 7添加好友 8.好友请求 9.设置昵称
        /// </summary>
        public byte friend_source { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime modify_time { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public byte status { get; set; }
    }
}
