namespace com.dallato.app.Model.XgPush
{
    /// <summary>
    /// Stored as a byte in RegisterTokenModel.Platform. iOS has two values, production and
    /// development, so the correct push environment can be chosen.
    /// </summary>
    public enum PlatformType :byte {  
        未知 = 0,
        /// <summary>
        /// Android
        /// </summary>
        Android = 1,
        /// <summary>
        /// IOS
        /// </summary>
        iOS_生产环境 = 2,
        /// <summary>
        /// IOS
        /// </summary>
        iOS_开发环境 = 3
    };
    /// <summary>
    /// 绑定用户Token和手机平台的信息
    /// </summary>
    public class RegisterTokenModel
    {
        public string Token { get; set; }
        /// <summary>
        /// Holds a PlatformType value as a raw byte; 0 means unknown.
        /// </summary>
        public byte Platform { get; set; }
    }
}
