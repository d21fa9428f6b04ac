/*
 * Runs DataManager with SqlDaliProvider over SqlClient against a local server. It covers
 * DaliObject subclasses and plain classes through insert, load, update, save, find, count and
 * delete, and also transactions, both conflict options, the object cache and the SQL text the
 * manager builds. SqlServerFixture creates the server and tables once, and xUnit hands that same
 * fixture to every test in the class. Rows therefore persist between tests, so tests that count
 * rows either clear the table first or filter by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Lornerel.Dali;
using Xunit;

#pragma warning disable 618

namespace Lornerel.Dali.Tests.Sql
{
	[DaliClass(TableName = "Person")]
	public class Person : DaliObject
	{
		public int Id;
		public string Name;
		[DaliMember(ColumnName = "Age")]
		public int? Years;
		public decimal Amount;
		public DateTime Born;
	}

	[DaliClass(TableName = "Item")]
	public class Item
	{
		[DaliMember(IsKey = true)]
		public string Code;
		public int? Qty;
		/// <summary>
		/// Weight starts as an empty DaliValue, so tests can set Value or call SetNull on it
		/// directly.
		/// </summary>
		public DaliValue Weight = new DaliValue();
		public Guid Ref { get; set; }
	}

	[DaliClass(TableName = "Doc")]
	public class Doc : DaliObject
	{
		public int Id;
		public string Title;
		[DaliMember(IsRowVersion = true)]
		public int Ver;
	}

	[DaliClass(TableName = "Line")]
	public class Line
	{
		public int Id;
		public int Qty;
		public int? Total;
		public string Note;
	}

	/// <summary>
	/// Starts the SQL Server stand-in (stubs/SqlServer) on a free loopback port with a fresh SQLite
	/// file and creates the tables through SqlClient.
	/// </summary>
	public class SqlServerFixture : IDisposable
	{
		private readonly SqlServerStandIn.Server server;
		private readonly string file = Path.Combine(Path.GetTempPath(), "dali-" + Guid.NewGuid().ToString("N") + ".db");
		public readonly string ConnectionString;

		public SqlServerFixture()
		{
			server = new SqlServerStandIn.Server(file);
			// Start(0) returns the port the server got, and that port goes into Data Source as
			// host,port.
			ConnectionString = "Data Source=127.0.0.1," + server.Start(0) + ";Initial Catalog=dali;User ID=dali;Password=dali";
			// Person and Doc get their Id from AUTOINCREMENT, and Item's key is text the caller
			// sets. Line.Total is computed as twice Qty. The DocVer trigger adds one to Ver
			// whenever Title is updated, which the row-version test counts on.
			Execute("CREATE TABLE [Person] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] nvarchar(50) NOT NULL, [Age] int NULL, [Amount] decimal(10,2) NOT NULL, [Born] datetime NULL);"
				+ "CREATE TABLE [Item] ([Code] nvarchar(10) NOT NULL PRIMARY KEY, [Qty] int NULL, [Weight] float NULL, [Ref] uniqueidentifier NULL);"
				+ "CREATE TABLE [Doc] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Title] nvarchar(50) NULL, [Ver] bigint NOT NULL DEFAULT 0);"
				+ "CREATE TABLE [Line] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Qty] int NOT NULL, [Total] int AS ([Qty] * 2), [Note] nvarchar(20) NULL);"
				+ "CREATE TRIGGER [DocVer] AFTER UPDATE OF [Title] ON [Doc] BEGIN UPDATE [Doc] SET [Ver] = [Ver] + 1 WHERE [Id] = NEW.[Id]; END");
		}

		public void Execute(string sql)
		{
			using (SqlConnection connection = new SqlConnection(ConnectionString))
			{
				connection.Open();
				new SqlCommand(sql, connection).ExecuteNonQuery();
			}
		}

		public DataManager Manager(ConflictOption conflictOption = ConflictOption.OverwriteChanges)
		{
			// Each call builds a new manager on its own SqlConnection. OverwriteChanges is the
			// default, and the concurrency test passes the stricter options.
			DataManager manager = new DataManager(new SqlDaliProvider(), new SqlConnection(ConnectionString));
			manager.Options.ConflictOption = conflictOption;
			return manager;
		}

		public void Dispose()
		{
			server.Dispose();
			SqlConnection.ClearAllPools();
			File.Delete(file);
		}
	}

	public class SqlDaliProviderTests : IClassFixture<SqlServerFixture>
	{
		private readonly SqlServerFixture db;

		public SqlDaliProviderTests(SqlServerFixture db)
		{
			this.db = db;
		}

		/// <summary>
		/// Name and Amount fill the NOT NULL columns. Born has a time of day, which Load must bring
		/// back unchanged.
		/// </summary>
		private static Person NewPerson(DataManager manager, string name, int? age)
		{
			Person p = manager.Create<Person>();
			p.Name = name;
			p.Years = age;
			p.Amount = 12.5m;
			p.Born = new DateTime(1990, 5, 17, 8, 30, 0);
			return p;
		}

		[Fact]
		public void DaliObjectLifecycle()
		{
			DataManager manager = db.Manager();
			List<EventType> events = new List<EventType>();
			Person p = NewPerson(manager, "Ann", 30);
			p.Inserted += (s, e) => events.Add(e.EventType);
			p.Updated += (s, e) => events.Add(e.EventType);
			Assert.Equal(DataState.New, p.DataState);

			Assert.True(manager.Insert(p));
			Assert.True(p.Id > 0);
			Assert.Equal(DataState.Unchanged, p.DataState);

			Person loaded = manager.Create<Person>();
			loaded.Id = p.Id;
			Assert.True(manager.Load(loaded));
			Assert.Equal("Ann", loaded.Name);
			Assert.Equal(30, loaded.Years);
			Assert.Equal(12.5m, loaded.Amount);
			Assert.Equal(p.Born, loaded.Born);

			p.Name = "Anna";
			Assert.True(manager.Update(p));
			p.Years = null;
			Assert.True(manager.Save(p));
			// Save on a stored object updates it, so Update and Save each raise Updated.
			Assert.Equal("Inserted Updated Updated", string.Join(" ", events));

			Person other = NewPerson(manager, "Saved", 1);
			Assert.True(manager.Save(other));
			Assert.True(other.Id > p.Id);

			Assert.True(manager.Load(loaded));
			Assert.Equal("Anna", loaded.Name);
			Assert.Null(loaded.Years);

			Assert.True(manager.Delete(p));
			Assert.False(manager.Exists(p));
			Assert.True(manager.Exists(other));
		}

		[Fact]
		public void PlainClassLifecycle()
		{
			DataManager manager = db.Manager();
			Item item = new Item { Code = "A1", Qty = 3, Ref = Guid.NewGuid() };
			item.Weight.Value = 2.5;
			Assert.True(manager.Insert(item));
			Assert.True(manager.Exists(item));

			Item loaded = new Item { Code = "A1" };
			Assert.True(manager.Load(loaded));
			Assert.Equal(3, loaded.Qty);
			Assert.Equal(2.5, loaded.Weight.Value);
			Assert.Equal(item.Ref, loaded.Ref);

			item.Qty = null;
			item.Weight.SetNull();
			Assert.True(manager.Update(item));
			Item found = (Item) manager.Find(new Item { Code = "A1" });
			Assert.Null(found.Qty);
			Assert.True(found.Weight.IsNull);

			// Save inserts A2, which doesn't exist yet, and updates A1, which does.
			Assert.True(manager.Save(new Item { Code = "A2", Qty = 7 }));
			item.Qty = 4;
			Assert.True(manager.Save(item));
			Assert.Equal(4, manager.Find<Item>("Code = 'A1'", null)[0].Qty);

			Assert.True(manager.Delete(item));
			Assert.False(manager.Exists(item));
			Assert.Null(manager.Find(new Item { Code = "A1" }));

			// A computed column is read, never written.
			Line line = new Line { Qty = 2, Note = "a" };
			Assert.True(manager.Insert(line));
			line.Qty = 3;
			line.Note = "b";
			Assert.True(manager.Update(line));
			Line reloaded = new Line { Id = line.Id };
			Assert.True(manager.Load(reloaded));
			// Total comes back as 6, twice the updated Qty of 3, so the update changed Qty and
			// left the computed column to the table.
			Assert.Equal(6, reloaded.Total);
			Assert.Equal("b", reloaded.Note);
		}

		[Fact]
		public void FindCountAndDeleteByCriteria()
		{
			DataManager manager = db.Manager();
			// The table is shared with the other tests, so their rows are cleared before anything
			// is counted.
			db.Execute("DELETE FROM [Person]");
			// Each age is name.Length * 10 plus the first letter's character code: Cid is 30 + 67
			// = 97, Bea is 30 + 66 = 96, and Abe is 30 + 65 = 95.
			foreach (string name in new[] { "Cid", "Bea", "Abe" })
				Assert.True(manager.Insert(NewPerson(manager, name, name.Length * 10 + name[0])));

			// The criterion names the member Years, not the column Age. Only 97 and 96 pass > 95,
			// and DESC puts Cid first.
			List<Person> found = manager.Find<Person>("Years > 95", "Years DESC");
			Assert.Equal(new[] { "Cid", "Bea" }, found.ConvertAll(p => p.Name));
			Assert.Equal(DataState.Unchanged, found[0].DataState);
			ArrayList all = manager.Find(typeof(Person), null, "Name");
			Assert.Equal("Abe", ((Person) all[0]).Name);
			Assert.Equal(3, manager.Count<Person>(null));
			Assert.Equal(2, manager.Count<Person>("Name <> 'Abe'"));

			Assert.Equal(1, manager.Delete<Person>("Name = 'Cid'"));
			Assert.Equal(2, manager.Count<Person>(null));
		}

		[Fact]
		public void TransactionsCommitAndRollBack()
		{
			DataManager manager = db.Manager();
			manager.Options.UseTransactions = true;
			manager.Options.IsolationLevel = IsolationLevel.Serializable;
			Person kept = NewPerson(manager, "Kept", 5);
			Assert.True(manager.Insert(kept));
			manager.Options.IsolationLevel = IsolationLevel.Unspecified;
			kept.Name = "Kept2";
			Assert.True(manager.Update(kept));

			SqlConnection connection = new SqlConnection(db.ConnectionString);
			DataManager external = new DataManager(new SqlDaliProvider(), connection);
			connection.Open();
			SqlTransaction transaction = connection.BeginTransaction();
			// The external manager uses the caller's open connection and transaction. After the
			// Rollback, RemoveTransaction detaches the transaction, so the next Count runs without
			// it and finds no Dropped row.
			external.SetTransaction(transaction);
			Person dropped = NewPerson(external, "Dropped", 6);
			Assert.True(external.Insert(dropped));
			Assert.Equal(1, external.Count<Person>("Name = 'Dropped'"));
			transaction.Rollback();
			external.RemoveTransaction();

			Assert.Equal(0, external.Count<Person>("Name = 'Dropped'"));
			// The other manager never sees Dropped either, while Kept2 was committed through its
			// own transactions.
			Assert.False(manager.Exists(dropped));
			Assert.Equal(1, manager.Count<Person>("Name = 'Kept2'"));
			connection.Close();
		}

		[Fact]
		public void ChangedRowRaisesConcurrencyException()
		{
			// With CompareAllSearchableValues, a column changed by someone else makes Update and
			// Delete throw. The updates to null and then to 41 show that a null Age still matches.
			DataManager mine = db.Manager(ConflictOption.CompareAllSearchableValues);
			Person p = NewPerson(mine, "Con", 40);
			Assert.True(mine.Insert(p));
			p.Years = null;
			Assert.True(mine.Update(p));
			p.Years = 41;
			Assert.True(mine.Update(p));

			db.Execute("UPDATE [Person] SET [Age] = 99 WHERE [Id] = " + p.Id);
			p.Name = "Mine";
			Assert.Throws<DaliConcurrencyException>(() => mine.Update(p));
			Assert.Throws<DaliConcurrencyException>(() => mine.Delete(p));
			// Load refreshes the object to the stored Age of 99, after which Delete matches again.
			Assert.True(mine.Load(p));
			Assert.True(mine.Delete(p));
			// A row whose Age is null from the start can also be inserted and deleted under this
			// option.
			Person ageless = NewPerson(mine, "Ageless", null);
			Assert.True(mine.Insert(ageless));
			Assert.True(mine.Delete(ageless));

			DataManager versioned = db.Manager(ConflictOption.CompareRowVersion);
			versioned.Options.UseTransactions = true;
			Doc doc = versioned.Create<Doc>();
			doc.Title = "v0";
			Assert.True(versioned.Insert(doc));
			doc.Title = "v1";
			Assert.True(versioned.Update(doc));
			// The trigger raised Ver from 0 to 1, and Update read the new version back into doc.
			Assert.Equal(1, doc.Ver);

			db.Execute("UPDATE [Doc] SET [Title] = 'theirs' WHERE [Id] = " + doc.Id);
			doc.Title = "v2";
			// The outside title change raised Ver to 2 while doc still holds 1, so the version
			// compare fails.
			Assert.Throws<DaliConcurrencyException>(() => versioned.Update(doc));
			// The failed update is rolled back: the row is free and the manager works on.
			db.Execute("UPDATE [Doc] SET [Title] = 'free' WHERE [Id] = " + doc.Id);
			Assert.True(versioned.Load(doc));
			Assert.Equal("free", doc.Title);
		}

		[Fact]
		public void CacheAndObjectCreated()
		{
			DataManager manager = db.Manager();
			// With a cache set, Find returns the inserted instance itself. Loading a second
			// instance whose key is already cached throws ObjectNotLoadableException.
			manager.Cache = new WeakHashtable();
			List<IDaliObject> created = new List<IDaliObject>();
			manager.ObjectCreated += (s, e) => created.Add(e.TheObject);
			Person p = NewPerson(manager, "Cached", 7);
			Assert.True(manager.Insert(p));
			// Create<Person> raised ObjectCreated once, for p.
			Assert.Equal(new IDaliObject[] { p }, created);

			Item item = new Item { Code = "C1", Qty = 1 };
			Assert.True(manager.Insert(item));
			Assert.Same(item, manager.Find(new Item { Code = "C1" }));
			Assert.Throws<ObjectNotLoadableException>(() => manager.Load(new Item { Code = "C1" }));

			List<Person> first = manager.Find<Person>("Name = 'Cached'", null);
			// A repeated Find returns the same cached Person, one that ObjectCreated has reported.
			Assert.Same(first[0], manager.Find<Person>("Name = 'Cached'", null)[0]);
			Assert.Contains(first[0], created);
		}

		[Fact]
		public void StatementsNameTheTableAndColumns()
		{
			DataManager manager = db.Manager();
			// Statements bracket the column names and use @ parameters named after the columns, so
			// Years appears as [Age] and @Age.
			Assert.Equal("SELECT [Id], [Name], [Age], [Amount], [Born] \n  FROM [Person] \n WHERE [Id] = @Id", manager.GetSelectStatement(typeof(Person)));
			// The generated Id is left out of the INSERT, and only the text up to the first
			// semicolon is checked.
			Assert.StartsWith("INSERT INTO [Person] \n       ([Name], [Age], [Amount], [Born]) \nVALUES (@Name, @Age, @Amount, @Born);", manager.GetInsertStatement(typeof(Person)));
			Assert.Equal("UPDATE [Person] \n   SET [Name] = @Name, [Age] = @Age, [Amount] = @Amount, [Born] = @Born \n WHERE [Id] = @Id", manager.GetUpdateStatement(typeof(Person)));
			Assert.Equal("DELETE \n  FROM [Item] \n WHERE [Code] = @Code", manager.GetDeleteStatement(typeof(Item)));
		}

		[Fact]
		public void NullKeyFieldIsRefused()
		{
			DataManager manager = db.Manager();
			// An Item with no Code can't be located, so Load, Exists and Delete all refuse it.
			Assert.Throws<NullKeyFieldException>(() => manager.Load(new Item()));
			Assert.Throws<NullKeyFieldException>(() => manager.Exists(new Item()));
			Assert.Throws<NullKeyFieldException>(() => manager.Delete(new Item()));
		}
	}
}
