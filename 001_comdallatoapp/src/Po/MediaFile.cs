using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 多媒体对象
    /// </summary>
    public class MediaFile : IEntity
    {
        /// <summary>
        /// A parameterless constructor is kept because SQLite-net builds rows through it.
        /// </summary>
        public MediaFile()
        {
        }

        #region IEntity 成员

        /// <summary>
        /// 服务器返回的ID
        /// </summary>
        [PrimaryKey]
        public long Id { get; set; }

        /// <summary>
        /// 文件的访问路径（包含域名）
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 本地存放路径
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// 本地最后访问日期
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 本地文件的过期时间
        /// </summary>
        public DateTime ExpiredTime { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string Ext { get; set; }

        public string GetPoName()
        {
            return "MediaFile";
        }

        #endregion
    }
}
