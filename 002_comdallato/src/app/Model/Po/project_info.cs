using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// Same values as SysUserStatus, but stored as a byte.
    /// </summary>
    public enum ProjectStatus : byte
    {
        激活 = 1,
        审核 = 2,
        锁定 = 3,
        删除 = 4
    }

    /// <summary>
    /// Project record. create_time and update_time drive sync.
    /// </summary>
    public class project_info
    {
        /// <summary>
        /// Numeric key. guid is a second, global identifier for the same project.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// The default Guid is all zeros, so it must be assigned when a project is created.
        /// </summary>
        public Guid guid { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 项目说明
        /// </summary>
        public string descscription { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public long owner_id { get; set; }

        /// <summary>
        /// 创建时间同步用
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 二维码图片Id
        /// </summary>
        public long qrcode_img_id { get; set; }

        /// <summary>
        /// Image id for the project icon, in the same style as qrcode_img_id.
        /// </summary>
        public long icon_id { get; set; }

        /// <summary>
        /// 图片Ids
        /// </summary>
        public string img_ids { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime update_time { get; set; }
        /// <summary>
        /// Defaults to 0, which is not a declared ProjectStatus value; set it on create.
        /// </summary>
        public ProjectStatus status { get; set; }
    }
}
