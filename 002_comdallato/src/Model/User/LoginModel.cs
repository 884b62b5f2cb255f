/*
 * Carries login input: a phone number, an MD5 password string and a UnionId.
 */
namespace com.dallato.Model.User
{
    public class LoginModel
    {
        public long PhoneNum { get; set; }
        /// <summary>
        /// md5加密格式 32字节
        /// </summary>
        public string PasswordMd5 { get; set; }

        public string UnionId { get; set; }
    }
}
