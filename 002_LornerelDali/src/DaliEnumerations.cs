using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Statuses used to indicate whether an IDaliObject was successfully updated, loaded, inserted or saved.
	/// </summary>
	public enum ChangeStatus
	{
		/// <summary>
		/// indicates an undefined status
		/// </summary>
		Undefined,
		/// <summary>
		/// Indicates that the request was successful.
		/// </summary>
		Successful,
		/// <summary>
		/// Indicates that the request was not successful.
		/// </summary>
		Failed,
		/// <summary>
		/// Indicates that the request was aborted before execution.
		/// </summary>
		Aborted,
		/// <summary>
		/// Indicates that the request was either not necessary or has yet to be called.
		/// </summary>
		NoChange
	}

	/// <summary>
	/// Indicates what actions have be requested or completed on an IDaliObject.
	/// </summary>
	public enum EventType
	{
		/// <summary>
		/// Indicates an undefined action or event state.
		/// </summary>
		Undefined,
		/// <summary>
		/// Indicates that a Load event/request is/has been called.
		/// </summary>
		Loading,
		/// <summary>
		/// Indicates that a Save event/request is/has been called.
		/// </summary>
		Saving,
		/// <summary>
		/// Indicates that an Insert event/request is/has been called.
		/// </summary>
		Inserting,
		/// <summary>
		/// Indicates that an Update event/request is/has been called.
		/// </summary>
		Updating,
		/// <summary>
		/// Indicates that a Delete event/request is/has been called.
		/// </summary>
		Deleting,
		/// <summary>
		/// Indicates that a Load event/request has been completed.
		/// </summary>
		Loaded,
		/// <summary>
		/// Indicates that a Save event/request has been completed.
		/// </summary>
		Saved,
		/// <summary>
		/// Indicates that an Insert event/request has been completed.
		/// </summary>
		Inserted,
		/// <summary>
		/// Indicates that an Update event/request has been completed.
		/// </summary>
		Updated,
		/// <summary>
		/// Indicates that a Delete event/request has been completed.
		/// </summary>
		Deleted
	}

	/// <summary>
	/// Indicates the current data state of an IDaliObject.
	/// </summary>
	public enum DataState
	{
		///<summary> Undefined</summary>
		Undefined,
		///<summary> New</summary>
		New,
		///<summary> Marked for deletion</summary>
		Deleted,
		///<summary> One or more values have been modified</summary>
		Modified,
		///<summary> No change</summary>
		Unchanged,
		///<summary> in the middle of loading</summary>
		Loading
	}
 

	/// <summary>
	/// Specifere which DataProvider to use.
	/// </summary>
	[Obsolete("No longer needed.  Use DaliProvider implementations instead.",true)]
	public enum DataProvider
	{
		/// <summary>
		/// Undefined provider
		/// </summary>
		Undefined,
		/// <summary>
		/// .NET SqlServer Provider
		/// </summary>
		SqlServer,
		/// <summary>
		/// .NET OleDb Provider
		/// </summary>
		OleDb
	}
}
