/*
 * Gives SuperDao storage for ProjectMessage through the connection named "ProjectMessage".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class ProjectMessageDao : SuperDao<ProjectMessage>
    {
        public ProjectMessageDao() : base("ProjectMessage") { }
    }
}
