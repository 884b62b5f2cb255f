using System;

namespace com.dallato.app.Model
{
    /// <summary>
    /// Login token issued to a user, with its owner and the window in which it is valid.
    /// </summary>
    public class AccessTokenData
    {
        /// <summary>
        /// Name of the HTTP header that carries Token; clients and server must use the same string.
        /// </summary>
        public const string Key_Header_Token = "dallato_api_token";

        /// <summary>
        /// Token key
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public long PhoneNum { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// token过期时间点
        /// </summary>
        public DateTime ExpiredTime { get; set; }

    }
}
