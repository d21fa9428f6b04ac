using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Steps through a start page, each of WizardControls whose Display is true, and an end page,
	/// with the header and body of the current page on top. Finish closes with DialogResult.OK,
	/// Cancel with DialogResult.Cancel; the pages write into BindingObject as they are edited, so
	/// callers hand in a copy they can drop.
	/// </summary>
	public class WizardForm : System.Windows.Forms.Form
	{
		private object bindingObject;
		private string startPageHeader = "";
		private string startPageBody = "";
		private string endPageHeader = "";
		private string endPageBody = "";
		private IWizardPageControl[] wizardControls = new IWizardPageControl[0];
		/// <summary>
		/// The start page, WizardControls and the end page, in the order they are stepped through.
		/// </summary>
		private List<IWizardPageControl> pages;
		private int currentIndex;

		public WizardForm()
		{
			InitializeComponent();
		}

		#region Properties

		public string Title
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>
		/// Handed to each page before it is first shown.
		/// </summary>
		public object BindingObject
		{
			get { return bindingObject; }
			set { bindingObject = value; }
		}

		public string StartPageHeader
		{
			get { return startPageHeader; }
			set { startPageHeader = value; }
		}

		public string StartPageBody
		{
			get { return startPageBody; }
			set { startPageBody = value; }
		}

		public string EndPageHeader
		{
			get { return endPageHeader; }
			set { endPageHeader = value; }
		}

		public string EndPageBody
		{
			get { return endPageBody; }
			set { endPageBody = value; }
		}

		/// <summary>
		/// The pages between the start and end pages; each must be a Control. Set before the form
		/// loads.
		/// </summary>
		public IWizardPageControl[] WizardControls
		{
			get { return wizardControls; }
			set { wizardControls = value; }
		}

		#endregion

		private void WizardForm_Load(object sender, EventArgs e)
		{
			WizardPageControl startPage = new WizardPageControl();
			startPage.Header = StartPageHeader;
			startPage.Body = StartPageBody;
			WizardPageControl endPage = new WizardPageControl();
			endPage.Header = EndPageHeader;
			endPage.Body = EndPageBody;

			// PreviousPage is handed on here rather than when a page is shown, since a page's
			// Display may read it before the page is ever shown.
			for (int i = 0; i < WizardControls.Length; i++)
			{
				WizardControls[i].BindingObject = BindingObject;
				if (i > 0)
					WizardControls[i].PreviousPage = WizardControls[i - 1];
			}

			pages = new List<IWizardPageControl>();
			pages.Add(startPage);
			pages.AddRange(WizardControls);
			pages.Add(endPage);

			ShowPage(0);
		}

		/// <summary>
		/// A page is added to the form the first time it is shown, so its Load runs then and
		/// binds to BindingObject.
		/// </summary>
		private void ShowPage(int index)
		{
			IWizardPageControl page = pages[index];
			Control pageControl = (Control) page;

			if (!pagePanel.Controls.Contains(pageControl))
			{
				pageControl.Dock = DockStyle.Fill;
				pagePanel.Controls.Add(pageControl);
			}

			foreach (Control control in pagePanel.Controls)
				control.Visible = (control == pageControl);

			currentIndex = index;
			headerLabel.Text = page.Header;
			bodyLabel.Text = page.Body;
			backButton.Enabled = index > 0;
			nextButton.Enabled = index < pages.Count - 1;
			finishButton.Enabled = index == pages.Count - 1;
			AcceptButton = finishButton.Enabled ? finishButton : nextButton;
		}

		/// <summary>
		/// Pages whose Display is false are passed over in either direction; the start and end
		/// pages are always shown, so a step always finds a page.
		/// </summary>
		private int FindPage(int index, int step)
		{
			index += step;
			while (!pages[index].Display)
				index += step;
			return index;
		}

		private void backButton_Click(object sender, EventArgs e)
		{
			ShowPage(FindPage(currentIndex, -1));
		}

		/// <summary>
		/// Runs the current page's Validating handlers and stays on the page when any cancels.
		/// </summary>
		private void nextButton_Click(object sender, EventArgs e)
		{
			if (!pages[currentIndex].ValidateChildren())
				return;

			ShowPage(FindPage(currentIndex, 1));
		}

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;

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

		private void InitializeComponent()
		{
			this.headerPanel = new System.Windows.Forms.Panel();
			this.headerLabel = new System.Windows.Forms.Label();
			this.bodyLabel = new System.Windows.Forms.Label();
			this.pagePanel = new System.Windows.Forms.Panel();
			this.lineLabel = new System.Windows.Forms.Label();
			this.backButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.finishButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.headerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerPanel
			// 
			this.headerPanel.BackColor = System.Drawing.SystemColors.Window;
			this.headerPanel.Controls.Add(this.bodyLabel);
			this.headerPanel.Controls.Add(this.headerLabel);
			this.headerPanel.Location = new System.Drawing.Point(0, 0);
			this.headerPanel.Name = "headerPanel";
			this.headerPanel.Size = new System.Drawing.Size(500, 95);
			this.headerPanel.TabIndex = 0;
			// 
			// headerLabel
			// 
			this.headerLabel.AutoSize = true;
			this.headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.headerLabel.Location = new System.Drawing.Point(12, 9);
			this.headerLabel.Name = "headerLabel";
			this.headerLabel.Size = new System.Drawing.Size(0, 13);
			this.headerLabel.TabIndex = 0;
			// 
			// bodyLabel
			// 
			this.bodyLabel.Location = new System.Drawing.Point(24, 28);
			this.bodyLabel.Name = "bodyLabel";
			this.bodyLabel.Size = new System.Drawing.Size(464, 62);
			this.bodyLabel.TabIndex = 1;
			// 
			// pagePanel
			// 
			this.pagePanel.Location = new System.Drawing.Point(0, 0);
			this.pagePanel.Name = "pagePanel";
			this.pagePanel.Size = new System.Drawing.Size(500, 290);
			this.pagePanel.TabIndex = 1;
			// 
			// lineLabel
			// 
			this.lineLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lineLabel.Location = new System.Drawing.Point(0, 290);
			this.lineLabel.Name = "lineLabel";
			this.lineLabel.Size = new System.Drawing.Size(500, 2);
			this.lineLabel.TabIndex = 2;
			// 
			// backButton
			// 
			this.backButton.CausesValidation = false;
			this.backButton.Location = new System.Drawing.Point(170, 302);
			this.backButton.Name = "backButton";
			this.backButton.Size = new System.Drawing.Size(75, 23);
			this.backButton.TabIndex = 3;
			this.backButton.Text = "< Back";
			this.backButton.UseVisualStyleBackColor = true;
			this.backButton.Click += new System.EventHandler(this.backButton_Click);
			// 
			// nextButton
			// 
			this.nextButton.Location = new System.Drawing.Point(251, 302);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(75, 23);
			this.nextButton.TabIndex = 4;
			this.nextButton.Text = "Next >";
			this.nextButton.UseVisualStyleBackColor = true;
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// finishButton
			// 
			this.finishButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.finishButton.Location = new System.Drawing.Point(332, 302);
			this.finishButton.Name = "finishButton";
			this.finishButton.Size = new System.Drawing.Size(75, 23);
			this.finishButton.TabIndex = 5;
			this.finishButton.Text = "Finish";
			this.finishButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.CausesValidation = false;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(413, 302);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// WizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(500, 337);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.pagePanel);
			this.Controls.Add(this.lineLabel);
			this.Controls.Add(this.backButton);
			this.Controls.Add(this.nextButton);
			this.Controls.Add(this.finishButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WizardForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Wizard";
			this.Load += new System.EventHandler(this.WizardForm_Load);
			this.headerPanel.ResumeLayout(false);
			this.headerPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Panel headerPanel;
		private System.Windows.Forms.Label headerLabel;
		private System.Windows.Forms.Label bodyLabel;
		private System.Windows.Forms.Panel pagePanel;
		private System.Windows.Forms.Label lineLabel;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button finishButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
