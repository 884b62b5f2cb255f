/*
 * Contract for handling one sync log entry asynchronously, given its id, subcategory, main and sub
 * ids, and creation time.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;

namespace com.dallato.app.Service.Api.Sync
{
    public interface ISyncProcesser
    {
        Task<DallatoResultObject> Process(long syncLogId, SyncLogSubCategoryType syncType, long mainId, long subId, DateTime logCreateTime);
    }
}
