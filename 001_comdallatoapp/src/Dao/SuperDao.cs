/*
 * Wraps a SQLite-net connection for one entity type and gives each subclass find, get, insert,
 * update, delete and raw-query calls. The constructor gets the connection by name from the
 * platform ISQLite service and creates T's table, so a DAO can only be built once that service is
 * registered. Get and Delete swallow errors and return default(T) or 0, while the other write
 * calls let SQLite exceptions propagate.
 */
using System;
using System.Collections.Generic;
using com.dallato.app.Model;
using SQLite;
using Xamarin.Forms;


namespace com.dallato.app.Dao
{
    public class SuperDao<T> where T : IEntity, new()
    {
        private SQLiteConnection db;
        /// <summary>
        /// The field is static in a generic class, so each closed SuperDao&lt;T&gt; type has its
        /// own lock object; FindAll alone takes it.
        /// </summary>
        private static object locker = new object();

        public SuperDao(string dbName)
        {
            db = DependencyService.Get<ISQLite>().GetConnection(dbName);
            // CreateTable adds T's table when it is missing, so queries made after construction
            // find it.
            db.CreateTable<T>();
        }

        /// <summary>
        /// Recupérer tous les objets
        /// </summary>

        public IEnumerable<T> FindAll()
        {
            lock (locker)
            {
                // The lock covers only building the TableQuery; rows are read later, outside the
                // lock, when the caller enumerates the result.
                return (db.Table<T>());
            }
        }

        /// <summary>
        /// 按主键取一个对象
        /// </summary>
        /// <param name="pk">Pk.</param>
        public T Get(object pk)
        {
            try
            {
                return db.Get<T>(pk);
            }
            catch
            {
                // Any failure, including no row with that key, yields default(T), which is null
                // for class entities.
                return default(T);
            }
        }

        /// <summary>
        /// Supprimer un objet
        /// </summary>
        /// <param name="t">T.</param>
        public int Delete(T t)
        {
            try
            {
                return db.Delete(t);
            }
            catch (Exception e)
            {
                Logger.Error("Delete", e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Supprimer tous les objets
        /// </summary>
        /// <returns>The all.</returns>
        public int DeleteAll()
        {
            return db.DeleteAll<T>();
        }

        /// <summary>
        /// Insérer un nouveau objet
        /// </summary>
        /// <param name="t">T.</param>
        public int Insert(T t)
        {
            return db.Insert(t);
        }

        public int InsertAll(IEnumerable<T> ts, bool runInTransaction = true)
        {
            return db.InsertAll(ts, runInTransaction);
        }

        public int UpdateOrInsert(T t)
        {
            // Update returns the number of rows changed. For example, a new entity updates 0 rows,
            // so Insert runs and returns 1.
            int i = Update(t);
            if (i <= 0)
            {
                i = Insert(t);
            }
            return i;
        }

        /// <summary>
        /// Mettre à jours un objet
        /// </summary>
        public int Update(T t)
        {
            return db.Update(t);
        }

        public int UpdateAll(IEnumerable<T> ts, bool runInTransaction = true)
        {
            return db.UpdateAll(ts, runInTransaction);
        }

        public List<T> Query(string sql, params object[] args)
        {
            return db.Query<T>(sql, args);
        }

        public TableQuery<T> TableQuery
        {
            get
            {
                return db.Table<T>();
            }
        }
    }


}
