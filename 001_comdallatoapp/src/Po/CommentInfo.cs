using SQLite;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 留言信息
    /// </summary>
    public class CommentInfo:IEntity
    {
        #region IEntity 成员

        /// <summary>
        /// The entity name is a fixed literal, so renaming the class does not change it.
        /// </summary>
        public string GetPoName()
        {
             return "CommentInfo";
        }

        #endregion

        /// <summary>
        /// 主键
        /// </summary>
        [PrimaryKey]
        public long id { get; set; }

        /// <summary>
        /// 外键
        /// </summary>
        public long outer_id { get; set; }

        /// <summary>
        /// 外键类型
        /// </summary>
        public short outer_type { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 发送人id
        /// </summary>
        public long from_userId { get; set; }

        /// <summary>
        /// 接收人id
        /// </summary>
        public long to_userid { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public string send_time { get; set; }

        /// <summary>
        /// 留言状态
        /// </summary>
        public short status { get; set; }

        /// <summary>
        /// 发送人姓名
        /// </summary>
        public string from_username { get; set; }

        /// <summary>
        /// 接收人姓名
        /// </summary>
        public string to_username { get; set; }

    }
}
