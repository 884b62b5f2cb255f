using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// A locally stored notice; the id is the server notice id and also the primary key.
    /// </summary>
    public class NoticeInfo : IEntity
    {
        #region IEntity 成员

        public string GetPoName()
        {
            return "NoticeInfo";
        }

        #endregion
        /// <summary>
        /// 公告ID
        /// </summary>
        [PrimaryKey]
        public long id { get; set; }

        /// <summary>
        /// 工程Id
        /// </summary>
        public long project_id { get; set; }

        /// <summary>
        /// 公告标题。
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// The user who owns the notice, compared against the current user elsewhere.
        /// </summary>
        public long owner_id { get; set; }

        /// <summary>
        /// 是否以电话语音方式发送
        /// </summary>
        public bool is_send_by_phone { get; set; }

        /// <summary>
        /// 是否以短信方式发送
        /// </summary>
        public bool is_send_by_sms { get; set; }

        /// <summary>
        /// 是否使用微信消息发送
        /// </summary>
        public bool is_send_by_wechat { get; set; }

        /// <summary>
        /// 是否使用App通知
        /// </summary>
        public bool is_send_by_app { get; set; }

        /// <summary>
        /// 是否使用邮件
        /// </summary>
        public bool is_send_by_email { get; set; }

        /// <summary>
        /// When true, the notice is sent immediately; when false, send_time or adv_schedule decides
        /// when it goes out.
        /// </summary>
        public bool is_send_now { get; set; }

        /// <summary>
        /// 发送时间。
        /// </summary>
        public DateTime send_time { get; set; }

        /// <summary>
        /// 计划任务，支持重复。
        /// </summary>
        public string adv_schedule { get; set; }

        /// <summary>
        /// 公告内容。
        /// </summary>
        public string notice_content { get; set; }

        /// <summary>
        /// 内容语音文件
        /// </summary>
        public long voice_id { get; set; }

        /// <summary>
        /// 附件ID列表，‘,’分隔。
        /// </summary>
        public string attachment { get; set; }

        /// <summary>
        /// 创建时间。
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 最后更新时间。
        /// </summary>
        public DateTime update_time { get; set; }

        /// <summary>
        /// 状态 2未发送，3已发送，4已过期，5已终止,6已删除。
        /// </summary>
        public byte status { get; set; }

        /// <summary>
        /// 已确认人数
        /// </summary>
        public short confirmed_count { get; set; }

        /// <summary>
        /// 已确认人的信息，逗号分隔，“姓名”，
        /// </summary>
        public string confirmed_users { get; set; }

        /// <summary>
        /// 未确认人数
        /// </summary>
        public short unconfirmed_count { get; set; }

        /// <summary>
        /// 组织架构Id集合，逗号分隔
        /// </summary>
        public string groups { get; set; }

        /// <summary>
        /// 是否开启手动确认
        /// </summary>
        public bool manual_confirmation { get; set; }
    }
}
