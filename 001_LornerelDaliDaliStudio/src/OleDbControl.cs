using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Takes a whole connection string as typed, for the OLE DB and ODBC providers, whose keys
	/// depend on the driver behind them.
	/// </summary>
	public class OleDbControl : Lornerel.Dali.DaliStudio.Base20ProviderControl
	{
		#region Private Members
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox connectStringTextBox;
		private string lastErrorMessage = "";
		#endregion

		public override bool IsValid
		{
			get
			{
				// populate last error message
				if (connectStringTextBox.Text.Length == 0)
				{
					lastErrorMessage = "Please specify a connection string.";
				}
				else
				{
					lastErrorMessage = "";
				}

				return (lastErrorMessage.Length == 0);
			}
		}

		public override string LastError
		{
			get
			{
				return lastErrorMessage;
			}
		}

		#region Constructor
		public OleDbControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion 

		#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer Methods
		private void InitializeComponent()
		{
			this.connectStringTextBox = new System.Windows.Forms.TextBox();
			System.Windows.Forms.Label label5;
			label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// label5
			//
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(2, 1);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(94, 13);
			label5.TabIndex = 11;
			label5.Text = "&Connection string:";
			//
			// connectStringTextBox
			//
			this.connectStringTextBox.Location = new System.Drawing.Point(3, 17);
			this.connectStringTextBox.Multiline = true;
			this.connectStringTextBox.Name = "connectStringTextBox";
			this.connectStringTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.connectStringTextBox.Size = new System.Drawing.Size(362, 80);
			this.connectStringTextBox.TabIndex = 12;
			//
			// OleDbControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.connectStringTextBox);
			this.Controls.Add(label5);
			this.Name = "OleDbControl";
			this.Size = new System.Drawing.Size(386, 110);
			this.Load += new System.EventHandler(this.OleDbControl_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void OleDbControl_Load(object sender, System.EventArgs e)
		{
			// bind to our data connection
			connectStringTextBox.DataBindings.Add(new Binding("Text", dataConnection, "ConnectString", false, DataSourceUpdateMode.OnPropertyChanged));
		}

		#region Get Connectionstring
		/// <summary>
		/// The text as typed. QuoteStart and QuoteEnd are left at the base's spaces, because the
		/// quote characters depend on the driver.
		/// </summary>
		public override string ConnectionString
		{
			get
			{
				return connectStringTextBox.Text;
			}
		}
		#endregion
	}
}
