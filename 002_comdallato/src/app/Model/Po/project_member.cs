using System;
using System.Collections.Generic;
using System.Linq;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// 项目成员状态
    /// </summary>
    public enum ProjectMemberStatus : byte
    {
        /// <summary>
        /// 项目中无效
        /// </summary>
        删除 = 0,
        /// <summary>
        /// 激活
        /// </summary>
        激活 = 1
    }

    /// <summary>
    /// 项目中角色
    /// </summary>
    public enum ProjectMemberRole : byte
    {
        /// <summary>
        /// Role 0 is the default for a new member.
        /// </summary>
        普通用户 = 0,
        管理员 = 1
    }

    /// <summary>
    /// 项目联络表
    /// </summary>
    public class project_member
    {
        /// <summary>
        /// Row linking a user to a project, with that member's name, phone and jobs.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 所属项目
        /// </summary>
        public long project_id { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public long user_id { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public long phone_num { get; set; }

        /// <summary>
        /// 项目中的职位，1001,1002
        /// </summary>
        public string job_ids { get; set; }

        /// <summary>
        /// 项目中的职位自定义称呼 技术顾问，高级技术总监
        /// </summary>
        public string job_custom_titles { get; set; }

        /// <summary>
        /// 角色
        /// </summary>
        public ProjectMemberRole role { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 项目成员更新时间
        /// 更新这个时间将带动项目成员和项目信息的同步更新
        /// </summary>
        public DateTime update_time { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public ProjectMemberStatus status { get; set; }

        /// <summary>
        /// 是否管理员
        /// </summary>
        public bool is_manager { get; set; }

        /// <summary>
        /// 是否隐藏电话
        /// </summary>
        public bool hide_phone_num { get; set; }

        /// <summary>
        /// 项目管理员Id
        /// </summary>
        public long admin_userid { get; set; }

        /// <summary>
        /// Parses job_ids, for example "1001,1002" into [1001, 1002].
        /// </summary>
        public List<long> GetJobIds()
        {
            // Null or empty input gives an empty list.
            if (string.IsNullOrEmpty(job_ids))
                return new List<long>();
            // Empty entries between commas are skipped; a non-numeric entry throws
            // FormatException.
            return job_ids.Split(",".ToCharArray(),
                StringSplitOptions.RemoveEmptyEntries).Select(j => long.Parse(j)).ToList();
        }
    }
}
