using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Event delegate definition for IDaliObject.Updated and IDaliObject.Inserted Events.
	/// </summary>
	public delegate void DaliObjectChangedEventHandler ( object sender, DaliObjectChangedEventArgs e );

	/// <summary>
	/// Event delegate definition for IDaliObject.Updating and IDaliObject.Inserting Events.
	/// </summary>
	public delegate void DaliObjectChangingEventHandler ( object sender, DaliObjectChangingEventArgs e );

	/// <summary>
	/// Event delegate definition for the IDaliObject.Changed Event.
	/// </summary>
	public delegate void DaliObjectFieldChangedEventHandler ( object sender, DaliObjectFieldChangedEventArgs e );

	/// <summary>
	/// Event delegate definition for the IDataManager.ObjectCreated Event.
	/// </summary>
	public delegate void DaliObjectCreatedEventHandler ( object sender, DaliObjectCreatedEventArgs e );

	/// <summary>
	/// Event arguments passed to the IDataManager.ObjectCreated Event/
	/// </summary>
	public class DaliObjectCreatedEventArgs : EventArgs
	{
		/// <summary>
		/// the Dali object that has just been created.
		/// </summary>
		public IDaliObject TheObject;

		/// <summary>
		/// The constructor is internal, so only this assembly raises ObjectCreated, and handlers
		/// get the object before the caller uses it.
		/// </summary>
		internal DaliObjectCreatedEventArgs ( IDaliObject theObject )
		{
			// This is a public field, so a handler could replace the object it receives.
			TheObject = theObject;
		}
	}
}
