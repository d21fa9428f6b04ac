/*
 * Keeps the studio's preferences, data connections and user options in three public static fields.
 * Each is stored with BinaryFormatter in its own file in isolated storage scoped to user, domain
 * and assembly. LoadSettings replaces a field only when its file exists, so otherwise the field
 * keeps its current value. SaveSettings rewrites all three files. Both methods show any exception
 * in a message box instead of throwing, and close whichever streams were opened.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using Lornerel.Dali;

namespace Lornerel.Dali.DaliStudio
{
	public class Settings
	{
		private static string PreferencesFileName = "DaliStudio.Preferences.dat";
		private static string ConnectionsFileName = "DaliStudio.Connections.dat";
		private static string UserOptionsFileName = "DaliStudio.UserOptions.dat";
		
		/// <summary>
		/// Shared state read and replaced by LoadSettings and SaveSettings; each starts as a new
		/// instance so callers have usable values even before or without a load.
		/// </summary>
		public static UserOptions UserOptions = new UserOptions();
		public static Preferences DefaultPreferences = new Preferences();
		public static List<DataConnection> DataConnections = new List<DataConnection>();
		
		/// <summary>
		/// Deserializes settings from isolated storage.
		/// </summary>
		/// <returns>False if the user options file is not found.</returns>
		public static bool LoadSettings()
		{
			bool retval = false;
			
			BinaryFormatter formatter = new BinaryFormatter();
			IsolatedStorageFileStream preferencesFile = null;
			IsolatedStorageFileStream connectionsFile = null;
			IsolatedStorageFileStream userOptionsFile = null;
			try
			{
				IsolatedStorageFile isf = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null);
				// GetFileNames with the exact name as its pattern returns an entry only if that
				// file exists, so a missing file is skipped rather than causing an open error.
				if( isf.GetFileNames(PreferencesFileName).Length > 0 )
				{
					preferencesFile = new IsolatedStorageFileStream(PreferencesFileName, FileMode.Open, FileAccess.Read);
					DefaultPreferences = (Preferences)formatter.Deserialize(preferencesFile);
				}
				if( isf.GetFileNames(ConnectionsFileName).Length > 0 )
				{
					connectionsFile = new IsolatedStorageFileStream(ConnectionsFileName, FileMode.Open, FileAccess.Read);
					DataConnections = (List<DataConnection>)formatter.Deserialize(connectionsFile);
				}
				if( isf.GetFileNames(UserOptionsFileName).Length > 0 )
				{
					userOptionsFile = new IsolatedStorageFileStream(UserOptionsFileName, FileMode.Open, FileAccess.Read);
					UserOptions = (UserOptions)formatter.Deserialize(userOptionsFile);
					
					// Only the user options file decides the result: if preferences and
					// connections load but user options are absent, false is still returned.
					retval = true;
				}
			}
			catch(Exception x)
			{
				// An exception stops the remaining loads; for example, a failure on the
				// connections file leaves preferences already replaced, connections and user
				// options unchanged, and returns false.
				MessageBox.Show("An error occurred while reading a file from Isolated Storage:\r\n" + x.Message, "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Runs whether or not a step failed; the null checks skip streams that were never
				// opened.
				if(preferencesFile != null)
					preferencesFile.Close();
				if(connectionsFile != null)
					connectionsFile.Close();
				if(userOptionsFile != null)
					userOptionsFile.Close();
			}
			
			return retval;
		}
		
		/// <summary>
		/// Serializes settings to isolated storage.
		/// </summary>
		public static void SaveSettings()
		{
			BinaryFormatter formatter = new BinaryFormatter();
			
			IsolatedStorageFileStream preferencesFile = null;
			IsolatedStorageFileStream connectionsFile = null;
			IsolatedStorageFileStream userOptionsFile = null;
			
			try
			{
				// FileMode.Create truncates an existing file. Files are written in order, so a
				// failure on the connections file leaves preferences already rewritten and user
				// options untouched.
				preferencesFile = new IsolatedStorageFileStream(PreferencesFileName, FileMode.Create, FileAccess.Write);
				formatter.Serialize(preferencesFile, DefaultPreferences);
				
				connectionsFile = new IsolatedStorageFileStream(ConnectionsFileName, FileMode.Create, FileAccess.Write);
				formatter.Serialize(connectionsFile, DataConnections);
				
				userOptionsFile = new IsolatedStorageFileStream(UserOptionsFileName, FileMode.Create, FileAccess.Write);
				formatter.Serialize(userOptionsFile, UserOptions);
			}
			catch(Exception x)
			{
				MessageBox.Show("An error occurred while writing a file to Isolated Storage:\r\n" + x.Message, "File Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if(preferencesFile != null)
					preferencesFile.Close();
				if(connectionsFile != null)
					connectionsFile.Close();
				if(userOptionsFile != null)
					userOptionsFile.Close();
			}
		}
	}
}
