/*
 * Gives SuperDao storage for ProjectMember through the connection named "ProjectMember".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class ProjectMemberDao : SuperDao<ProjectMember>
    {
        public ProjectMemberDao() : base("ProjectMember"){}
    }
}
