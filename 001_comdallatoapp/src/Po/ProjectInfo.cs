/*
 * Persisted record of a project, kept as a SQLite table row and identified to the rest of the app
 * through IEntity.GetPoName.
 */
using System;
using SQLite;

namespace com.dallato.app.Po
{
    public class ProjectInfo : IEntity
    {
        #region IEntity 成员

        /// <summary>
        /// Returns the fixed name this entity reports through IEntity, equal to the class name.
        /// </summary>
        public string GetPoName()
        {
            return "ProjectInfo";
        }

        #endregion

        #region IEntity 成员

        /// <summary>
        /// Primary key without AutoIncrement, so each row keeps the id it was given instead of one
        /// SQLite assigns.
        /// </summary>
        [PrimaryKey]
        public long id { get; set; }

        public Guid guid { get; set; }

        public string name { get; set; }

        public string descscription { get; set; }

        public long owner_id { get; set; }

        public DateTime create_time { get; set; }

        public long qrcode_img_id { get; set; }

        public long icon_id { get; set; }

        public string img_ids { get; set; }

        public DateTime update_time { get; set; }
        public byte status { get; set; }

        public int member_count { get; set; }

        public DateTime last_visit_time { get; set; }

        public string qr_url { get; set; }
        #endregion
    }
}
