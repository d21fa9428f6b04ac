using System;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Base of the settings controls for providers registered with DbProviderFactories.
	/// ConnectionForm hands its DataConnection on before the control is shown; a derived control
	/// binds its fields to it in its Load and builds the connection string from what is filled in.
	/// </summary>
	public class Base20ProviderControl : System.Windows.Forms.UserControl
	{
		#region Private Members
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The connection the derived controls bind to. Bindings are added on Load, so it must be
		/// set before the control is first shown.
		/// </summary>
		protected DataConnection dataConnection;
		#endregion

		#region Constructor
		public Base20ProviderControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion

		#region Properties
		public DataConnection DataConnection
		{
			get { return dataConnection; }
			set { dataConnection = value; }
		}

		/// <summary>
		/// False when a required field is empty; LastError then says which.
		/// </summary>
		public virtual bool IsValid
		{
			get { return true; }
		}

		/// <summary>
		/// The message of the last IsValid that failed, empty after one that passed.
		/// </summary>
		public virtual string LastError
		{
			get { return ""; }
		}

		public virtual string ConnectionString
		{
			get { return ""; }
		}

		/// <summary>
		/// A space, as ConnectionForm uses for a provider without quote characters.
		/// </summary>
		public virtual char QuoteStart
		{
			get { return ' '; }
		}

		public virtual char QuoteEnd
		{
			get { return ' '; }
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
			this.SuspendLayout();
			//
			// Base20ProviderControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Base20ProviderControl";
			this.Size = new System.Drawing.Size(368, 285);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
