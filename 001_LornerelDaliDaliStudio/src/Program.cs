/*
 * Entry point of the desktop application: it runs a trial check first and starts the main window
 * only when that check passes. Visual styles are enabled before any form is created. If the check
 * fails, the user sees an error dialog and the process ends without showing MainForm.
 */
using System;
using System.Windows.Forms;

namespace Lornerel.Dali.DaliStudio
{
	internal static class Program
	{
		/// <summary>
		/// Starts program.
		/// </summary>
		[STAThread]
		static void Main()
		{
			if( !Verify() )
				return;

			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		#region Verify
		#region Program Verification
		/// <summary>
		/// Shows the expiry message before returning false, so Main can exit without any further
		/// output.
		/// </summary>
		static bool Verify()
		{
			if( !TrialSettings.IsGood() )
			{
				DisplayTrialExpiredMessage();
				return false;
			}
			return true;
		}

		static void DisplayTrialExpiredMessage()
		{	
			MessageBox.Show( 
				"This Trial Edition of Dali has expired or has not been installed on this computer.\r\n\r\n" +

				"Unlike the Professional Edition, the Trial Edition must be installed on each computer you plan to run it on. " + 
				"You will get this error if you have not installed Dali Trial Edition on this computer.  If you have installed Dali Trial Edition and you receive this error then your trial period has expired. " +
				"To continue using Dali you will need to purchase Dali Professional Edition. You can purchase this from Northwind Software at http://www.vendor.example.",

				"Trial Expired",
				MessageBoxButtons.OK,
				MessageBoxIcon.Error );
		}

		static void DisplayInstallErrorMessage()
		{
			MessageBox.Show( "This software was not installed properly.  Please remove and re-install it.", "Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
		}
		#endregion

		#endregion
	}
}
