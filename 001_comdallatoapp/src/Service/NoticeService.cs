/*
 * Wraps the server's notice endpoints and keeps a local copy of fetched notices. Each *_Server
 * method makes one REST call through ApiRestClient and returns the result envelope unchanged.
 * GetNotice reads NoticeInfoDao first. On a miss it fetches the notice from the server, copies the
 * fields into a NoticeInfo row and, by default, stores it. SendNotice chains the send call,
 * GetNotice on the new id and ProjectMessageService's Notice_My, and stops at the first step whose
 * status is not CODE_成功. Init empties the local notice table.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Model.Tele;
using com.dallato.app.Po;
using com.dallato.app.Service.Api;
using com.dallato.Model.Notice;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.dallato.app.Service
{
    public class NoticeService
    {
        /// <summary>
        /// Not used by any method.
        /// </summary>
        string mutex = "";
        static NoticeService instance = new NoticeService();
        public static NoticeService Instance
        {
            get
            {
                return instance;
            }
        }

        public NoticeService()
        {
        }

        #region API
        /// <summary>
        /// Endpoint strings are rebuilt from ApiServer on each read, and {0} is replaced with the
        /// id passed to string.Format.
        /// </summary>
        string ApiGetNotice
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/notice/{0}";
            }
        }

        string ApiNoticeConfirm
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/notice/confirm/{0}";
            }
        }

        /// <summary>
        /// api/notice/{noticeId}/users
        /// </summary>
        string ApiGetNoticeUsers
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/notice/{0}/users";
            }
        }

        string ApiSendNotice
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/notice/sendnotice";
            }
        }

        /// <summary>
        /// 会场模式下进入会场
        /// </summary>
        string ApiConfCall
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/notice/confcall";
            }
        }

        #endregion

        #region InterFace
        /// <summary>
        /// Sends a GET to the notice's schedule path from ApiDeleteNotice and returns the server's
        /// envelope as it arrives.
        /// </summary>
        public async Task<DallatoResultObject> DeleteNotice_Server(Int64 noticeId)
        {

            var data = await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<notice_info>>(string.Format(ApiDeleteNotice, noticeId));
            return data;
        }

        /// <summary>
        /// 发起会议模型
        /// </summary>
        /// <param name="call"></param>
        /// <returns></returns>
        public async Task<DallatoResultInt> ConfCall_Server(ConfCall call)
        {
            // Posts the ConfCall object as the request body. The integer result comes back inside
            // the envelope.
            var data = await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultInt>(ApiConfCall, call);
            return data;
        }

        /// <summary>
        /// 获取通知信息
        /// </summary>
        /// <param name="noticeId">通知ID</param>
        /// <returns></returns>
        public async Task<DallatoResult<notice_info>> GetNotice_Server(Int64 noticeId)
        {
            var data = await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<notice_info>>(string.Format(ApiGetNotice, noticeId));
            return data;
        }

        /// <summary>
        /// 确认通知
        /// </summary>
        /// <param name="noticeUserId"></param>
        /// <returns></returns>
        public async Task<DallatoResultBoolean> NoticeConfirm_Server(Int64 noticeUserId)
        {
            // The path carries the notice-user id, not the notice id. This is the same value
            // NoticeConfirm parses from a message.
            var data = await ApiRestClient.Instance.RestClient.GetAsync<DallatoResultBoolean>(string.Format(ApiNoticeConfirm, noticeUserId));
            return data;
        }

        /// <summary>
        /// extra_data must hold the notice-user id as a number; a parse error or a failed request
        /// comes back as a Notice_确认收到通知失败 result with the exception message, never as an
        /// exception.
        /// </summary>
        public async Task<DallatoResultBoolean> NoticeConfirm(ProjectMessage message)
        {
            try
            {
                // For example, extra_data "42" confirms notice-user 42, while "" or "abc" makes
                // Int64.Parse throw, and the catch below handles it.
                Int64 noticeUserId = Int64.Parse(message.extra_data);
                var data = await NoticeConfirm_Server(noticeUserId);
                return data;
            }
            catch (Exception ex)
            {
                return new DallatoResultBoolean() { statusCode = StatusCode.Notice_确认收到通知失败, statusMessage = ex.Message };
            }
        }

        public async Task<DallatoResult<List<notice_user>>> GetNoticeUsers_Server(Int64 noticeId)
        {
            // Returns the notice_user entries for one notice straight from the server, and nothing
            // is cached locally.
            var data = await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<List<notice_user>>>(string.Format(ApiGetNoticeUsers, noticeId));
            return data;
        }

        public async Task<DallatoResult<Int64>> SendNotice_Server(NoticeSendModel sendModel)
        {
            // On success, data holds the id of the newly created notice, which SendNotice passes
            // on to GetNotice.
            var data = await ApiRestClient.Instance.RestClient.PostAsync<DallatoResult<Int64>>(ApiSendNotice, sendModel);
            return data;
        }

        public async Task<DallatoResultObject> SendNotice(NoticeSendModel sendModel)
        {
            // Each failing step returns its own envelope, so the caller sees the status and
            // message of the step that stopped the chain.
            var res = await SendNotice_Server(sendModel);
            if (res.statusCode == StatusCode.CODE_成功)
            {
                // GetNotice saves locally by default, so the new notice is already in the local
                // table before Notice_My builds the message.
                var notice = await GetNotice(res.data);
                if (notice.statusCode == StatusCode.CODE_成功)
                {
                    var msg = await ProjectMessageService.Instance.Notice_My(0, notice.data);
                    return msg;
                }
                else
                {
                    return notice;
                }
            }
            else
            {
                return res;
            }
        }

        public async Task<DallatoResult<NoticeInfo>> GetNotice(Int64 noticeId, bool saveLocal = true)
        {
            //从本地数据库中获取是否已存在该通知，如果不存在则从服务端获取后存储
            NoticeInfoDao dao = new NoticeInfoDao();
            DallatoResult<NoticeInfo> ret = new DallatoResult<NoticeInfo>();
            // On a local hit, only data is set on ret before it is returned, and the server is not
            // contacted.
            var info = dao.Get(noticeId);
            ret.data = info;
            if (info == null)
            {
                // An exception from the request itself is outside the try below and reaches the
                // caller.
                var notice = await GetNotice_Server(noticeId);
                if (notice.statusCode == StatusCode.CODE_成功)
                {
                    try
                    {
                        var noticeInfo = notice.data;
                        // The server fields are copied into the local model, with confirmed_users
                        // set to an empty string rather than taken from the server data.
                        var notice2 = new NoticeInfo()
                        {
                            adv_schedule = noticeInfo.adv_schedule,
                            attachment = noticeInfo.attachment,
                            create_time = noticeInfo.create_time,
                            id = noticeInfo.id,
                            is_send_by_app = noticeInfo.is_send_by_app,
                            is_send_by_email = noticeInfo.is_send_by_email,
                            is_send_by_phone = noticeInfo.is_send_by_phone,
                            is_send_by_sms = noticeInfo.is_send_by_sms,
                            is_send_by_wechat = noticeInfo.is_send_by_wechat,
                            is_send_now = noticeInfo.is_send_now,
                            notice_content = noticeInfo.notice_content,
                            manual_confirmation = noticeInfo.manual_confirmation,
                            groups = noticeInfo.groups,
                            owner_id = noticeInfo.owner_id,
                            send_time = noticeInfo.send_time,
                            confirmed_count = noticeInfo.confirmed_count,
                            confirmed_users = "",
                            unconfirmed_count = noticeInfo.unconfirmed_count,
                            status = noticeInfo.status,
                            title = noticeInfo.title,
                            update_time = noticeInfo.update_time,
                            project_id = noticeInfo.project_id,
                            voice_id = noticeInfo.voice_id
                        };
                        // With saveLocal false, the notice is returned but not stored, so a later
                        // call with the same id goes to the server again.
                        if (saveLocal)
                        {
                            dao.UpdateOrInsert(notice2);
                        }
                        ret.statusCode = StatusCode.CODE_成功;
                        ret.data = notice2;
                    }
                    catch (Exception ex)
                    {
                        // Errors while building or saving the row are reported as Notice_获取通知失败
                        // with the exception message instead of being thrown.
                        ret.statusCode = StatusCode.Notice_获取通知失败;
                        ret.statusMessage = ex.Message;
                    }
                    return ret;
                }
                else
                {
                    // A server failure is passed through with its own status and message and no
                    // data.
                    return new DallatoResult<NoticeInfo>()
                    {
                        statusCode = notice.statusCode,
                        statusMessage = notice.statusMessage
                    };
                }
            }
            else
            {
                return ret;
            }
        }

        string ApiDeleteNotice
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/notice/{0}/schedule";
            }
        }

        #endregion

        #region 基础方法
        public async Task<bool> Init()
        {
            NoticeInfoDao dao = new NoticeInfoDao();
            // Clearing the table makes later GetNotice calls fetch each notice from the server
            // once more before it is cached again.
            dao.DeleteAll();
            return true;
        }
        #endregion
    }
}
