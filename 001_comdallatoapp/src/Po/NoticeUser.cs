using SQLite;
using System;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 公告接收人
    /// </summary>
    public class NoticeUser : IEntity
    {
        #region IEntity 成员

        /// <summary>
        /// One row per receiver of a notice; notice_id links the row to NoticeInfo.id.
        /// </summary>
        public string GetPoName()
        {
            return "NoticeUser";
        }

        #endregion
        /// <summary>
        /// 主键
        /// </summary>
        [PrimaryKey]
        public long id { get; set; }

        /// <summary>
        /// 公告Id
        /// </summary>
        public long notice_id { get; set; }

        /// <summary>
        /// 手机号码
        /// </summary>
        public long phone_num { get; set; }

        /// <summary>
        /// 接收人 user_id。
        /// </summary>
        public long user_id { get; set; }

        /// <summary>
        /// Copied here so the name can be shown without a member lookup.
        /// </summary>
        public string user_name { get; set; }

        /// <summary>
        /// 是否已以电话语音发送
        /// </summary>
        public bool has_send_by_phone { get; set; }

        /// <summary>
        /// 是否已经发送短信
        /// </summary>
        public bool has_send_by_sms { get; set; }

        /// <summary>
        /// 是否已经微信发送
        /// </summary>
        public bool has_send_by_wechat { get; set; }

        /// <summary>
        /// 是否已经App发送
        /// </summary>
        public bool has_send_by_app { get; set; }

        /// <summary>
        /// 是否已经邮件发送
        /// </summary>
        public bool has_send_by_email { get; set; }

        /// <summary>
        /// 是否已经确认知晓。
        /// </summary>
        public bool confirmed { get; set; }

        /// <summary>
        /// 确认类型 0:未确认 1:成员确认 2管理员确认
        /// </summary>
        public byte confirm_type { get; set; }

        /// <summary>
        /// 确认时间
        /// </summary>
        public DateTime confirm_time { get; set; }
    }
}
