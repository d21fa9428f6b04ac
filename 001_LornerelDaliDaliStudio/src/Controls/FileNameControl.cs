/*
 * A label, text box and browse button for entering a path, either typed in or picked through a
 * save, open or folder dialog chosen by Mode flags. Mode should be set before DefaultExtension,
 * because the setter picks the dialog by the current Mode. Any text change, including one made by
 * Browse, is raised again as FileNameChanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio.Controls
{
	public class FileNameControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Flag combination read by DefaultExtension and Browse; at zero, Browse opens no dialog.
		/// </summary>
		private Mode mode;
 
		public string Label
		{
			get { return this.label.Text; }
			set { this.label.Text = value; }
		}

		public string FileName
		{
			get { return this.fileNameTextBox.Text; }
			set { this.fileNameTextBox.Text = value; }
		}

		/// <summary>
		/// Raised when the text changes, so bindings on FileName with OnPropertyChanged write back.
		/// </summary>
		public event EventHandler FileNameChanged;

		private void fileNameTextBox_TextChanged(object sender, EventArgs e)
		{
			// Passes along the text box's event arguments, with this control as the sender.
			if (FileNameChanged != null)
				FileNameChanged(this, e);
		}

		public string DefaultExtension
		{
			get
			{
				// Save and File together take precedence over Open and File; a Mode matching
				// neither pair gives null.
				if ((this.Mode & (Mode.Save | Mode.File)) == (Mode.Save | Mode.File))
					return this.saveFileDialog.DefaultExt;
				else if ((this.Mode & (Mode.Open | Mode.File)) == (Mode.Open | Mode.File))
					return this.openFileDialog.DefaultExt;
				else
					return null;
			}
			// When Mode matches neither pair, the value is dropped. An empty string turns
			// AddExtension off.
			set
			{
				if ((this.Mode & (Mode.Save | Mode.File)) == (Mode.Save | Mode.File))
				{
					this.saveFileDialog.DefaultExt = value;
					this.saveFileDialog.AddExtension = (value != string.Empty);
				}
				else if ((this.Mode & (Mode.Open | Mode.File)) == (Mode.Open | Mode.File))
				{
					this.openFileDialog.DefaultExt = value;
					this.openFileDialog.AddExtension = (value != string.Empty);
				}
			}
		}

		/// <summary>
		/// Reads and writes only the save dialog's filter; the open dialog's filter is left
		/// untouched.
		/// </summary>
		public string Filter
		{
			get { return this.saveFileDialog.Filter; }
			set { this.saveFileDialog.Filter = value; }
		}

		public Mode Mode
		{
			get { return this.mode; }
			set { this.mode = value; }
		}

		public FileNameControl()
		{
			InitializeComponent();
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			DialogResult result = DialogResult.None;
			// File is checked before Folder, and within File, Save before Open. File without Save
			// or Open leaves the result at None, so nothing changes.
			if ((this.Mode & Mode.File) > 0)
			{
				if ((this.Mode & Mode.Save) > 0)
					result = this.saveFileDialog.ShowDialog(this);
				else if ((this.Mode & Mode.Open) > 0)
					result = this.openFileDialog.ShowDialog(this);
			}
			else if ((this.Mode & Mode.Folder) > 0)
			{
				result = this.folderBrowserDialog.ShowDialog(this);
			}

			if (result == DialogResult.OK)
			{
				// Setting the text raises TextChanged, so FileNameChanged fires for a browsed path
				// too.
				if ((this.Mode & Mode.Save) > 0)
					this.fileNameTextBox.Text = this.saveFileDialog.FileName;
				else if ((this.Mode & Mode.Open) > 0)
					this.fileNameTextBox.Text = this.openFileDialog.FileName;
				else if ((this.Mode & Mode.Folder) > 0)
					this.fileNameTextBox.Text = this.folderBrowserDialog.SelectedPath;
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.TextBox fileNameTextBox;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.OpenFileDialog openFileDialog;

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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.browseButton = new System.Windows.Forms.Button();
			this.fileNameTextBox = new System.Windows.Forms.TextBox();
			this.label = new System.Windows.Forms.Label();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.SuspendLayout();
			// 
			// browseButton
			// 
			this.browseButton.CausesValidation = false;
			this.browseButton.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.browseButton.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
			this.browseButton.Location = new System.Drawing.Point(207, 16);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(24, 20);
			this.browseButton.TabIndex = 10;
			this.browseButton.Text = "...";
			this.browseButton.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// fileNameTextBox
			// 
			this.fileNameTextBox.Location = new System.Drawing.Point(0, 16);
			this.fileNameTextBox.Name = "fileNameTextBox";
			this.fileNameTextBox.Size = new System.Drawing.Size(206, 20);
			this.fileNameTextBox.TabIndex = 9;
			this.fileNameTextBox.TextChanged += new System.EventHandler(this.fileNameTextBox_TextChanged);
			// 
			// label
			// 
			this.label.AutoSize = true;
			this.label.Location = new System.Drawing.Point(-3, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(49, 13);
			this.label.TabIndex = 11;
			this.label.Text = "Filename";
			// 
			// folderBrowserDialog
			// 
			this.folderBrowserDialog.Description = "Select a folder";
			// 
			// FileNameControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.fileNameTextBox);
			this.Controls.Add(this.label);
			this.Controls.Add(this.browseButton);
			this.Name = "FileNameControl";
			this.Size = new System.Drawing.Size(232, 36);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
