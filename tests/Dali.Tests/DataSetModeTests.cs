/*
 * Exercises DataManager over an in-memory DataSet: Db.Manager builds Person and Item tables and
 * wraps them in a DsDaliProvider. The tests then drive object lifecycles, filtered queries,
 * caching and value conversion, and check the results straight in the DataTable rows. Each test
 * builds its own DataSet and manager, so no state carries from one test to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
using Lornerel.Dali;
using Xunit;

namespace Lornerel.Dali.Tests.Ds
{
	/// <summary>
	/// Maps by field name to the Person table, where Id is the auto-increment key that the insert
	/// fills in on the object.
	/// </summary>
	[DaliClass(TableName = "Person")]
	public class Person : DaliObject
	{
		public int Id;
		public string Name;
		public int Age;
	}

	/// <summary>
	/// Code is the key, and Label is stored in the Title column. The table checks read Title, while
	/// filters and sort orders in the queries use Label.
	/// </summary>
	[DaliClass(TableName = "Item")]
	public class Item
	{
		[DaliMember(IsKey = true)]
		public string Code;
		public int Qty;
		[DaliMember(ColumnName = "Title")]
		public string Label { get; set; }
	}

	/// <summary>
	/// Its table is added only by FindConvertsAsLoadDoes. N checks that a DBNull cell becomes null,
	/// and Note checks that a string cell lands in the TextBox's Text.
	/// </summary>
	[DaliClass(TableName = "Opt")]
	public class Opt
	{
		public int Id;
		public int? N;
		public TextBox Note = new TextBox();
	}

	internal static class Db
	{
		// A DataSet with the tables the test classes map to, and an ungated manager over it.
		internal static DataManager Manager(out DataSet ds)
		{
			ds = new DataSet();
			DataTable person = ds.Tables.Add("Person");
			DataColumn id = person.Columns.Add("Id", typeof(int));
			id.AutoIncrement = true;
			// With seed 1, the first insert gets Id 1 and the second gets Id 2, as
			// DaliObjectLifecycle asserts.
			id.AutoIncrementSeed = 1;
			person.PrimaryKey = new[] { id };
			person.Columns.Add("Name", typeof(string));
			person.Columns.Add("Age", typeof(int));

			DataTable item = ds.Tables.Add("Item");
			item.PrimaryKey = new[] { item.Columns.Add("Code", typeof(string)) };
			item.Columns.Add("Qty", typeof(int));
			item.Columns.Add("Title", typeof(string));
			// The cast picks the constructor overload that takes an IDbConnection for the null
			// argument.
			return new DataManager(new DsDaliProvider(ds), (IDbConnection)null);
		}
	}

	public class DataSetModeTests
	{
		[Fact]
		public void DaliObjectLifecycle()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			DataTable table = ds.Tables["Person"];

			Person ann = dm.Create<Person>();
			ann.Name = "Ann";
			ann.Age = 30;
			Assert.True(dm.Insert(ann));
			Assert.Equal(1, ann.Id);
			Assert.Equal(DataState.Unchanged, ann.DataState);

			Person bob = dm.Create<Person>();
			bob.Name = "Bob";
			bob.Age = 5;
			// Save on a new object inserts it and gives it Id 2. Later, Save on the loaded object
			// updates its row instead, so the row count stays at 2.
			Assert.True(dm.Save(bob));
			Assert.Equal(2, bob.Id);
			Assert.Equal(2, table.Rows.Count);

			Person loaded = dm.Create<Person>();
			loaded.Id = 1;
			Assert.True(dm.Load(loaded));
			Assert.Equal("Ann", loaded.Name);
			Assert.Equal(30, loaded.Age);

			loaded.Age = 31;
			Assert.True(dm.Update(loaded));
			Assert.Equal(31, table.Rows.Find(1)["Age"]);
			loaded.Name = "Anna";
			Assert.True(dm.Save(loaded));
			Assert.Equal("Anna", table.Rows.Find(1)["Name"]);
			Assert.Equal(2, table.Rows.Count);

			Assert.True(dm.Exists(bob));
			Assert.True(dm.Delete(bob));
			Assert.Equal(DataState.Deleted, bob.DataState);
			// Once deleted, Bob is gone for Exists and for Count, which leaves only Ann.
			Assert.False(dm.Exists(bob));
			Assert.Equal(1, dm.Count<Person>(null));
		}

		[Fact]
		public void PlainClassLifecycle()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			DataTable table = ds.Tables["Item"];

			Assert.True(dm.Insert(new Item { Code = "a", Qty = 3, Label = "Apple" }));
			Assert.True(dm.Save(new Item { Code = "b", Qty = 5, Label = "Bean" }));
			Assert.Equal(5, table.Rows.Find("b")["Qty"]);
			Assert.Equal("Apple", table.Rows.Find("a")["Title"]);

			Item a = new Item { Code = "a" };
			Assert.True(dm.Load(a));
			Assert.Equal(3, a.Qty);
			Assert.Equal("Apple", a.Label);
			Item b = (Item)dm.Find(new Item { Code = "b" });
			Assert.Equal(5, b.Qty);
			Assert.Equal("Bean", b.Label);
			// Find gives null, not an exception, when no row has the key.
			Assert.Null(dm.Find(new Item { Code = "zz" }));

			a.Qty = 4;
			Assert.True(dm.Update(a));
			Assert.Equal(4, table.Rows.Find("a")["Qty"]);
			b.Qty = 7;
			Assert.True(dm.Save(b));
			Assert.Equal(7, table.Rows.Find("b")["Qty"]);

			Assert.True(dm.Exists(a));
			Assert.True(dm.Delete(a));
			Assert.False(dm.Exists(a));
			Assert.False(dm.Load(new Item { Code = "a" }));
		}

		[Fact]
		public void QueriesUseMemberNames()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			foreach (string s in new[] { "Pear", "Apple", "Fig", "Kiwi" })
				dm.Insert(new Item { Code = s.ToLower(), Qty = s.Length, Label = s });
			ds.AcceptChanges();

			// Qty is the name's length (Pear 4, Apple 5, Fig 3, Kiwi 4), so Qty > 3 drops Fig and
			// Label DESC orders the rest as Pear, Kiwi, Apple.
			List<Item> items = dm.Find<Item>("Qty > 3", "Label DESC");
			Assert.Equal(new[] { "Pear", "Kiwi", "Apple" }, items.ConvertAll(i => i.Label));
			Assert.Equal(1, dm.Find<Item>("Label = 'Fig'", null).Count);
			ArrayList all = dm.Find(typeof(Item), "Qty >= 0", "Label");
			Assert.Equal("Apple", ((Item)all[0]).Label);

			Assert.Equal(3, dm.Count<Item>("Qty > 3"));
			// A filtered Delete returns the number of rows removed, here 2, which leaves Apple and
			// Fig.
			Assert.Equal(2, dm.Delete<Item>("Label = 'Pear' OR Label = 'Kiwi'"));
			Assert.Equal(2, dm.Count(typeof(Item), null));
			Assert.Equal(2, dm.Find<Item>(null, null).Count);
			Assert.Equal(2, dm.Find(typeof(Item), null, null).Count);
		}

		[Fact]
		public void CacheAndObjectCreated()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			List<IDaliObject> created = new List<IDaliObject>();
			dm.ObjectCreated += (s, e) => { Assert.Same(dm, s); created.Add(e.TheObject); };
			Person p = dm.Create<Person>();
			Assert.Same(p, Assert.Single(created));
			p.Name = "Ann";
			dm.Insert(p);

			// With either kind of cache, two Finds that reach the same row must give the same
			// instance, and that instance must have passed through ObjectCreated.
			foreach (IDictionary cache in new IDictionary[] { new Hashtable(), new WeakHashtable() })
			{
				dm.Cache = cache;
				List<Person> first = dm.Find<Person>(null, null);
				List<Person> second = dm.Find<Person>("Name = 'Ann'", null);
				Assert.Same(first[0], second[0]);
				Assert.Contains(first[0], created);
				Assert.Equal(DataState.Unchanged, second[0].DataState);
				// Load on an object that the cache already holds throws
				// ObjectNotLoadableException.
				Assert.Throws<ObjectNotLoadableException>(() => dm.Load(first[0]));
			}

			dm.Cache = new Hashtable();
			Item a = new Item { Code = "a", Label = "A" };
			dm.Insert(a);
			// With a cache set, Find by key returns the very object that was inserted, not a new
			// one.
			Assert.Same(a, dm.Find(new Item { Code = "a" }));
		}

		[Fact]
		public void FindConvertsAsLoadDoes()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			DataTable table = ds.Tables.Add("Opt");
			table.PrimaryKey = new[] { table.Columns.Add("Id", typeof(int)) };
			table.Columns.Add("N", typeof(int));
			table.Columns.Add("Note", typeof(string));
			table.Rows.Add(1, 5, "five");
			// Row 2 has a null N, which must come back as a null int? from both Find overloads.
			table.Rows.Add(2, null, "none");

			List<Opt> found = dm.Find<Opt>("Id > 0", "Id");
			Assert.Equal(new int?[] { 5, null }, found.ConvertAll(o => o.N));
			Assert.Equal(new[] { "five", "none" }, found.ConvertAll(o => o.Note.Text));
			Assert.Null(((Opt)dm.Find(typeof(Opt), "Id > 0", "Id")[1]).N);
		}
	}
}
