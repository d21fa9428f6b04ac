using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	/// <summary>
	/// Contains settings for things like the window size and position.
	/// </summary>
	[Serializable]
	public class UserOptions
	{
		#region Private Data
		/// <summary>
		/// Defaults to true, so a new options object enables wizards until a saved value replaces
		/// it.
		/// </summary>
		private bool useWizards = true;
		#endregion

		#region Public Properties

		///--------------------------------------------------------------------------------
		/// <summary>
		///		If set to true, starts a wizard session when Dali Studio is first run.
		/// </summary>
		///--------------------------------------------------------------------------------
		public bool UseWizards
		{
			get { return useWizards; }
			set { useWizards = value; }
		}

		///--------------------------------------------------------------------------------
		/// <summary>
		///		Last window size when a session was saved.
		/// </summary>
		///--------------------------------------------------------------------------------
		public int Width = 800;
		/// <summary>
		/// The 800 by 600 size and the origin location below are the defaults used before any
		/// session has been saved.
		/// </summary>
		public int Height = 600;
		public Point Location = new Point(0,0);
		/// <summary>
		/// Left uninitialised, so it takes the enum's default value, which is Normal.
		/// </summary>
		public FormWindowState WindowState;
		public int LeftPanelWidth = 184;

		#endregion

		/// <summary>
		/// Makes a field-by-field copy of all six settings. Point is a struct, so the copy has its
		/// own Location value. A new field must also be added here, or clones will silently fall
		/// back to its default.
		/// </summary>
		public UserOptions Clone()
		{
			UserOptions opts = new UserOptions();
			opts.UseWizards = this.UseWizards;
			opts.Width = this.Width;
			opts.Height = this.Height;
			opts.Location = this.Location;
			opts.WindowState = this.WindowState;
			opts.LeftPanelWidth = this.LeftPanelWidth;
			return opts;
		}
	}

}
