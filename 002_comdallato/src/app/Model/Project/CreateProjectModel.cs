/*
 * Bundles a new project with a member entry, which the existing comment says is filled when the
 * creator also joins.
 */
using com.dallato.app.Model.Po;

namespace com.dallato.app.Model.Project
{
    /// <summary>
    /// 创建项目
    /// </summary>
    public class CreateProjectModel
    {
        /// <summary>
        /// 项目信息
        /// </summary>
        public project_info project { get; set; }

        /// <summary>
        /// 如果自己也加入这个组，那么这个就是有值的
        /// </summary>
        public project_member projectMember { get; set; }

        /// <summary>
        /// Both parts are built here, so neither is null right after construction.
        /// </summary>
        public CreateProjectModel()
        {
            project = new project_info();
            projectMember = new project_member();
        }
    }
}
