using System;

namespace Lornerel.Dali
{
	/// <summary>
	/// Event arguments for the Updated and Inserted Events.
	/// </summary>
	public class DaliObjectChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Indicates the status of the requested Update or Insert Action.
		/// </summary>
		public ChangeStatus ChangeStatus;

		/// <summary>
		/// The event type, indicates if the event is for an Insert or an Update
		/// event.
		/// </summary>
		public EventType EventType;

		/// <summary>
		/// Creates a new, initialized, DaliObjectChangedEventArgs object.
		/// </summary>
		public DaliObjectChangedEventArgs ( ChangeStatus changeStatus, EventType eventType )
		{
			// The same args type serves Inserted, Updated and the other completion events;
			// EventType tells them apart.
			this.ChangeStatus = changeStatus;
			this.EventType = eventType;
		}
	}
}
