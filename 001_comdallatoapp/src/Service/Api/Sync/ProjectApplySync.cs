/*
 * Applies project join-request sync entries, passing mainId and subId unchanged to ProjectService
 * to identify the request. A deletion is forwarded to ProjectService. A new request is refreshed
 * and then turned into a project message. An approval is refreshed, its local request message is
 * cleared, and an approval message is recorded. Sub-categories outside these three return the
 * no-matching-processor status.
 */
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using com.dallato.app.Service;
using System;
using System.Threading.Tasks;

namespace com.dallato.app.Service.Api.Sync
{
    public class ProjectApplySync : ISyncProcesser
    {
        public async Task<DallatoResultObject> Process(long syncLogId, SyncLogSubCategoryType syncType, long mainId, long subId, DateTime logCreateTime)
        {
            switch (syncType)
            {
                case SyncLogSubCategoryType.项目加入申请删除:
                    //删除records
                    return await ProjectService.Instance.DeleteProjectJoinRequest(mainId, subId);
                case SyncLogSubCategoryType.项目加入申请新增:
                    var newRequestResult = await ProjectService.Instance.UpdateProjectJoinRequest(mainId, subId);
                    // A failed refresh is returned as is, so no message is created and SyncService
                    // counts the entry as failed.
                    if (newRequestResult.statusCode != StatusCode.CODE_成功)
                        return newRequestResult;
                    return await ProjectMessageService.Instance.JoinRequest_New(syncLogId, newRequestResult.data, logCreateTime);
                case SyncLogSubCategoryType.项目加入申请通过:
                    var allowedRequestResult = await ProjectService.Instance.UpdateProjectJoinRequest(mainId, subId);
                    if (allowedRequestResult.statusCode != StatusCode.CODE_成功)
                        return allowedRequestResult;
                    //删除本地申请信息
                    await ProjectMessageService.Instance.ClearJoinRequest(mainId, subId);
					return await ProjectMessageService.Instance.JoinRequest_Allowed(syncLogId, allowedRequestResult.data, logCreateTime);
            }
            return new DallatoResultObject()
            {
                statusCode = StatusCode.Sync_未找到匹配的同步处理器,
                statusMessage = "未找到匹配的同步处理器"
            };
        }
    }
}
