/*
 * Local SQLite row for one sync log entry, holding its receiving user, main and sub category, the
 * main and sub object ids it refers to, its creation time and its status.
 */
using System;
using SQLite;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 同步日志
    /// </summary>
    public class SyncLog : IEntity
    {
        #region IEntity 成员

        public string GetPoName()
        {
            return "SyncLog";
        }


        #endregion

        [PrimaryKey]
        public long id { get; set; }

        public long receiver_user_id { get; set; }

        public short main_category { get; set; }

        public short sub_category { get; set; }

        public long main_object_id { get; set; }

        public long sub_object_id { get; set; }

        public DateTime create_time { get; set; }

        public byte status { get; set; }
    }
}
