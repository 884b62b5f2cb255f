/*
 * Fetches comments from a REST server and keeps a local copy through CommentDao, filling in sender
 * and recipient names along the way. The three _Server methods are thin HTTP calls on URLs built
 * from ApiRestClient.Instance.ApiServer. PutComment reads the local store first. On a miss it
 * downloads the comment, converts it to CommentInfo, looks up the names through NoticeService and
 * ProjectService, and saves the result. GetComment and GetCommentsByOuterId wrap this lookup in
 * DallatoResult objects, and the list method goes to the server only when nothing is stored
 * locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.dallato.app.Model;
using com.dallato.app.Dao;
using com.dallato.app.Po;

namespace com.dallato.app.Service.Api
{
    public class CommentService
    {
        /// <summary>
        /// Created once, when the class is first used; callers share it through Instance.
        /// </summary>
        private static CommentService instance = new CommentService();

        public static CommentService Instance { get { return instance; } }

        /// <summary>
        /// The URL properties re-read ApiServer on every access, so a changed server takes effect
        /// on the next call.
        /// </summary>
        private string ApiCreateComment { get { return ApiRestClient.Instance.ApiServer + "api/comment/create"; } }

        /// <summary>
        /// The {0} placeholder takes the comment id, so id 42 gives "api/comment/42" after the
        /// server prefix.
        /// </summary>
        private string ApiGetComment { get { return ApiRestClient.Instance.ApiServer + "api/comment/{0}"; } }

        private string ApiGetComments { get { return ApiRestClient.Instance.ApiServer + "api/comments/{0}"; } }

        public async Task<DallatoResultLong> NewComment_Server(CommentInfo model)
        {
            return await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultLong>(
                ApiCreateComment, model);
        }

        public async Task<DallatoResult<Model.Po.comment>> GetComment_Server(long commentId)
        {
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<Model.Po.comment>>(
                string.Format(ApiGetComment, commentId));
        }

        public async Task<DallatoResult<List<Model.Po.comment>>> GetComments_Server(long outer_id)
        {
            return await ApiRestClient.Instance.RestClient.GetAsync<DallatoResult<List<Model.Po.comment>>>(
                string.Format(ApiGetComments, outer_id));
        }

        /// <summary>
        /// Checks the local store first, so a stored comment is returned without any server
        /// request.
        /// </summary>
        public async Task<CommentInfo> PutComment(long commentId)
        {
            var dao = new CommentDao();
            // This call sits outside the try, so its exceptions reach the caller instead of being
            // logged.
            var co = dao.Get(commentId);
            try
            {
                if (co == null)
                {
                    var result = await GetComment_Server(commentId);
                    // If the status is not success or data is null, control falls through to
                    // return co, which is null on this path.
                    if (result.statusCode == StatusCode.CODE_成功 && result.data != null)
                    {
                        var data = result.data;
                        var commentInfo = new CommentInfo
                        {
                            id = data.id,
                            outer_id = data.outer_id,
                            from_userId = data.from_userId,
                            to_userid = data.to_userid,
                            outer_type = data.outer_type,
                            content = data.content,
                            send_time = Convert.ToString(data.send_time),
                            status = (short)data.status,
                            from_username="",
                            to_username="",
                        };

                        // Names come from the members of the project of the comment's notice.
                        var projectId = (await NoticeService.Instance.GetNotice(data.outer_id)).data.project_id;
                        // If the notice lookup or a member lookup fails, the exception lands in
                        // the catch, nothing is stored, and null is returned.
                        var p1 = ProjectService.Instance.GetProjectMemberByUser(projectId,
                            data.from_userId);
                        commentInfo.from_username = p1.name;
                        // A to_userid of 0 means no recipient, and to_username stays empty.
                        if (commentInfo.to_userid != 0)
                        {
                            var p2 = ProjectService.Instance.GetProjectMemberByUser(projectId,
                            commentInfo.to_userid);
                            commentInfo.to_username = p2.name;
                        }
                        
                        // Saving before returning means the next call for this id takes the local
                        // path.
                        dao.UpdateOrInsert(commentInfo);
                        return commentInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
            }
            return co;
        }

        /// <summary>
        /// Reports Comment_获取指定评论失败 when the comment could not be loaded.
        /// </summary>
        public async Task<DallatoResult<CommentInfo>> GetComment(long commentId)
        {
            var result = new DallatoResult<CommentInfo>();
            // Fetches through PutComment, so the local copy is used when it exists.
            result.data = await PutComment(commentId);
            result.statusCode = result.data == null ? StatusCode.Comment_获取指定评论失败 : StatusCode.CODE_成功;
            return result;
        }

        public async Task<DallatoResult<List<CommentInfo>>> GetCommentsByOuterId(long outer_id)
        {
            var result = new DallatoResult<List<CommentInfo>>();
            var dao = new CommentDao();
            try
            {
                // Newest first, by descending id.
                result.data = dao.TableQuery.Where(c => c.outer_id == outer_id)
                    .OrderByDescending(c => c.id)
                    .ToList();
                // The server is asked only when no local rows exist; a partial local set is
                // returned as it stands.
                if (result.data.Count <= 0)
                {
                    //服务器取数据
                    var back = await GetComments_Server(outer_id);
                    // Because the local count is 0 here, this check passes only for a successful,
                    // non-empty server list.
                    if (back.statusCode == StatusCode.CODE_成功 && back.data.Count != result.data.Count)
                    {
                        // Each comment is fetched again, one request per id. The results keep the
                        // server's order without re-sorting, and a failed PutComment adds a null
                        // entry.
                        foreach (var item in back.data)
                            result.data.Add(await PutComment(item.id));
                    }
                }

                result.statusCode = StatusCode.CODE_成功;
            }
            catch (Exception ex)
            {
                // result.data may already hold a partial list when this status is set.
                result.statusCode = StatusCode.Comment_获取指定评论失败;
                result.statusMessage = ex.Message;
                Logger.Debug(ex.Message);
            }
            return result;
        }
    }
}
