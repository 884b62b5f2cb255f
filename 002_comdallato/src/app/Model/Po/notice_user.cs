using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// One recipient of a notice, with a has_send flag for each channel and a confirmation state.
    /// </summary>
    public class notice_user
    {
        /// <summary>
        /// One row per recipient phone number in a notice.
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// Points to notice_info.id.
        /// </summary>
        public long notice_id { get; set; }

        /// <summary>
        /// 电话号码
        /// </summary>
        public long phone_num { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public long user_id { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string user_name { get; set; }

        /// <summary>
        /// 已电话通知
        /// </summary>
        public bool has_send_by_phone { get; set; }

        /// <summary>
        /// 已发送短信
        /// </summary>
        public bool has_send_by_sms { get; set; }

        /// <summary>
        /// 已发送微信
        /// </summary>
        public bool has_send_by_wechat { get; set; }

        /// <summary>
        /// 已应用推送
        /// </summary>
        public bool has_send_by_app { get; set; }

        /// <summary>
        /// 是否推送邮件
        /// </summary>
        public bool has_send_by_email { get; set; }

        /// <summary>
        /// 是否已确认
        /// </summary>
        public bool confirmed { get; set; }

        /// <summary>
        /// 确认方式
        /// </summary>
        public byte confirm_type { get; set; }

        /// <summary>
        /// 确认时间
        /// </summary>
        public DateTime confirm_time { get; set; }
    }
}
