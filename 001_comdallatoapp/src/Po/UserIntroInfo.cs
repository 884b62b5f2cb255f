/*
 * Persists the user's own detailed profile as a SQLite row keyed by user_id. It holds name, icon
 * and QR card ids, area codes, education and job fields, and display flags.
 */
using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 用户自己的详细信息
    /// </summary>
    public class UserIntroInfo : IEntity
    {
        #region IEntity 成员

        /// <summary>
        /// Returns the fixed name this entity reports through IEntity.
        /// </summary>
        public string GetPoName()
        {
           return "UserIntroInfo";
        }

        #endregion

        #region IEntity 成员

        /// <summary>
        /// user_id itself is the primary key, so there is at most one row per user and no separate
        /// id column.
        /// </summary>
        [PrimaryKey]
        public long user_id { get; set; }

        public string name { get; set; }

        /// <summary>
        /// 头像ID
        /// </summary>
        public long icon_id { get; set; }

        /// <summary>
        /// 二维码名片ID
        /// </summary>
        public long qrcode_pic_id { get; set; }

        public string nickname { get; set; }

        public byte sex { get; set; }

        public DateTime birthday { get; set; }

        /// <summary>
        /// The four area fields are stored as integer codes, not as names.
        /// </summary>
        public int area_country { get; set; }

        public int area_province { get; set; }

        public int area_city { get; set; }

        public int area_district { get; set; }

        public string area_address { get; set; }

        public string edu_info { get; set; }

        public string job_title_ids { get; set; }

        public string job_custom_title { get; set; }

        public string introduction { get; set; }

        public string user_edu { get; set; }

        public string user_jobs { get; set; }

        public bool is_manager { get; set; }

        public byte hide_phone_num { get; set; }


        public DateTime update_time { get; set; }

        public string qr_url { get; set; }

        #endregion
    }
}
