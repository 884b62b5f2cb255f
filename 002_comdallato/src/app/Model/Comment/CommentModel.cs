/*
 * Has the same fields as the comment record, plus a userName, and keeps status as a plain short
 * instead of an enum.
 */
using System;
namespace com.dallato.app.Model.Comment
{
    public class CommentModel
    {
        public long id { get; set; }
        public long outer_id { get; set; }
        public short outer_type { get; set; }
        public string content { get; set; }
        public long from_userId { get; set; }
        public long to_userid { get; set; }
        public DateTime send_time { get; set; }
        /// <summary>
        /// A plain short here, while comment.status uses the byte-backed CommentStatus enum.
        /// </summary>
        public short status { get; set; }
        public string userName { get; set; }
    }
}
