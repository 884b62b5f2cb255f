/*
 * Maps project-level sync log entries to ProjectService. Added and changed projects are reloaded
 * by id with UpdateProjectInfo, deleted ones are removed with DeleteProjectInfo, and the service
 * result is returned as is.
 */
using System;
using System.Threading.Tasks;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;

namespace com.dallato.app.Service.Api.Sync
{
    public class ProjectSync : ISyncProcesser
    {
        public async Task<DallatoResultObject> Process(long syncLogId, com.dallato.app.Model.Po.SyncLogSubCategoryType syncType, long mainId, long subId, DateTime logCreateTime)
        { 
            switch(syncType)
            {
                case SyncLogSubCategoryType.项目修改:
                    {
                        return await ProjectService.Instance.UpdateProjectInfo(mainId, false);
                    }  
                case SyncLogSubCategoryType.项目删除:
                    {
                        // mainId is the project id in every case here.
                        return await ProjectService.Instance.DeleteProjectInfo(mainId);
                    }
                // A new project is loaded with the same call as a changed one.
                case SyncLogSubCategoryType.项目新增:
                    {
                        return await ProjectService.Instance.UpdateProjectInfo(mainId, false);
                    }
            }
            // Every other sub category ends here with Sync_未找到匹配的同步处理器, without calling any
            // service.
            return new DallatoResultObject { statusCode= StatusCode.Sync_未找到匹配的同步处理器, statusMessage="未找到匹配的同步处理器" };

        }
    }
}
