using System.Collections.Generic;

namespace com.dallato.app.Model.Tele
{
    /// <summary>
    /// 电话会议参数
    /// </summary>
    public class ConfCall
    {
        /// <summary>
        /// 参加会议的电话号码
        /// </summary>
        public List<long> phone_nums { get; set; }
        /// <summary>
        /// 创建人Id
        /// </summary>
        public long create_user_id { get; set; }
    }
}
