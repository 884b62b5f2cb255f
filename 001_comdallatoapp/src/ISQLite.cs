/*
 * Platform database provider that opens named SQLite connections and switches the database by user
 * id.
 */
using SQLite;

namespace com.dallato.app
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection(string dbName);

        void SwitchUserDb(long userId);
    }
}
