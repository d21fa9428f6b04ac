/*
 * Runs during setup to register the install folder under the framework's AssemblyFolders key in
 * HKLM. It also creates a per-user product key in HKCU and, only on the first install, writes an
 * encoded trial expiry there. Uninstall deletes just the AssemblyFolders entry and logs failures
 * instead of throwing.
 */
using System;
using System.Configuration.Install;
using System.Collections;
using System.ComponentModel;
using Microsoft.Win32;


namespace Lornerel.Dali
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
	{
		public const string BraviVanKeyName = "Lornerel Technologies";
		public const string ProductName = "Dali Professional Edition 2.0";

		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			
			String path = Context.Parameters["AssemblyPath"];
			// strip off the remaining Dali.dll part of the string.
			path = System.IO.Path.GetDirectoryName(path);
			
			// Opening HKEY_LOCAL_MACHINE for read-write needs administrative rights; without them
			// an exception ends Install here.
			RegistryKey lm = Registry.LocalMachine.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
			
			// CreateSubKey opens a level that already exists, so reinstalling reuses these keys
			// rather than failing.
			RegistryKey microsoft = lm.CreateSubKey("Microsoft", RegistryKeyPermissionCheck.ReadWriteSubTree);

			RegistryKey dotNet = microsoft.CreateSubKey(".NETFramework", RegistryKeyPermissionCheck.ReadWriteSubTree);
			
			RegistryKey assemblyFoldersKey = dotNet.CreateSubKey("AssemblyFolders", RegistryKeyPermissionCheck.ReadWriteSubTree);
			RegistryKey braviVanKey = assemblyFoldersKey.CreateSubKey(BraviVanKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
			
			// A null value name sets the key's default value to the folder path.
			braviVanKey.SetValue(null, path);
			Context.LogMessage(@"Created registry key 'HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\Lornerel Technologies' with value '" + path + "'");
			
			
			RegistryKey cu = Registry.CurrentUser.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
			RegistryKey bravivanKey = cu.CreateSubKey(BraviVanKeyName);
			RegistryKey bravivanProductKey = bravivanKey.CreateSubKey(Installer.ProductName);
			Context.LogMessage(@"Created registry key 'HKEY_CURRENT_USER\SOFTWARE\Lornerel Technologies\Dali Professional Edition 2.0'");
			
			Context.LogMessage("Adding trial version registry entry");
			string days = Context.Parameters["EXPDAYS"];

			// The trial entry is written only when absent, so reinstalling does not push the
			// expiry date forward.
			if (bravivanProductKey.GetValue("Trial Key", null) == null)
			{
				// EXPDAYS comes from the install parameters; for example, 30 sets the date thirty
				// days after today. A missing parameter converts to 0, giving today, and
				// non-numeric text throws FormatException.
				DateTime tomorrow = DateTime.Today.AddDays(Convert.ToInt32(days));
				// The date is formatted with the current culture's short pattern before
				// Util.encrypt encodes it.
				String exp_str = Util.encrypt(tomorrow.ToShortDateString());
				bravivanProductKey.SetValue("Trial Key", exp_str);
			}

			Context.LogMessage("Installation completed successfully.");
			
		}

		public override void Uninstall(IDictionary savedState)
		{

			base.Uninstall(savedState);
			
			
			try
			{
				RegistryKey cu = Registry.CurrentUser.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
				
				RegistryKey lm = Registry.LocalMachine.OpenSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
				RegistryKey microsoft = lm.OpenSubKey("Microsoft", RegistryKeyPermissionCheck.ReadWriteSubTree);
				RegistryKey dotNet = microsoft.OpenSubKey(".NETFramework", RegistryKeyPermissionCheck.ReadWriteSubTree);
				RegistryKey assemblyFoldersKey = dotNet.OpenSubKey("AssemblyFolders", RegistryKeyPermissionCheck.ReadWriteSubTree);
				// The HKCU product key and its trial entry are left in place, so a later install
				// keeps the earlier expiry.
				assemblyFoldersKey.DeleteSubKey(BraviVanKeyName);
				Context.LogMessage("Removed assembly info from registry.");
				
				Context.LogMessage("Uninstall completed successfully.");
			}
			catch(InstallException e)
			{
				string str = "";
				// Each entry in the exception's Data dictionary becomes an indented "key = value"
				// line in the log.
				foreach (string key in e.Data.Keys)
				{
					str += String.Format("  {0} = {1}\n", key, e.Data[key].ToString());
				}
				Context.LogMessage(String.Format("Error while uninstalling Dali:\n{0}\nData:\n{1}", e.Message, str));
			}
			catch(Exception e)
			{
				Context.LogMessage(String.Format("Error while uninstalling Dali:\n{0}", e.Message));
			}
        }

		public override void Commit(IDictionary savedState)
		{
			base.Commit (savedState);
		}

		public override void Rollback(IDictionary savedState)
		{
		    base.Rollback (savedState);
		}

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
		}

			
        #endregion
    }
}
