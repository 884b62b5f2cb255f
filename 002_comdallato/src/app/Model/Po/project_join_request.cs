using System;
using System.Collections.Generic;
using System.Linq;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// 项目加入申请表
    /// </summary>
    public class project_join_request
    {
        /// <summary>
        /// Referenced by AllowJoinModel.join_request_id.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 所属与项目
        /// </summary>
        public long project_id { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string person_name { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public long phoneNumber { get; set; }

        /// <summary>
        /// 职位信息,,,1001,1999,...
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
        /// 同意
        /// </summary>
        public bool is_agree { get; set; }

        /// <summary>
        /// 同意人
        /// </summary>
        public long agree_user_id { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 申请人
        /// </summary>
        public long userid { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public byte status { get; set; }

        /// <summary>
        /// 获取职位字段
        /// </summary>
        /// <returns></returns>
        public List<long> GetJobIds()
        {
            // Null or empty input gives an empty list, never null.
            if (string.IsNullOrEmpty(job_title_ids))
                return new List<long>();
            // Empty entries are dropped, so ",,,1001,1999" gives [1001, 1999]. Any non-numeric
            // entry makes long.Parse throw FormatException.
            return job_title_ids.Split(",".ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries).Select(j => long.Parse(j)).ToList();
        }

    }
}
