using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// Html页面缓存
    /// </summary>
    public class HtmlCache : IEntity
    {
        #region IEntity 成员

        public string GetPoName()
        {
            // Returned as a literal, so it must be changed by hand if the stored name is meant to
            // follow a class rename.
            return "HtmlCache";
        }

        #endregion

        /// <summary>
        /// 主键
        /// </summary>
        [AutoIncrement,PrimaryKey]
        public int id { get; set; }

        /// <summary>
        /// 页面连接URL
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// 本地存放路径
        /// </summary>
        public string local_path { get; set; }

        /// <summary>
        /// 当前网页版本
        /// </summary>
        public int version { get; set; }

        /// <summary>
        /// MD5签名，用于验证文件一致
        /// </summary>
        public string md5 { get; set; }

        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime update_time { get; set; }
    }
}
