using System;
using System.Collections.Generic;

namespace com.dallato.Model.Notice
{
    /// <summary>
    /// Request for sending a notice. noticeTypes selects the channels by name, such as Sms, Wechat,
    /// App or Email.
    /// </summary>
    public class NoticeSendModel
    {
        /// <summary>
        /// 发送项目Id
        /// </summary>
        public long projectId { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime sendTime { get; set; }

        /// <summary>
        /// 是否是现在发送的
        /// 1是/0否 发送预约短信
        /// </summary>
        public bool isSendNow { get; set; }

        /// <summary>
        /// 通知的内容 这是语心需要播报的内容
        /// </summary>
        public string content { get; set; }
        
        /// <summary>
        /// 需要发送通知给指定用户
        /// </summary>
        public List<SendNoticeUser> users { get; set; }

        /// <summary>
        /// 通知类型 短信息/微信/应用内推送/邮件
        /// Sms/Wechat/App/Email
        /// </summary>
        public List<string> noticeTypes { get; set; }

        /// <summary>
        /// 附件ID集合
        /// </summary>
        public List<long> attachments { get; set; }

        /// <summary>
        /// 通知需要手动确认
        /// </summary>
        public bool manual_confirmation { get; set;}
    }

    /// <summary>
    /// 通知用户
    /// </summary>
    public class SendNoticeUser
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public long phoneNumber;
        /// <summary>
        /// 姓名
        /// </summary>
        public string userName;
        /// <summary>
        /// 用户Id如果没有用户Id传0
        /// </summary>
        public long userId;
    }
}
