using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using Calnonia.BL;
using Calnonia.BL.Contracts;

namespace Calnonia.DL
{
	/// <summary>
	/// The local store: one sqlite-net connection on DatabaseFilePath, used behind a lock. The tables
	/// of every stored entity are created on first use.
	/// </summary>
	public static class CalnoniaDatabase
	{
		static object locker = new object ();
		static SQLiteConnection connection;
		static string databaseFilePath = Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "calnonia.db3");

		static readonly Type[] tables = {
			typeof(Settings), typeof(Routes), typeof(RouteProperties), typeof(Favorite), typeof(Chapter),
			typeof(QuizQuestion), typeof(Audio), typeof(SeldebexBeacon), typeof(PublisherLanguage),
			typeof(PublisherHomepage), typeof(FeatureProperties), typeof(WPProperties), typeof(PromoProperties)
		};

		public static string DatabaseFilePath {
			get { return databaseFilePath; }
			set {
				lock (locker) {
					if (connection != null)
						connection.Close ();
					connection = null;
					databaseFilePath = value;
				}
			}
		}

		static SQLiteConnection Connection {
			get {
				if (connection == null) {
					Directory.CreateDirectory (Path.GetDirectoryName (Path.GetFullPath (databaseFilePath)));
					connection = new SQLiteConnection (databaseFilePath);
					foreach (Type table in tables)
						connection.CreateTable (table);
				}
				return connection;
			}
		}

		public static bool Exists ()
		{
			return File.Exists (databaseFilePath);
		}

		/// <summary>
		/// Drops and creates the tables again when rebuild is set; otherwise only makes sure they exist.
		/// </summary>
		public static void CreateNew (bool rebuild)
		{
			lock (locker) {
				foreach (Type table in tables) {
					if (rebuild)
						Connection.DropTable (Connection.GetMapping (table));
					Connection.CreateTable (table);
				}
			}
		}

		public static IEnumerable<T> GetItems<T> () where T : IBusinessEntity, new()
		{
			lock (locker) {
				return Connection.Table<T> ().ToList ();
			}
		}

		public static T GetItem<T> (int id) where T : IBusinessEntity, new()
		{
			lock (locker) {
				return Connection.Find<T> (id);
			}
		}

		/// <summary>
		/// A row with DBID 0 is inserted; any other is written under its DBID, even when the table no
		/// longer holds it. Returns the DBID.
		/// </summary>
		public static int SaveItem<T> (T item) where T : IBusinessEntity
		{
			lock (locker) {
				if (item.DBID == 0)
					Connection.Insert (item);
				else
					Connection.InsertOrReplace (item);
				return item.DBID;
			}
		}

		public static void SaveItems<T> (IEnumerable<T> items) where T : IBusinessEntity
		{
			lock (locker) {
				Connection.RunInTransaction (() => {
					foreach (T item in items)
						SaveItem (item);
				});
			}
		}

		public static int ClearTable<T> () where T : IBusinessEntity, new()
		{
			lock (locker) {
				return Connection.DeleteAll<T> ();
			}
		}

		public static int DeleteItem<T> (int id) where T : IBusinessEntity, new()
		{
			lock (locker) {
				return Connection.Delete<T> (id);
			}
		}
	}
}
