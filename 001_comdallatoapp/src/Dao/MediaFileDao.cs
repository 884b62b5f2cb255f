/*
 * Gives SuperDao storage for MediaFile through the connection named "MediaFile".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class MediaFileDao : SuperDao<MediaFile>
    {
        public MediaFileDao() : base("MediaFile") { }
    }
}
