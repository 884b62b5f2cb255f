/*
 * Gives SuperDao storage for ProjectJoinRequest through the connection named "ProjectJoinRequest".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class ProjectJoinRequestDao : SuperDao<ProjectJoinRequest>
    {
        public ProjectJoinRequestDao() : base("ProjectJoinRequest") { }
    }
}
