using System;
namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// Notice for a project. The is_send_by flags choose the channels, and per-recipient progress
    /// is kept in notice_user.
    /// </summary>
    public class notice_info
    {
        /// <summary>
        /// Referenced by notice_user.notice_id.
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public long project_id { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 发布人
        /// </summary>
        public long owner_id { get; set; }

        /// <summary>
        /// 电话通知
        /// </summary>
        public bool is_send_by_phone { get; set; }

        /// <summary>
        /// 发送短信
        /// </summary>
        public bool is_send_by_sms { get; set; }

        /// <summary>
        /// 微信
        /// </summary>
        public bool is_send_by_wechat { get; set; }

        /// <summary>
        /// 应用推送
        /// </summary>
        public bool is_send_by_app { get; set; }

        /// <summary>
        /// 邮件
        /// </summary>
        public bool is_send_by_email { get; set; }
        
        /// <summary>
        /// 立即发送
        /// </summary>
        public bool is_send_now { get; set; }

        /// <summary>
        /// 预约时间
        /// </summary>
        public DateTime send_time { get; set; }

        /// <summary>
        /// 预约信息
        /// </summary>
        public string adv_schedule { get; set; }
        
        /// <summary>
        /// 播报内容
        /// </summary>
        public string notice_content { get; set; }

        /// <summary>
        /// 音频文件Id
        /// </summary>
        public long voice_id { get; set; }

        /// <summary>
        /// 附件Id
        /// </summary>
        public string attachment { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime update_time { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public byte status { get; set; }

        /// <summary>
        /// 已确认
        /// </summary>
        public short confirmed_count { get; set; }
        /// <summary>
        /// 未确认
        /// </summary>
        public short unconfirmed_count { get; set; }

        /// <summary>
        /// 群组专用
        /// </summary>
        public string groups { get; set; }

        /// <summary>
        /// 手动确认
        /// </summary>
        public bool manual_confirmation { get; set; }


    }
}
