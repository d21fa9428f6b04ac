/*
 * Holds a SQL Server server and instance pair with its combined name, and reads user name and
 * organization strings from the current user's registry hive, caching each value after the first
 * successful read.
 */
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace Lornerel.Dali.DaliStudio
{
	#region class SqlServerInstance
	public class SqlServerInstance
	{
		#region Ctor
		public SqlServerInstance( object serverName, object instanceName )
		{
			// The as-casts turn a non-string argument, such as DBNull, into null instead of
			// throwing.
			this.serverName = serverName as string;
			this.instanceName = instanceName as string;
		}
		#endregion

		#region Properties
		#region Name
		public string Name
		{
			get
			{
				// Example: server "DB1" with instance "SQLEXPRESS" gives DB1\SQLEXPRESS, while a
				// null or empty instance gives just the server name.
				string name = serverName;

				if( instanceName != null && instanceName.Length > 0 )
					name += @"\" + instanceName;

				return name;
			}
		}
		#endregion
		#endregion

		public string serverName;
		public string instanceName;
	}
	#endregion

	#region class RegSettings
	public class RegSettings
	{
		#region Properties
		#region UserName
		public static string UserName
		{
			get
			{
				// A null result is not cached, so when the value is missing every later access
				// queries the registry again.
				if( userName == null )
					userName = (string) Microsoft.Win32.Registry.GetValue( @"HKEY_CURRENT_USER\SOFTWARE\Lornerel Technologies\Dali Professional Edition 2.0", "UserName", null );

				return userName;
			}
		}
		#endregion

		#region Organization
		public static string Organization
		{
			get
			{
				if( organization == null )
					organization = (string) Microsoft.Win32.Registry.GetValue( @"HKEY_CURRENT_USER\SOFTWARE\Lornerel Technologies\Dali Professional Edition 2.0", "Organization", null );

				return organization;
			}
		}
		#endregion
		#endregion

		#region Attributes
		static string userName;
		static string organization;
		#endregion
	}
	#endregion
}
