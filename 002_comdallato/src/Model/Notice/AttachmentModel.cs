namespace com.dallato.Model.Notice
{
    /// <summary>
    /// 附件类型
    /// </summary>
    public enum AttachmentType
    {
        /// <summary>
        /// The image type is 0, the default. txt was appended as 6 after 其他 so existing values keep
        /// their numbers.
        /// </summary>
        图片 = 0,
        ppt = 1,
        word = 2,
        excel = 3,
        pdf = 4,
        其他 = 5,
        txt = 6
    }

    /// <summary>
    /// 附件
    /// </summary>
    public class AttachmentModel
    {
        /// <summary>
        /// 附件Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public AttachmentType type { get; set; }

        /// <summary>
        /// 文件连接
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string Filename { get; set; }
    }
}
