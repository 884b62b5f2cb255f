/*
 * Handles a sync log entry for a newly created comment: it fetches the comment, calls PutComment
 * with its id, and loads the notice named by the comment's outer_id. It records a project message
 * only when the current user is the comment's recipient or the notice's owner. Any other
 * sub-category, or a failed comment fetch, falls out of the switch and yields the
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
    public class CommentSync : ISyncProcesser
    {
        public async Task<DallatoResultObject> Process(long syncLogId, SyncLogSubCategoryType syncType, long mainId, long subId, DateTime logCreateTime)
        {
            switch (syncType)
            {
                case SyncLogSubCategoryType.新建评论:
                    var result = await CommentService.Instance.GetComment(mainId);
                    if (result.statusCode == StatusCode.CODE_成功)
                    {
                        await CommentService.Instance.PutComment(result.data.id);
                        var notice = await NoticeService.Instance.GetNotice(result.data.outer_id, true);
                        if (result.data.to_userid == UserService.Instance.CurrentUserId || notice.data.owner_id == UserService.Instance.CurrentUserId)
                        {
                            return await ProjectMessageService.Instance.Comment_New(syncLogId, notice.data.project_id, result.data, logCreateTime);
                        }
                        else
                        {
                            // Comments that concern neither the recipient nor the notice owner
                            // still count as processed successfully, so SyncService marks them
                            // received without creating a message.
                            return new DallatoResultObject()
                            {
                                statusCode = StatusCode.CODE_成功
                            };
                        }
                    }
                    break;
            }
            return new DallatoResultObject()
            {
                statusCode = StatusCode.Sync_未找到匹配的同步处理器,
                statusMessage = "未找到匹配的同步处理器"
            };
        }
    }
}
