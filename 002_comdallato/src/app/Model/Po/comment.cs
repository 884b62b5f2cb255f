/*
 * Comment record with sender, receiver, send time and a byte-backed status where 1 means normal
 * and 0 means deleted.
 */
using System;
namespace com.dallato.app.Model.Po
{
    public class comment
    {
        public long id { get; set; }
        public long outer_id { get; set; }
        public short outer_type { get; set; }
        public string content { get; set; }
        public long from_userId { get; set; }
        public long to_userid { get; set; }
        public DateTime send_time { get; set; }
        /// <summary>
        /// A new instance starts as 删除, because 0 is the enum default, until status is set.
        /// </summary>
        public CommentStatus status { get; set; }
    }

    public enum CommentStatus : byte
    {
        /// <summary>
        /// 正常
        /// </summary>
        正常 = 1,

        /// <summary>
        /// 已删除
        /// </summary>
        删除 = 0
    }
}
