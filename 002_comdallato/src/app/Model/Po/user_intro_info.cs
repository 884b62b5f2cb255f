using System;
using System.Collections.Generic;

namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// 0 means the sex is not set.
    /// </summary>
    public enum UserSex:byte
    {
        未知=0,
        男=1,
        女=2
    }
    /// <summary>
    /// 个人详细表
    /// </summary>
    public class user_intro_info
    {
        /// <summary>
        /// Keyed by user_id, with one row per user.
        /// </summary>
        public long user_id { get; set; }

        /// <summary>
        /// 真实姓名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public long icon_id { get; set; }
        /// <summary>
        /// 二维码图片Id
        /// </summary>
        public long qrcode_pic_id { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickname { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public UserSex sex { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime birthday { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public int area_country { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public int area_province { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public int area_city { get; set; }

        /// <summary>
        /// 地区
        /// </summary>
        public int area_district { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string area_address { get; set; }

        /// <summary>
        /// 学历信息
        /// </summary>
        public string edu_info { get; set; }

        /// <summary>
        /// 职务信息
        /// </summary>
        public string job_title_ids { get; set; }

        /// <summary>
        /// 职务自定义称呼
        /// </summary>
        public string job_custom_title { get; set; }

        /// <summary>
        /// 简单介绍
        /// </summary>
        public string introduction { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime update_time { get; set; }

        /// <summary>
        /// 用户学历信息
        /// </summary>
        public List<user_edu> user_edu { get; set; }

        /// <summary>
        /// 用户经历信息
        /// </summary>
        public List<user_jobs> user_jobs { get; set; }
    }
}
