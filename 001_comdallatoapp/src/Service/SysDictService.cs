/*
 * Keeps the local list of positions, meaning the sys_dict rows with category_id 1, in step with
 * the server. Init replaces them with the server's list, and GetPositions reads them back from the
 * local store only.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace com.dallato.app.Service
{
    public class SysDictService
    {
        static SysDictService instance = new SysDictService();
        public static SysDictService Instance
        {
            get
            {
                return instance;
            }
        }

        #region Api
        string ApiGetPositions
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/sys/positions";
            }
        }
        #endregion

        #region Sync Api
        public async Task<IEnumerable<Model.Po.sys_dict>> GetPositions_Server()
        {
            var data = await ApiRestClient.Instance.RestClient.GetAsync<IEnumerable<Model.Po.sys_dict>>(ApiGetPositions);
            return data;
        }
        #endregion

        #region Service
        public IEnumerable<Po.SysDict> GetPositions()
        {
            SysDictDao dao = new SysDictDao();
            // Reads only the local table, so the result is empty until Init has stored positions.
            var data = dao.TableQuery.Where(d => d.category_id == 1).ToList();
            return data;
        }
        #endregion

        #region 基础方法
        public async Task<bool> Init()
        {
            SysDictDao sdDao = new SysDictDao();
            // The server list is fetched before anything is deleted, so a failed request leaves
            // the existing local positions in place.
            var positions = await GetPositions_Server();

            foreach (Po.SysDict p in sdDao.TableQuery.Where(d => d.category_id == 1))
            {
                sdDao.Delete(p);
            }

            // Each server entry is copied into a local row that keeps the server's id.
            var objs = positions.Select(p => new Po.SysDict()
            {
                category = p.category,
                category_id = p.category_id,
                code_id = p.code_id,
                code_name = p.code_name,
                custom_id = p.custom_id,
                id = p.id,
                parent_id = p.parent_id,
                remark = p.remark
            }).ToList();
            sdDao.InsertAll(objs, true);
            return true;
        }
        #endregion
    }
}
