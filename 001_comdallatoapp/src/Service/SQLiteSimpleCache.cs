/*
 * Implements a key-value cache on a SQLite database, with the class itself acting as the
 * connection. Each entry is one row holding the key, the value serialized to bytes by the injected
 * serializer, and a creation time. Reads deserialize the row back, and the bulk methods loop over
 * the single-key ones.
 */
using System;
using XLabs.Caching;
using SQLite;
using System.Linq;
using System.Collections.Generic;
using PCLStorage;
using XLabs.Serialization;
using XLabs;

namespace com.dallato.app.Service
{

	public class SQLiteSimpleCache :SQLiteConnection, ISimpleCache
	{
		protected class SQliteCacheTable 
		{
			public SQliteCacheTable()
			{
				UpdateTime = DateTime.Now;
			}

			public SQliteCacheTable(string key, byte[] blob)
			{
				Key = key;
				Blob = blob;
				UpdateTime = DateTime.Now;
			}

			[PrimaryKey]
			public string Key
			{
				get;
				set;
			}
			public byte[] Blob
			{
				get;
				set;
			}

			public DateTime UpdateTime
			{
				get;
				set;
			}
		}

		private readonly IByteSerializer serializer;

		public SQLiteSimpleCache (string connString, IByteSerializer defaultSerializer) : base(connString, true)
		{
			// Creates the table if it is absent, so the cache works on a new database file.
			CreateTable<SQliteCacheTable> ();
			serializer = defaultSerializer;
		}

		public bool Remove(string key)
		{
			// True only when exactly one row with this key was deleted; a missing key gives false.
			return Delete<SQliteCacheTable>(key) == 1;
		}

		public void RemoveAll(IEnumerable<string> keys)
		{
			foreach (var key in keys)
			{
				Remove (key);
			}
		}

		public T Get<T>(string key)
		{
			// A missing key makes Find return null, which GetObject turns into default(T).
			return GetObject<T>(Find<SQliteCacheTable>(key));
		}

		/// <summary>
		/// Allows you to add a new key and value, will fail if key already exists in cache
		/// </summary>
		public bool Add<T>(string key, T value)
		{
			return Insert (new SQliteCacheTable (key, GetBytes (value))) == 1;
		}

		public bool Set<T>(string key, T value)
		{
			return InsertOrReplace (new SQliteCacheTable (key, GetBytes (value))) == 1;
		}

		/// <summary>
		/// Allows you to replace a value, will fail if value not already in cache with that key
		/// </summary>
		public bool Replace<T>(string key, T value)
		{
			// Short-circuits: if the key is absent, Remove returns false and Add is never called.
			return Remove (key) && Add (key, value);
		}

		public virtual void FlushAll()
		{
			DeleteAll<SQliteCacheTable> ();
		}


		public IDictionary<string, T> GetAll<T>(IEnumerable<string> keys)
		{
			// Missing keys are dropped only for reference or nullable types; for a value type such
			// as int, a missing key yields 0 and is kept. Duplicate keys in the input make
			// ToDictionary throw.
			return keys.Select (a => 
				GetEntry <T>(a)).Where (a=>
				a.Item != null).
				ToDictionary (
				item => 
					item.Key, 
				item => item.Item);				
		}

		public void SetAll<T>(IDictionary<string, T> values)
		{
			foreach(var k in values)
			{
				Set (k.Key, k.Value);
			}
		}

		protected virtual T GetObject<T>(SQliteCacheTable item)
		{
			if (item == null) {
				return default(T);
			}
			return serializer.Deserialize<T>(item.Blob);
		}

		protected virtual byte[] GetBytes<T>(T obj)
		{
			return serializer.SerializeToBytes (obj);
		}


		private CacheEntry<string, T> GetEntry<T>(string key)
		{
			return new CacheEntry<string, T>(key, this.Get<T>(key));
		}

	}

}
