/*
 * Maps ASP.NET web controls held as members onto the columns of an Order table in a DataSet. Each
 * supported control's value is written on Insert and set again on Load, and a row of DBNulls
 * resets the controls. ImageForm maps to the same table through an Image, a control the manager
 * refuses.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Lornerel.Dali;
using Xunit;

namespace Lornerel.Dali.Tests.Ds
{
	[DaliClass(TableName = "Order")]
	public class OrderForm
	{
		[DaliMember(IsKey = true)]
		public string Code;
		public Label Note = new Label();
		public TextBox Title = new TextBox();
		public CheckBox Paid = new CheckBox();
		public Calendar Due = new Calendar();
		public ListBox Kind = new ListBox();

		public OrderForm()
		{
			// Kind needs its items before SelectedValue can pick "small".
			Kind.Items.Add("big");
			Kind.Items.Add("small");
		}
	}

	[DaliClass(TableName = "Order")]
	public class ImageForm
	{
		[DaliMember(IsKey = true)]
		public string Code;
		public Image Note = new Image();
	}

	public class WebControlTests
	{
		[Fact]
		public void ControlsAsMembers()
		{
			DataSet ds;
			DataManager dm = Db.Manager(out ds);
			DataTable table = ds.Tables.Add("Order");
			table.PrimaryKey = new[] { table.Columns.Add("Code", typeof(string)) };
			table.Columns.Add("Note", typeof(string));
			table.Columns.Add("Title", typeof(string));
			table.Columns.Add("Paid", typeof(bool));
			table.Columns.Add("Due", typeof(DateTime));
			table.Columns.Add("Kind", typeof(string));

			OrderForm form = new OrderForm { Code = "o1" };
			form.Note.Text = "urgent";
			form.Title.Text = "Chairs";
			form.Paid.Checked = true;
			form.Due.SelectedDate = new DateTime(2021, 3, 4);
			form.Kind.SelectedValue = "small";
			Assert.True(dm.Insert(form));
			// The row holds each control's value: the Text of Label and TextBox, CheckBox.Checked,
			// Calendar.SelectedDate and ListBox.SelectedValue.
			Assert.Equal(new object[] { "o1", "urgent", "Chairs", true, new DateTime(2021, 3, 4), "small" }, table.Rows.Find("o1").ItemArray);

			OrderForm loaded = new OrderForm { Code = "o1" };
			Assert.True(dm.Load(loaded));
			Assert.Equal("urgent", loaded.Note.Text);
			Assert.Equal("Chairs", loaded.Title.Text);
			Assert.True(loaded.Paid.Checked);
			Assert.Equal(new DateTime(2021, 3, 4), loaded.Due.SelectedDate);
			Assert.Equal("small", loaded.Kind.SelectedValue);

			table.Rows.Add("o2");
			loaded = new OrderForm { Code = "o2" };
			// The selection made here is cleared by Load because Kind's column is DBNull, which
			// leaves SelectedValue empty. The Calendar gets today's date and the CheckBox gets
			// false.
			loaded.Kind.SelectedIndex = 0;
			Assert.True(dm.Load(loaded));
			Assert.Equal("", loaded.Title.Text);
			Assert.False(loaded.Paid.Checked);
			Assert.Equal(DateTime.Today, loaded.Due.SelectedDate);
			Assert.Equal("", loaded.Kind.SelectedValue);

			Assert.Throws<UnsupportedWebControlException>(() => dm.Insert(new ImageForm { Code = "o3" }));
		}
	}
}
