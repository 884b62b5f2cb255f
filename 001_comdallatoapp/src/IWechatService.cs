/*
 * WeChat integration contract covering an install check, login and link sharing, plus async calls
 * that get or refresh a token and fetch user info by open id.
 */
using System.Threading.Tasks;

namespace com.dallato.app
{
    public interface IWechatService
    {
        bool IsWxInstalled { get; }

        bool Login();

        bool SendMessage(string url, string title, string description, string imageUrl);

        Task<WechatToken> GetToken(string code);

        Task<WechatToken> RefreshToken();

        Task<WechatUserInfo> GetWechatUserInfo(string openId);
    }
}
