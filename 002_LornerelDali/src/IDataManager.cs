using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace Lornerel.Dali
{
	/// <summary>
	/// Specifies data management for IDaliObject implementations.
	/// </summary>
	public interface IDataManager
	{
		/// <summary>
		/// This event is fired just after an object has been created. This can be used to set up default values
		/// to new objects.
		/// </summary>
		event DaliObjectCreatedEventHandler ObjectCreated;

		DataManagerOptions Options
		{
			get;
			set;
		}

		DaliProvider DaliProvider
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets the cache for this IDataManager
		/// </summary>
		IDictionary Cache
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/Sets the Connection object to use for the commands.
		/// </summary>
		IDbConnection Connection
		{
			get;
			set;
		}

		/// <summary>
		/// Commands run inside this transaction until RemoveTransaction is called.
		/// </summary>
		void SetTransaction ( IDbTransaction transaction );

		void RemoveTransaction ( );

		void RegisterClass ( Type type );

		/// <summary>
		/// ObjectCreated is raised for the new object, so handlers can fill in default values.
		/// </summary>
		IDaliObject Create ( Type type );

		T Create<T>();

		/// <summary>
		/// The object overload accepts plain objects; the IDaliObject overload also takes part in
		/// the object's state and events.
		/// </summary>
		bool Load ( object obj );

		bool Load ( IDaliObject obj );

		bool Insert ( object obj );

		bool Insert ( IDaliObject obj );

		bool Update ( object obj );

		bool Update ( IDaliObject obj );

		/// <summary>
		/// Save chooses between insert and update for the caller.
		/// </summary>
		bool Save ( object obj );

		bool Save ( IDaliObject obj );

		bool Delete ( object obj );

		bool Delete ( IDaliObject obj );

		/// <summary>
		/// Criteria is a SQL condition put into the statement, so callers must not pass unchecked
		/// user text; the return value is the number of rows removed.
		/// </summary>
		int Delete ( Type type, string criteria );

		object Find ( object obj );

		/// <summary>
		/// Criteria and order are SQL fragments given by the caller.
		/// </summary>
		ArrayList Find ( Type type, string criteria, string order );

		List<T> Find<T> ( string criteria, string order );

		bool Exists ( object obj );

		/// <summary>
		/// Counts the rows of the type's table that match criteria.
		/// </summary>
		int Count ( Type type, string criteria );

		string ConnectString
		{
			get;
			set;
		}

		string GetSelectStatement ( Type type );

		string GetInsertStatement ( Type type );

		string GetUpdateStatement ( Type type );

		string GetDeleteStatement ( Type type );
	}

	///<summary>Obsolete : replaced with DataManagerOptions class.</summary>
	[Obsolete ( "No longer supported.  Use various properties in the DataManagerOptions class as well as the DaliProvider derived classes instead." )]
	[Flags]
	public enum OptionFlags
	{
		/// <summary>
		/// The values are powers of two so they can be combined; 16, 32 and 64 are not used.
		/// </summary>
		None = 0,

		UseObjectState = 1,

		UseTransactions = 2,

		UseQuotedIdentifiers = 4,

		CheckForConcurrentUpdates = 8,

		ExplicitTableNames = 128,

		ExplicitMembers = 256,

		ExplicitColumnNames = 512,

		/// <summary>
		/// Equals 896, the sum of 128, 256 and 512.
		/// </summary>
		ExplicitAll = ExplicitTableNames | ExplicitMembers | ExplicitColumnNames,

		AccessOnlyPublicFields = 1024
	}
}
