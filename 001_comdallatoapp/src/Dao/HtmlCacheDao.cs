/*
 * Gives SuperDao storage for HtmlCache through the connection named "HtmlCache".
 */
using com.dallato.app.Po;

namespace com.dallato.app.Dao
{
    public class HtmlCacheDao : SuperDao<HtmlCache>
    {
        public HtmlCacheDao() : base("HtmlCache") { }
    }
}
