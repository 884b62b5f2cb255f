/*
 * Applies notice-related sync log entries. A new notice is fetched through NoticeService and
 * handed to Notice_New, while send-complete and confirmation entries go to ProjectMessageService
 * with the ids from the log. Unmatched sub categories return Sync_未找到匹配的同步处理器.
 */
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using System;
using System.Threading.Tasks;

namespace com.dallato.app.Service.Api.Sync
{
  public  class ProjectNoticeSync:ISyncProcesser
    {
        public async Task<DallatoResultObject> Process(long syncLogId, com.dallato.app.Model.Po.SyncLogSubCategoryType syncType, long mainId, long subId, DateTime logCreateTime)
        {
             switch(syncType)
            {
                     case SyncLogSubCategoryType.通知创建:
                           {
                               // A failed fetch returns its own result, so no message is created
                               // for a notice that could not be loaded.
                               var ret = await NoticeService.Instance.GetNotice(mainId, true);
                            if (ret.statusCode == StatusCode.CODE_成功)
                                return await ProjectMessageService.Instance.Notice_New(syncLogId, ret.data, subId, logCreateTime);
                            else return ret;
                           }
                     case SyncLogSubCategoryType.通知发送完成:
                               {
                                   return await ProjectMessageService.Instance.Notice_Sended(mainId, subId);
                               }
                      case SyncLogSubCategoryType.通知确认:
                         {
                                    // The confirming user is added before Notice_Confirmed runs,
                                    // and this call's result is not used.
                                    ProjectMessageService.Instance.Notice_Confirmed_AddUser(mainId, subId);
                                 return  await ProjectMessageService.Instance.Notice_Confirmed(syncLogId, mainId, subId, logCreateTime);
                         }
                      case SyncLogSubCategoryType.通知确认_本人:
                         {
                              // When the current user confirms, only this local update is made and
                              // success is reported regardless.
                              ProjectMessageService.Instance.Notice_Confirmed_MyConfirm(mainId);
                              return new DallatoResultObject { statusCode = StatusCode.CODE_成功 };
                         }

             } 
         return new DallatoResultObject { statusCode= StatusCode.Sync_未找到匹配的同步处理器, statusMessage="未找到匹配的同步处理器" };
        }
    }
}
