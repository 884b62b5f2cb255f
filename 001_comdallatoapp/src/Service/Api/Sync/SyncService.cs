/*
 * Pulls sync log entries from the server in pages of 50, stores them locally as unreceived, then
 * replays each one through the processor registered for its main category and reports the tally.
 * Update is the entry point: it blocks overlapping runs with _isRunning, repeats UpdateSyncLog
 * while full pages keep arriving, runs SyncData, deletes every entry marked received, and raises
 * OnSyncOver with the SyncResult. SyncData marks each entry received whatever its outcome, so an
 * entry is applied at most once and is removed in the same run.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace com.dallato.app.Service.Api.Sync
{
    public class SyncResult
    {
        /// <summary>
        /// 成功数
        /// </summary>
        public int SuccessCount { set; get; }
        /// <summary>
        /// 失败数
        /// </summary>
        public int FailedCount { set; get; }
        /// <summary>
        /// 失败记录Id
        /// </summary>
        public List<long> FailedList { set; get; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public List<string> FailedMessage { set; get; }
        /// <summary>
        /// Both lists start empty so SyncData can add to them without null checks; FailedList and
        /// FailedMessage grow in step, one pair per failed entry.
        /// </summary>
        public SyncResult()
        {
            FailedList = new List<long>();
            FailedMessage = new List<string>();
            SuccessCount = 0;
            FailedCount = 0;
        }
    }

    /// <summary>
    /// Carries the SyncResult of a finished run to OnSyncOver subscribers.
    /// </summary>
    public class SyncEventArgs : EventArgs
    {
        public SyncResult Result { set; get; }
    }

    public class SyncService
    {
        /// <summary>
        /// Checked and set under the lock in Update, so a second call returns false while a run is
        /// in progress.
        /// </summary>
        bool _isRunning;
        /// <summary>
        /// Page size requested from the server; a page of exactly this size means more entries may
        /// be waiting. Update also uses it as the cap on extra fetches.
        /// </summary>
        const int syncLogPerTime = 50;
        

        #region 单例
        private static SyncService instance = new SyncService();
        public static SyncService Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        #region 同步处理器
        /// <summary>
        /// Keyed by main category; each processor switches on the sub category itself. An entry
        /// whose main category has no key makes the lookup in SyncData throw, which is counted as a
        /// failure.
        /// </summary>
        Dictionary<SyncLogMainCategoryType, ISyncProcesser> _processers;
        #endregion

        public SyncService()
        {
            _processers = new Dictionary<SyncLogMainCategoryType, ISyncProcesser>();
            _processers.Add(SyncLogMainCategoryType.评论, new CommentSync());
            _processers.Add(SyncLogMainCategoryType.通知, new ProjectNoticeSync());
            _processers.Add(SyncLogMainCategoryType.项目, new ProjectSync());
            _processers.Add(SyncLogMainCategoryType.项目加入申请, new ProjectApplySync());
            _processers.Add(SyncLogMainCategoryType.项目成员, new ProjectMemberSync());
        }

        /// <summary>
        /// 获取同步日志接口
        /// </summary>
        private string ApiGetSyncLog
        {
            get
            {
                // The {0} placeholder takes the page size, so GetSyncLog_Server(50) requests
                // api/sync/50 on the configured server.
                return ApiRestClient.Instance.ApiServer + "api/sync/{0}";
            }
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        string mutex = "";
        /// <summary>
        /// Raised only when Update finishes without an exception; skipped runs and runs that throw
        /// do not raise it.
        /// </summary>
        public event SyncEventHandler OnSyncOver;

        /// <summary>
        /// 获取同步日志
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public async Task<DallatoResult<List<sync_log>>> GetSyncLog_Server(int count)
        {
            var data = await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<List<sync_log>>>(string.Format(ApiGetSyncLog, count));
            return data;
        }
        /// <summary>
        /// 清除已完成的记录
        /// </summary>
        public void ClearFinishedSyncLog()
        {
            SyncLogDao syncLogDao = new SyncLogDao();
            // After SyncData this includes entries whose processing failed, since they are marked
            // received too.
            var list = syncLogDao.TableQuery.Where(p => p.status == (byte)SyncLogStatusType.已接收).ToList();
            foreach (var item in list)
            {
                syncLogDao.Delete(item);
            }
        }

        /// <summary>
        /// Returns true after a complete run, and false when another run is already active or an
        /// exception escapes.
        /// </summary>
        public async Task<bool> Update()
        {
            lock (mutex)
            {
                if (_isRunning) return false;
                _isRunning = true;
            }
            try
            {
                int time = 0;
                // Trace with full pages: the first fetch plus at most 50 more, because time
                // reaches 51 on the next pass and breaks. A page of 12, or -1 on failure, ends the
                // loop at once.
                var result = await Instance.UpdateSyncLog();
                //当更新数量大于分页数时，持续更新，最大更新50次(50×50=2500条)
                while (result >= syncLogPerTime)
                {
                    time++;
                    if (time > syncLogPerTime)
                    {
                        break;
                    }
                    result = await Instance.UpdateSyncLog();
                }
                // SyncData runs even when fetching failed, so entries stored by earlier pages or
                // earlier runs are still processed.
                var syncData = await Instance.SyncData();
                //清除已完成的记录
                ClearFinishedSyncLog();

                //同步完成
                if(OnSyncOver != null)
                {
                    OnSyncOver(this, new SyncEventArgs()
                    {
                        Result = syncData
                    });
                }
                return true;
            }
            catch(Exception ex)
            {
                Logger.Debug(ex.Message);
                return false;
            }
            finally
            {
                _isRunning = false;
            }
        }

        /// <summary>
        /// 更新本地同步日志
        /// </summary>
        /// <returns>成功返回获取的数量，失败返回-1</returns>
        private async Task<int> UpdateSyncLog()
        {
            int resultCount = 0;
            try
            {
                var result = await GetSyncLog_Server(syncLogPerTime);
                resultCount = result.data.Count;
                // Each entry is stored as unreceived with its categories narrowed to short,
                // keeping the server id that SyncData later passes to the processors.
                if(result.statusCode == StatusCode.CODE_成功)
                {
                    foreach (var item in result.data)
                    {
                        SyncLogDao syncLogDao = new SyncLogDao();

                        syncLogDao.Insert(new SyncLog()
                        {
                            create_time = item.create_time,
                            id = item.id,
                            main_category = (short)item.main_category,
                            main_object_id = item.main_object_id,
                            receiver_user_id = item.receiver_user_id,
                            status = (byte)SyncLogStatusType.未接收,
                            sub_category = (short)item.sub_category,
                            sub_object_id = item.sub_object_id
                        });
                    };
                    return resultCount;
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
                // On an exception this returns -1, so Update stops fetching; rows already inserted
                // stay in the table.
                return -1;
            }

        }

        /// <summary>
        /// 同步本地数据
        /// </summary>
        protected async Task<SyncResult> SyncData()
        {
            SyncResult result = new SyncResult();
            SyncLogDao syncLogDao = new SyncLogDao();

            // Ordering by create_time applies entries in the order they were logged, so a join
            // request is handled before its approval.
            var list = syncLogDao.TableQuery.Where(p => p.status == (byte)SyncLogStatusType.未接收).OrderBy(p => p.create_time).ToList();

            foreach (var item in list)
            {
                try
                {
                    // A processor failure arrives either as a non-success statusCode or as an
                    // exception; both are recorded the same way, with the entry id and a message.
                    var re = await _processers[(SyncLogMainCategoryType)item.main_category].Process(
                        item.id,
                        (SyncLogSubCategoryType)item.sub_category, item.main_object_id, item.sub_object_id, item.create_time);
                    if (re.statusCode != StatusCode.CODE_成功)
                    {
                        //记录错误
                        result.FailedCount++;
                        result.FailedList.Add(item.id);
                        result.FailedMessage.Add(re.statusMessage);
                    }
                    else
                    {
                        //成功
                        result.SuccessCount++;
                    }
                }
                catch(Exception ex)
                {
                    result.FailedCount++;
                    result.FailedList.Add(item.id);
                    result.FailedMessage.Add(ex.Message);
                }
                //更改为处理过状态
                item.status = (byte)SyncLogStatusType.已接收;
                // Saved per entry inside the loop, so entries handled before an interruption are
                // not replayed on the next run.
                syncLogDao.Update(item);
            }
            return result;
        }
    }
}
