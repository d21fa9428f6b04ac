using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Shown for "Not Listed". It is not a Base20ProviderControl, so ConnectionForm asks it for
	/// no connection string and reads no tables through it.
	/// </summary>
	public class Non20Control : System.Windows.Forms.UserControl
	{
		#region Private Members
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor
		public Non20Control()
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
			System.Windows.Forms.Label label1;
			label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// label1
			//
			label1.Location = new System.Drawing.Point(3, 1);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(362, 80);
			label1.TabIndex = 0;
			label1.Text = "The data provider for this database is not listed. DaliStudio reads tables only through a .NET 2.0 data provider that is registered on this machine. Install and register the provider, then choose it from the list above.";
			//
			// Non20Control
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(label1);
			this.Name = "Non20Control";
			this.Size = new System.Drawing.Size(386, 110);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
