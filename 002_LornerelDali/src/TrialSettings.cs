/*
 * Reads an encrypted expiry date from the current user's registry and reports how many days are
 * left before it.
 */
using Microsoft.Win32;
using System;

namespace Lornerel.Dali
{
	public class TrialSettings
	{
		public static bool IsGood()
		{
			// Zero days left still passes; a missing or unreadable value gives -1 and fails.
			if(GetDaysRemaining() > -1)
				return true;
			return false;
		}

		public static int GetDaysRemaining()
		{
			string file = (string)Microsoft.Win32.Registry.GetValue(string.Format(@"HKEY_CURRENT_USER\SOFTWARE\{0}\{1}", "Lornerel Technologies", "Dali Professional Edition 2.0"), "Trial Key", null);
	
			if(file != null)
			{
				try
				{
					DateTime limit = DateTime.Parse(Util.decrypt(file));
					System.TimeSpan ts = limit - DateTime.Today;
					return ts.Days;
				}
				catch{}
			}
			
			return -1;
		}
	}
}
