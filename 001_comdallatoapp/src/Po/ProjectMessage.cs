using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// A message shown in a project's message list, built from a sync record.
    /// </summary>
    public class ProjectMessage : IEntity
    {
        #region IEntity 成员

        public string GetPoName()
        {
            return "ProjectMessage";
        }
        #endregion
        /// <summary>
        /// 自动增量ID
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("id")]
        public int id { get; set; }

        /// <summary>
        /// 关联同步日志
        /// </summary>
        public long sync_log_id { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public long project_id { get; set; }

        /// <summary>
        /// 消息来源者userid
        /// </summary>
        public long from_user_id { get; set; }

        /// <summary>
        /// 来源人姓名
        /// </summary>
        public string from_user_name { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        public short type { get; set; }

        /// <summary>
        /// 关联对象Id，如项目Id
        /// </summary>
        public long outer_id { get; set; }

        /// <summary>
        /// 消息标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string body { get; set; }

        /// <summary>
        /// 筛选关键字，逗号分隔
        /// </summary>
        public string filter { get; set; }

        /// <summary>
        /// 消息发送时间（标准时间）
        /// </summary>
        public DateTime send_time { get; set; }

        /// <summary>
        /// 消息发送时间（格式化后的字符串）
        /// </summary>
        public string send_time_string { get; set; }

        /// <summary>
        /// 消息到本地时间
        /// </summary>
        public DateTime received_time { get; set; }

        /// <summary>
        /// 已读时间
        /// </summary>
        public DateTime read_time { get; set; }

        /// <summary>
        /// 已读状态，false未读，true已读
        /// </summary>
        public bool read_status { get; set; }

        /// <summary>
        /// 操作状态，false未操作，true已操作
        /// </summary>
        public bool op_status { get; set; }

        /// <summary>
        /// Set only on messages that should raise an alert when they are created.
        /// </summary>
        public bool isAlert { get; set; }

        /// <summary>
        /// 额外数据，json串，记录一切可以记录的临时数据，比如对于留言和回复消息，需要存储留言的编号，昵称等信息
        /// </summary>
        public string extra_data { get; set; }


        /// <summary>
        /// 是否删除
        /// </summary>
        public bool is_deleted { get; set; }

        /// <summary>
        /// 消息的一些临时转接数据，比如工程消息Notoce_New过程中的Notice缓存，避免反复查找
        /// </summary>
        public string transient_data { get; set; }
    }
}
