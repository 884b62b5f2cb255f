/*
 * Shared WeChat OAuth logic for platform services: it swaps a login code for a token, refreshes
 * that token and fetches a user profile. Login, install detection and message sharing are left to
 * subclasses. GetToken stores the token and its expiry time, and RefreshToken and
 * GetWechatUserInfo read that stored token, so GetToken must have succeeded first. Every request
 * is a GET through the shared ApiRestClient, parsed into WechatToken or WechatUserInfo.
 */
using System;
using com.dallato.app.Service;
using Acr.UserDialogs;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace com.dallato.app
{
    /// <summary>
    /// Property names are lowercase to match the field names in WeChat's OAuth token response.
    /// </summary>
    public class WechatToken
    {
        public string access_token { get; set; }

        public int expires_in { get; set; }

        public string refresh_token { get; set; }

        public string openid { get; set; }

        public string unionid { get; set; }

        public string scope { get; set; }
    }

    public class WechatUserInfo
    {

        public string openid { get; set; }
        public string unionid { get; set; }
        public string nickname { get; set; }
        public int sex { get; set; }
        public string headimgurl { get; set; }
    }


    public abstract class WechatServiceBase: IWechatService
    {
        public const string AppId = "YOUR_WECHAT_APP_ID";
        protected const string AppSecret = "YOUR_WECHAT_APP_SECRET";
        /// <summary>
        /// Set to local time plus expires_in seconds on each successful fetch. For example, an
        /// expires_in of 7200 puts it two hours ahead.
        /// </summary>
        DateTime tokenExpiredTime;
        WechatToken currentToken;

        public async Task<WechatUserInfo> GetWechatUserInfo(string openId)
        {
            string url = string.Format("https://api.weixin.qq.com/sns/userinfo?access_token={0}&openid={1}", currentToken.access_token , openId);
            // Errors are not caught here, unlike in the token methods, so they reach the caller.
            return await ApiRestClient.Instance.RestClient.GetAsync<WechatUserInfo>(url);
        }

        /// <summary>
        /// 换取获取微信access_token
        /// </summary>
        /// <param name="code">微信登录成功后返回的code</param>
        /// <returns></returns>
        public async Task<WechatToken> GetToken(string code)
        {
            try
            {
                string url = string.Format("https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code", AppId, AppSecret, code);
                WechatToken result = await ApiRestClient.Instance.RestClient.GetAsync<WechatToken>(url);
                // If the request throws, the catch returns null and the previously stored token
                // and expiry are left as they were.
                currentToken = result;
                tokenExpiredTime = DateTime.Now.AddSeconds(currentToken.expires_in);
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 刷新微信的access_token,一般在expires_in快到过期时刷新
        /// </summary>
        /// <returns></returns>
        public async Task<WechatToken> RefreshToken()
        {
            try
            {
                // Refreshing sends only the app ID and the stored refresh_token, not the secret.
                string url = string.Format("https://api.weixin.qq.com/sns/oauth2/refresh_token?appid={0}&grant_type=refresh_token&refresh_token={1}", AppId, currentToken.refresh_token);
                WechatToken result = await ApiRestClient.Instance.RestClient.GetAsync<WechatToken>(url);
                currentToken = result;
                tokenExpiredTime = DateTime.Now.AddSeconds(currentToken.expires_in);
                return result;
            }
            catch
            {
                return null;
            }
        }

        public abstract bool Login();

        public abstract bool IsWxInstalled { get; }

        public abstract bool SendMessage(string url, string title, string description, string imageUrl);
    }
}
