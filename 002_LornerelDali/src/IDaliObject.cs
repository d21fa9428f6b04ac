using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Specifies operations and events available to all Dali objects.
	/// </summary>
	public interface IDaliObject
	{
		/// <summary>
		/// Loading marks an object being filled from the database, so changes made during loading
		/// can be told apart from user edits.
		/// </summary>
		DataState DataState
		{
			get;
			set;
		}

		IDataManager DataManager
		{
			get;
			set;
		}

		/// <summary>
		/// Holds the values as they were before modification, so changes can be compared with them.
		/// </summary>
		IDaliObject PreviousValuesObject
		{
			get;
		}

		#region EVENTS

		#region Event Definitions
		/// <summary>
		/// Raised through OnChanged, normally from SetModified with the field's old and new values.
		/// </summary>
		event DaliObjectFieldChangedEventHandler Changed;

		/// <summary>
		/// Raised when a Changing handler stops an operation before it runs.
		/// </summary>
		event EventHandler Aborted;

		/// <summary>
		/// The -ing events get changing args, so a handler can cancel the action; the -ed events
		/// report the ChangeStatus of the outcome.
		/// </summary>
		event DaliObjectChangingEventHandler Loading;

		event DaliObjectChangedEventHandler Loaded;

		event DaliObjectChangingEventHandler Inserting;

		event DaliObjectChangedEventHandler Inserted;

		event DaliObjectChangingEventHandler Updating;

		event DaliObjectChangedEventHandler Updated;

		event DaliObjectChangingEventHandler Saving;

		event DaliObjectChangedEventHandler Saved;

		event DaliObjectChangingEventHandler Deleting;

		event DaliObjectChangedEventHandler Deleted;
		#endregion

		#region Event Invokers
		/// <summary>
		/// Invokes the IDaliObject.Inserting Event.
		/// </summary>
		void OnInserting ( object sender, DaliObjectChangingEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Inserted Event.
		/// </summary>
		void OnInserted ( object sender, DaliObjectChangedEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Updating Event.
		/// </summary>
		void OnUpdating ( object sender, DaliObjectChangingEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Updated Event.
		/// </summary>
		void OnUpdated ( object sender, DaliObjectChangedEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Saving Event.
		/// </summary>
		void OnSaving ( object sender, DaliObjectChangingEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Saved Event.
		/// </summary>
		void OnSaved ( object sender, DaliObjectChangedEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Loading Event.
		/// </summary>
		void OnLoading ( object sender, DaliObjectChangingEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Loaded Event.
		/// </summary>
		void OnLoaded ( object sender, DaliObjectChangedEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Deleting Event.
		/// </summary>
		void OnDeleting ( object sender, DaliObjectChangingEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Deleted Event.
		/// </summary>
		void OnDeleted ( object sender, DaliObjectChangedEventArgs e );
		/// <summary>
		/// Invokes the IDaliObject.Changed Event.
		/// </summary>
		void OnChanged ( object sender, DaliObjectFieldChangedEventArgs e );

		/// <summary>
		/// Raises the Aborted event after an operation was cancelled before it ran.
		/// </summary>
		void OnAborted ( object sender, EventArgs e );
		#endregion Event Invokers
		#endregion EVENTS

		/// <summary>
		/// Marks the object as changed without naming a field, so no old or new value is reported.
		/// </summary>
		void SetModified ( );

		void SetModified ( string fieldName, object oldValue, object newValue );

		/// <summary>
		/// These instance methods use the object's own DataManager, which must be set first.
		/// </summary>
		void Load ( );

		void Save ( );

		void Update ( );

		void Insert ( );

		void Delete ( );

		/// <summary>
		/// Members are reached by name, so a misspelt name fails only at run time.
		/// </summary>
		object GetValue ( string memberName );

		void SetValue ( string memberName, object value );
	}
}
