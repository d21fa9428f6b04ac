/*
 * Saves a Preferences object to one isolated-storage file with binary serialization and reads it
 * back; the two methods share only the file name.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Formatters.Binary;

namespace Lornerel.Dali.DaliStudio
{
	public class FileLoader
	{
		#region LoadFromFile
		public static Preferences LoadFromFile()
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			IsolatedStorageFileStream file = null;

			try
			{
				// Any failure here or in the cast below, such as a missing file or data of another
				// type, is swallowed and yields fresh default Preferences.
				file = new IsolatedStorageFileStream( PreferencesFileName, FileMode.Open, FileAccess.Read );
				return (Preferences) binaryFormatter.Deserialize( file );
			}
			catch( Exception ) {}
			finally
			{
				// Runs even after the return above, so the stream is also closed after a
				// successful read.
				if( file != null )
					file.Close();
			}

			return new Preferences();
		}
		#endregion

		#region SaveToFile
		public static void SaveToFile( Preferences preferences )
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			IsolatedStorageFileStream file = new IsolatedStorageFileStream( PreferencesFileName, FileMode.Create, FileAccess.Write );

			binaryFormatter.Serialize( file, preferences );
			file.Close();
		}
		#endregion

		static string PreferencesFileName = "DaliStudio.dali";
	}
}
