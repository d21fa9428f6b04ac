using System;

namespace Lornerel.Dali.DaliStudio.Controls
{
	/// <summary>
	/// What a FileNameControl picks and how. Each value is its own bit, because FileNameControl
	/// tests them with a bitwise AND: File | Open picks an existing file, File | Save a file to
	/// write, Folder a folder.
	/// </summary>
	[Flags]
	public enum Mode
	{
		File = 1,
		Folder = 2,
		Save = 4,
		Open = 8
	}
}
