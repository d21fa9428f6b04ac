/*
 * Exercises DataManager's rules on the manager and DataSet that Db.Manager returns. It covers
 * object states and the exceptions each wrong call raises, the order of the changing and changed
 * events and how aborting stops them, key checks, the Explicit options, and how each form of null
 * maps to DBNull and back. Reading, NoKey and Part are mapped only in the tests that add their
 * tables to the DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lornerel.Dali;
using Xunit;

namespace Lornerel.Dali.Tests.Ds
{
	[DaliClass(TableName = "Reading")]
	public class Reading
	{
		[DaliMember(IsKey = true)]
		public int Id;
		public int? Opt;
		public DaliValue Dv;
		public int Legacy;
		public DateTime When;
	}

	public class NoKey
	{
		public string Name;
	}

	public class Part
	{
		public int Id;
		public string Name;
	}

	public class RulesTests
	{
		[Fact]
		public void DataStateRulesWithObjectState()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			dm.Options.UseObjectState = true;

			Person p = dm.Create<Person>();
			Assert.Equal(DataState.New, p.DataState);
			// With UseObjectState on, a New object can be inserted but not updated. Once inserted
			// it is Unchanged, a second Insert throws, and Update returns false because nothing
			// changed.
			Assert.Throws<ObjectUpdateException>(() => dm.Update(p));
			Assert.True(dm.Insert(p));
			Assert.Equal(DataState.Unchanged, p.DataState);
			Assert.Throws<ObjectAlreadyExistsException>(() => dm.Insert(p));
			Assert.False(dm.Update(p));

			string changed = null;
			p.Changed += (s, e) => changed = e.FieldName;
			p.SetValue("Age", 40);
			Assert.Equal("Age", changed);
			Assert.Equal(DataState.Modified, p.DataState);
			Assert.True(dm.Save(p));
			Assert.Equal(DataState.Unchanged, p.DataState);
			Assert.Equal(40, ds.Tables["Person"].Rows.Find(p.Id)["Age"]);

			Assert.True(dm.Delete(p));
			Assert.Equal(DataState.Deleted, p.DataState);
			// Deleting an object that is already Deleted still returns true, but updating it
			// throws, and so does deleting one that was never inserted.
			Assert.True(dm.Delete(p));
			Assert.Throws<ObjectUpdateException>(() => dm.Update(p));
			Assert.Throws<ObjectDeleteException>(() => dm.Delete(dm.Create<Person>()));
		}

		[Fact]
		public void EventsRunInOrderAndAbortStops()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			DataTable table = ds.Tables["Person"];
			Person p = dm.Create<Person>();
			List<string> log = new List<string>();
			string abort = null;
			// One handler serves every changing event: it logs the event type and aborts only the
			// step named in abort, so each block below chooses which step to stop.
			DaliObjectChangingEventHandler changing = (s, e) => { log.Add(e.EventType.ToString()); e.Abort = e.EventType.ToString() == abort; };
			DaliObjectChangedEventHandler done = (s, e) => log.Add(e.EventType + " " + e.ChangeStatus);
			p.Loading += changing; p.Inserting += changing; p.Updating += changing; p.Saving += changing; p.Deleting += changing;
			p.Loaded += done; p.Inserted += done; p.Updated += done; p.Saved += done; p.Deleted += done;
			p.Aborted += (s, e) => log.Add("Aborted");

			abort = "Inserting";
			Assert.False(dm.Insert(p));
			Assert.Equal(0, table.Rows.Count);
			Assert.Equal(new[] { "Inserting", "Aborted", "Inserted Aborted" }, log);

			log.Clear();
			abort = null;
			Assert.True(dm.Save(p));
			// Save on an object not yet stored tries an update first, reports NoChange when no row
			// is touched, falls back to an insert, and then reports Saved.
			Assert.Equal(new[] { "Saving", "Updating", "Updated NoChange", "Inserting", "Inserted Successful", "Saved Successful" }, log);

			log.Clear();
			abort = "Loading";
			Assert.False(dm.Load(p));
			abort = "Updating";
			Assert.False(dm.Update(p));
			abort = "Deleting";
			Assert.False(dm.Delete(p));
			Assert.Equal(1, table.Rows.Count);
			// Each aborted call returns false and leaves in place the one row Save wrote.
			Assert.Equal(new[] { "Loading", "Aborted", "Loaded Aborted", "Updating", "Aborted", "Updated Aborted", "Deleting", "Deleted Aborted" }, log);
		}

		[Fact]
		public void KeyRules()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			ds.Tables.Add("NoKey").Columns.Add("Name", typeof(string));
			// An Item whose key Code is null is refused, and the exception message names Code.
			NullKeyFieldException e = Assert.Throws<NullKeyFieldException>(() => dm.Insert(new Item { Label = "x" }));
			Assert.Contains("Code", e.Message);
			Assert.Throws<NoKeyFieldsException>(() => dm.Load(new NoKey { Name = "x" }));

			// A required column without a member is no key, and its value has nowhere to go.
			DataTable part = ds.Tables.Add("Part");
			part.PrimaryKey = new[] { part.Columns.Add("Id", typeof(int)) };
			part.Columns.Add("Name", typeof(string));
			part.Columns.Add("Maker", typeof(string)).AllowDBNull = false;
			part.Rows.Add(1, "Bolt", "Acme");
			// Part has no Dali attributes, yet Load finds row 1 by Id, the table's primary key
			// column, and fills Name.
			Part bolt = new Part { Id = 1 };
			Assert.True(dm.Load(bolt));
			Assert.Equal("Bolt", bolt.Name);

			// Keys give the hash even where the manager is the default one.
			DataManager.Default = dm;
			try
			{
				Person made = new Person { Id = 7 };
				Person created = dm.Create<Person>();
				created.Id = 7;
				Assert.True(made.Equals(created));
			}
			finally
			{
				// Reset so later tests don't run with this manager as the default.
				DataManager.Default = null;
			}
		}

		[Fact]
		public void ExplicitOptionsLimitMapping()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			dm.Options.ExplicitMembers = true;
			// Under ExplicitMembers, Qty's column stays DBNull while Code and Label are written.
			dm.Insert(new Item { Code = "a", Qty = 3, Label = "A" });
			Assert.Equal(new object[] { "a", DBNull.Value, "A" }, ds.Tables["Item"].Rows.Find("a").ItemArray);

			dm = Db.Manager(out ds);
			dm.Options.ExplicitColumnNames = true;
			// ExplicitColumnNames turns a member without a named column into an error.
			// ExplicitTableNames does the same for a class without DaliClass, even for Count.
			Assert.Throws<NoColumnNameException>(() => dm.Insert(new Item { Code = "a" }));
			dm.Options.ExplicitTableNames = true;
			Assert.Throws<NoDaliClassAttributeException>(() => dm.Count<NoKey>(null));
		}

		[Fact]
		public void NullsConvertBothWays()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			DataTable table = ds.Tables.Add("Reading");
			table.PrimaryKey = new[] { table.Columns.Add("Id", typeof(int)) };
			table.Columns.Add("Opt", typeof(int));
			table.Columns.Add("Dv", typeof(int));
			table.Columns.Add("Legacy", typeof(int));
			table.Columns.Add("When", typeof(DateTime));

			// Row 1 stores every null form at once: the unset int? Opt, an empty DaliValue, and
			// the DaliNull sentinels for int and DateTime. All four become DBNull.
			dm.Insert(new Reading { Id = 1, Dv = new DaliValue(), Legacy = DaliNull.Int32, When = DaliNull.DateTime });
			dm.Insert(new Reading { Id = 2, Opt = 5, Dv = new DaliValue(7), Legacy = 3, When = new DateTime(2020, 1, 2) });
			Assert.Equal(new object[] { 1, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value }, table.Rows.Find(1).ItemArray);
			Assert.Equal(new object[] { 2, 5, 7, 3, new DateTime(2020, 1, 2) }, table.Rows.Find(2).ItemArray);

			Reading r = new Reading { Id = 1 };
			Assert.True(dm.Load(r));
			Assert.Null(r.Opt);
			Assert.True(r.Dv.IsNull);
			Assert.True(DaliNull.IsNull(r.Legacy));
			Assert.True(DaliNull.IsNull((object)r.When));

			r = new Reading { Id = 2 };
			Assert.True(dm.Load(r));
			Assert.Equal(5, r.Opt);
			Assert.Equal(7, r.Dv.Value);
			Assert.Equal(3, r.Legacy);

			r.Opt = null;
			// Nulling each form again and updating writes DBNull over 5, 7 and 3, while When keeps
			// its date.
			r.Dv.SetNull();
			r.Legacy = DaliNull.Int32;
			Assert.True(dm.Update(r));
			Assert.Equal(new object[] { 2, DBNull.Value, DBNull.Value, DBNull.Value, new DateTime(2020, 1, 2) }, table.Rows.Find(2).ItemArray);
			Assert.Throws<ArgumentException>(() => new DaliValue("text"));
		}
	}
}
