using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 加入项目请求
    /// </summary>
    public class ProjectJoinRequest:IEntity
    {
        #region IEntity 成员

        public string GetPoName()
        {
            return "ProjectJoinRequest";
        }

        #endregion
        /// <summary>
        /// 主键
        /// </summary>
        [PrimaryKey]
        public long id { get; set; }

        /// <summary>
        /// 申请加入的项目ID
        /// </summary>
        public long project_id { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string person_name { get; set; }

        /// <summary>
        /// 申请人手机
        /// </summary>
        public long phoneNumber { get; set; }

        /// <summary>
        /// 申请人角色IDs，逗号分隔
        /// </summary>
        public string job_title_ids { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTime request_time { get; set; }

        /// <summary>
        /// 同意时间
        /// </summary>
        public DateTime agree_time { get; set; }

        /// <summary>
        /// 是否已经同意，
        /// </summary>
        public bool is_agree { get; set; }

        /// <summary>
        /// 同意人的ID
        /// </summary>
        public long agree_user_id { get; set; }

        /// <summary>
        /// 附言
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 0 申请中，1正常 3拒绝，4过期超时 5 失败
        /// </summary>
        public byte status { get; set; }

        /// <summary>
        /// Userid
        /// </summary>
        public long userid { get; set; }
    }
}
