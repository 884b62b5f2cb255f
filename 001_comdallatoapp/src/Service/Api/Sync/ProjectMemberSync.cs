/*
 * Applies a project-member sync log entry to local data. The sub category picks which
 * ProjectService call refreshes or removes the member, and in most cases a ProjectMessageService
 * call then records a message using the sync log id and its creation time. Where a message
 * follows, the first step's result is returned unchanged when it is not CODE_成功, so no message is
 * made for a failed update.
 */
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using System;
using System.Threading.Tasks;

namespace com.dallato.app.Service.Api.Sync
{
   public class ProjectMemberSync:ISyncProcesser
    {
        public async Task<DallatoResultObject> Process(long syncLogId, com.dallato.app.Model.Po.SyncLogSubCategoryType syncType, long mainId, long subId, DateTime logCreateTime)
        {
          switch(syncType)
            {
              case SyncLogSubCategoryType.项目成员新增:
                   {
                                 var rets = await ProjectService.Instance.UpdateProjectMember(mainId, subId);
                                 if (rets.statusCode != StatusCode.CODE_成功) return rets;
                                  return await ProjectMessageService.Instance.Member_New(syncLogId, rets.data, logCreateTime);
                   }
              // A change only refreshes the stored member; no message is added.
              case SyncLogSubCategoryType.项目成员修改:
                   {
                                 return await ProjectService.Instance.UpdateProjectMember(mainId, subId);
                   }
              case SyncLogSubCategoryType.项目成员删除:
                   {
                                 var rets = await ProjectService.Instance.DeleteProjectMember(mainId, subId);
                                 if (rets.statusCode != StatusCode.CODE_成功) return rets;
                                  return await ProjectMessageService.Instance.Member_Delete(syncLogId, rets.data, logCreateTime);
                   }
              // Quitting removes the member the same way as deletion; only the message differs,
              // with Member_Quit instead of Member_Delete.
              case SyncLogSubCategoryType.项目成员退出:
                   {
                                 var rets = await ProjectService.Instance.DeleteProjectMember(mainId, subId);
                                 if (rets.statusCode != StatusCode.CODE_成功) return rets;
                                  return await ProjectMessageService.Instance.Member_Quit(syncLogId, rets.data, logCreateTime);
                   }
               case SyncLogSubCategoryType.项目成员_被加入项目:
                   {
                                // Being added to a project first loads the project itself, then
                                // refreshes its whole member list with UpdateProjectMembers.
                                var rets = await ProjectService.Instance.UpdateProjectInfo(mainId, false);
                                if (rets.statusCode != StatusCode.CODE_成功) return rets; 
                                var ret = await ProjectService.Instance.UpdateProjectMembers(mainId);
                                // Looks up the member for subId in project mainId locally. When
                                // found, an invite message is created; otherwise the member-list
                                // refresh result is returned.
                                var member = ProjectService.Instance.GetProjectMemberByUser(mainId, subId);
                                return member != null ? (DallatoResultObject)await ProjectMessageService.Instance.Member_InviteIn(syncLogId, member, logCreateTime) : ret;
                   }
            } 
            // Any sub category not handled above ends with Sync_未找到匹配的同步处理器 so the caller can
            // tell it apart from a failed apply.
            return new DallatoResultObject { statusCode= StatusCode.Sync_未找到匹配的同步处理器, statusMessage="未找到匹配的同步处理器" };

        }
    }
}
