/*
 * Gives SuperDao storage for ProjectInfo through the connection named "ProjectInfo".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class ProjectInfoDao : SuperDao<ProjectInfo>
    {
      public ProjectInfoDao() : base("ProjectInfo"){}
    }
}
