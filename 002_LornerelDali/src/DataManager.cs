namespace Lornerel.Dali
{
	using System;
	using System.Collections;
    using System.Collections.Generic;
	using System.Data;

	/// <remarks>
	/// <para>
	/// The DataManager class is responsible for managing your application's data.
	/// Its use if generally encompassed within the following pattern:
	/// 
	/// <list type="bullet">
	/// <item>An Options instance of DataManagerOptions is created. This object holds all
	/// application-based settings used by the DataManager.</item>
	/// <item>An instance of the DataManager class is created.</item>
	/// <item>The options instance is set in the DataManager's Options property.</item>
	/// <item>An instance of the ClassConfiguration class is created for each of your 
	/// persistable classes. These configuration classes are used in conjunction with classes 
	/// decorated with Dali attributes to perform the required mapping from a relational database 
	/// model to an OO model.</item>
	/// <item>Each ClassConfiguration is registered with the DataManager instance, using its RegisterClass 
	/// method.</item>
	/// <item>The DataManager's ConnectString is set for all undecorated classes.</item>
	/// <item>SQL properties in the ClassConfiguration for undecorated classes are set and each of the 
	/// undecorated classes are registered using the RegisterClass method.</item>
	/// <item>Instances of DaliObject are manipulated and persisted as required by the application.</item>
	/// <item>If the DataManagerOptions object has its UseTransactions property set to true and 
	/// alternative transaction, perhaps from ADO.NET, has been set using the DataManager object's 
	/// SetTransaction method, the transaction is committed.</item>
	/// <item>The DataManager object is disposed.</item>
	/// </list>
	/// </para>
	/// <para>
	/// A common approach to using the DataManager class is to declare '
	/// a helper class (often called a Factory class), perhaps a public static class called DataManager, 
	/// containing public static DataManager DataManagerInstance { get; } member, 
	/// with initialisation of the DataManager managed within the body of the property. 
	/// A related approach is to put page-scoped instances of a DataManager object at key places in the 
	/// application where DataManagers will be needed, and take care to make sure that the DataManager 
	/// instances are properly maintained over the page-lifecycle.
	/// </para>
	/// <para>
	/// Which of the above approaches you use is dependent on the type of application you are building 
	/// and your personal preferences. The presence of ConnectString, InsertSQL, UpdateSQL, DeleteSQL, 
	/// SelectSQL, SelectAllSQL, SelectAllSortedSQL, UseDynamicUpdateSQL, and UseDynamicInsertSql 
	/// in the ClassConfiguration class allows you to avoid localising all class configuration data, 
	/// which include the SQL statements used for persistence. The drawback of not localising is of 
	/// course that you may manage SPs if you need to deploy a new version or refactor again in the future.
	/// </para>
	/// <para>
	/// Other approaches to using DataManagers are available. Feel free to experiment to find the one 
	/// that works for your particular application.
	/// </para>
	/// </remarks>
	public sealed class DataManager : IDataManager
	{

		#region Access to DataSet

		/// <summary>
		/// This is the only place the provider is stored. Every path that sets it must also refresh
		/// usesDsDaliProvider_, which is why assignments go through the DaliProvider property
		/// rather than writing this field directly.
		/// </summary>
		private DaliProvider daliProvider_;
		
		/// <summary>
		/// Gets or sets the DaliProvider instance used to create the Db connection or the DataSet, depending on the type of the DaliProvider.
		/// Sets usesDsDaliProvider_ as a side effect
		/// </summary>
		public DaliProvider DaliProvider
		{
			get
			{
				return daliProvider_;
			}

			set
			{
				// The flag is derived once, at assignment. Nothing recomputes it later, so the
				// field and the flag must always be written together.
				daliProvider_ = value;
				// A DsDaliProvider switches the whole manager into DataSet mode. In that mode
				// Connection returns null, BeginTransaction and CommitTransaction do nothing, and
				// RegisterClass builds a DsClassHelper.
				usesDsDaliProvider_ = daliProvider_ is DsDaliProvider;
			}
		}

		DataSet dataSet
		{
			get
			{
				// For connection-based providers this returns null. Every ConnectionInfo built
				// below can therefore always pass it, and the helper receives either a connection
				// or a DataSet.
				if (usesDsDaliProvider_)
					return ((DsDaliProvider)daliProvider_).DataSet;
				return null;
			}
		}
		#endregion

		#region License Key Support


		/// <summary>
		/// Gets or sets the license key for Dali.
		/// </summary>
		[Obsolete("License keys are no longer required or used.")]
		public static string LicenseKey
		{
			set
			{
			}
		}

		/// <summary>
		/// Gets the current validity of the Dali license key.
		/// </summary>
		/// <value><b>true</b> if the license key is valid, otherwise <b>false</b>.</value>
		[Obsolete("License keys are no longer required or used.")]
		public static bool LicenseIsValid
		{
			// This always reports true and performs no check. Real gating happens only in
			// CheckLicense, through TrialSettings.
			get { return true; } // License key no longer required or used
		}

		/// <summary>
		/// Throws if the trial settings are no longer valid.
		/// </summary>
		protected static void CheckLicense()
		{
			// This throws TrialEditionLimitException before any provider or connection is
			// assigned, so a failed check leaves no half-built manager. The constructor taking an
			// IDbConnection does not call it.
			if (!TrialSettings.IsGood())
				throw new TrialEditionLimitException();
		}

		#endregion

		#region Private Member Variables
		/// <summary>
		/// Options starts as a default instance, so Options.UseTransactions and the other settings
		/// can be read without null checks until a caller replaces it. Assigning null through the
		/// setter makes every operation that reads Options throw.
		/// </summary>
		DataManagerOptions options_ = new DataManagerOptions();

		/// <summary>
		/// Each CLR type has at most one registration. SetClassHelper overwrites an earlier entry,
		/// so registering a type again replaces its helper.
		/// </summary>
		private Dictionary<Type, ClassHelper> classHelpers = new Dictionary<Type, ClassHelper>();

		// True if the DaliProvider is an DsDaliProvider, for DataSet Support
		bool usesDsDaliProvider_;

		/// <summary>
		/// This is static and shared by every manager in the AppDomain. It is last-writer-wins,
		/// with no locking.
		/// </summary>
		static IDataManager defaultDataManager_;
		/// <summary>
		/// When true, BeginTransaction and CommitTransaction leave the transaction field alone.
		/// Committing or rolling back is then the caller's job.
		/// </summary>
		bool useExternalTransaction_;

		/// <summary>
		/// This holds either the caller's transaction from SetTransaction or the one
		/// BeginTransaction opened. Each ConnectionInfo reads it at construction time.
		/// </summary>
		private IDbTransaction transaction;
		private IDbConnection connection_;
		private DaliObjectCreatedEventHandler objectCreated_;
		private string connectString_;
		/// <summary>
		/// Null means caching is off; every cache step below checks for null first. Keys are ints
		/// from GetUniqueObjectIdentifier.
		/// </summary>
		private System.Collections.IDictionary cache_;
		
		#endregion

		#region Properties
		/// <summary>
		/// Gets and sets the options to use in association with the Data Manager.
		/// </summary>
		/// <value>This property is an instance of a DataManagerOptions object.</value>
		public DataManagerOptions Options
		{
			get
			{
				return options_;
			}
			set
			{
				// The setter stores the reference as given. Later changes made to that same
				// instance are seen by the manager.
				options_ = value;
			}
		}

		#endregion

		#region Constructors
		private DataManager()
		{
		}


		/// <summary>
		/// Constructor.  CTor for a provider-only DataManager
		/// </summary>
		/// <param name="daliProvider"></param>
		public DataManager(DaliProvider daliProvider)
		{
			// The trial check runs before the provider is stored.
			CheckLicense();
			DaliProvider = daliProvider;
		}


		/// <summary>
		/// Constructor.  CTor for DataManager with provider and connectString
		/// </summary>
		/// <param name="daliProvider"></param>
		/// <param name="connectString"></param>
		public DataManager(DaliProvider daliProvider, string connectString)
		{
			CheckLicense();
			DaliProvider = daliProvider;
			// The connection comes straight from the provider, and connectString_ stays null. If
			// this connection is later replaced, the Connection getter cannot rebuild it from a
			// string.
			Connection = daliProvider.CreateConnection(connectString);
		}


		/// <summary>
		/// Constructor.  CTor for DataManager with provider and connection
		/// </summary>
		/// <param name="daliProvider"></param>
		/// <param name="connection"></param>
		public DataManager(DaliProvider daliProvider, IDbConnection connection)
		{
			// Unlike the other public constructors, this one runs no trial check. The supplied
			// connection is adopted as given.
			DaliProvider = daliProvider;
			Connection = connection;
		}

		#endregion

		#region Default Data Manager
		/// <summary>
		/// Gets and sets a default DataManager to be used where one is required
		/// on a Dali attributed POCO object
		/// </summary>
		/// <value>A <see cref="DataManager"/> instance.</value>
		/// <remarks>
		/// This property is used when a Dali attributed class defined by a POCO 
		/// structure is automatically loaded through a property, field or method 
		/// implemented in an external class - one that does not itself support 
		/// DataManagers. An example is where a CollectionBase is used to manage a 
		/// list of children objects for a parent class. While CollectionBase handles 
		/// adding, removing and indexing classes of the basic children class 
		/// type, it is not able to handle the creation of a new child DataManager for 
		/// the POCO child object class, hence the need to include the default 
		/// DataManager instance.
		/// </remarks>
		public static IDataManager Default
		{
			get 
			{
				return defaultDataManager_;
			}

			set
			{
				// This replaces the shared default for every thread. The previous instance is not
				// disposed here.
				defaultDataManager_ = value;
			}
		}

		/// <summary>
		/// Helper mechanism to set the Default data manager.
		/// </summary>
		/// <param name="daliProvider"></param>
		public static void SetDefaultDataManager(DaliProvider daliProvider)
		{
			// Each overload builds a fresh manager, so classes registered on the earlier default
			// are not carried over.
			defaultDataManager_ = new DataManager(daliProvider);
		}


		/// <summary>
		/// Helper mechanism to set the Default data manager.
		/// </summary>
		/// <param name="daliProvider"></param>
		/// <param name="connectString"></param>
		public static void SetDefaultDataManager(DaliProvider daliProvider, string connectString)
		{
			defaultDataManager_ = new DataManager(daliProvider, connectString);
		}


		/// <summary>
		/// Helper mechanism to set the Default data manager.
		/// </summary>
		public static void SetDefaultDataManager(DaliProvider daliProvider, IDbConnection connection)
		{
			defaultDataManager_ = new DataManager(daliProvider, connection);
		}
		#endregion

		#region Connections and Transactions

		/// <summary>
		/// Gets and sets the connection to a relational database that the DataManager
		/// object manages.
		/// </summary>
		/// <value>
		/// <para>
		/// This property is an instance of an ADO.NET connection class, it 
		/// must implement both IDbConnection and ICloneable which is satisfied by 
		/// the use of the OleDbConnection, SqlConnection, OdbcConnection, 
		/// OracleConnection classes provided with the .NET Framework.
		/// </para>
		/// <para>
		/// If the DaliProvider of this Manager is an DsDaliProvider, 
		/// Attempts to get and return null, a connection is irrelevant in the implementation
		/// of this Manager and its Providers
		/// </para>
		/// </value>
		public IDbConnection Connection
		{
			get
			{
				// In DataSet mode no connection exists, and null is the expected answer rather
				// than an error.
				if (usesDsDaliProvider_)
					return null;
				
				if (connection_ != null)
				{
					return connection_;
				}
				
				// The connect string is used only when no connection object is held. An explicitly
				// set connection always wins.
				if (connectString_ != null)
				{
					IDbConnection conn = CreateConnection(connectString_);
					// The new connection is kept only when transactions are on. BeginTransaction
					// and CommitTransaction each read Connection separately and must reach the
					// same object. With transactions off, each call returns a brand-new connection
					// that the caller owns.
					if (Options.UseTransactions)
						connection_ = conn;
					return conn;
				}
				
				// Reached when neither a connection nor a connect string exists. Setting
				// ConnectString to null on a fresh manager ends here too, because the setter reads
				// this getter.
				throw new NoConnectionException();
			}
			set
			{
				// The previous connection is closed and disposed before the new one is adopted.
				// Any transaction still open on it is lost with it.
				if (connection_ != null)
					{
						// The connect string is dropped so the getter cannot silently recreate a
						// connection from stale settings after an explicit connection replaces it.
						connectString_ = null;
						connection_.Close();
						connection_.Dispose();
					}
					// Null is accepted. It leaves the getter falling back to the connect string,
					// which has just been cleared if a connection existed before.
					connection_ = value;
				}
			}

		/// <summary>
		/// Operations pass this raw field rather than the Connection property, so they never create
		/// a connection as a side effect. In DataSet mode, or before any connection is resolved, it
		/// is null.
		/// </summary>
		IDbConnection connection
		{
			get { return connection_; }
		}

		/// <summary>
		/// Gets and sets the connection string to use for undecorated classes if the
		/// Connection property is not set, in which case the connection instance overrides the connect string.
		/// </summary>
		/// <value>A string containing ADO.NET connection string information.</value>
		public string ConnectString
		{
			get
			{
				return connectString_;
			}
			set
			{
				// The string is stored before the getter runs, so the getter can build from it.
				connectString_ = value;
				// Reading Connection materialises a connection immediately and stores it.
				// Operations that read the private connection field then see it even when
				// UseTransactions is off. If a connection already existed, the getter returns that
				// one, and the new string does not replace it.
				connection_ = Connection;
			}
		}

		/// <summary>
		/// Creates a database connection. Be sure to set the connection string after you 
		/// create the connection.
		/// </summary>
		/// <returns>An IDbConnection object.</returns>
		private IDbConnection CreateConnection(string connectString)
		{
			// The provider may already apply the string. Assigning it again below makes sure the
			// connection carries exactly the string passed in.
			IDbConnection connection = DaliProvider.CreateConnection(connectString);

			// A provider that returns null is tolerated here, but the null reaches callers
			// unchanged.
			if (connection != null)
				connection.ConnectionString = connectString;

			return connection;
		}

		///<summary>
		/// Sets the transaction that will be used by the DataManager for database transactions
		/// If the active DaliProvider is an DsDaliProvider, Dali does not support transactions
		///</summary>
		/// <param name="transaction">If DaliProvider is an DsDaliProvider, this parameter is ignored.</param>
		public void SetTransaction(IDbTransaction transaction)
		{
			// From here on, BeginTransaction and CommitTransaction do nothing. Commit and rollback
			// belong to whoever created this transaction. It is not checked against Connection.
			this.transaction = transaction;
			useExternalTransaction_ = true;
		}


		/// <summary>
		/// Removes the transaction that will be used by the DataManager for database transactions.
		/// Usual purpose is to switch from one transaction to another or in the case in which the previous 
		/// transaction has been committed.
		/// 
		/// If the active DaliProvider is an DsDaliProvider, Dali does not support transactions
		/// </summary>
		public void RemoveTransaction()
		{
			// Clearing the flag hands transaction control back to Options.UseTransactions for the
			// next operation.
			transaction = null;
			useExternalTransaction_ = false;
		}


		/// <summary>
		/// Begins a new transaction based on the options available:
		/// 1) If external transaction is being used, do nothing,
		/// 2) If UseTransactions is set but no transaction has been specified, create
		///    one.
		///    - If an IsolationLevel is specified, use that isolation level
		///    - If an IsolationLevel is not specified, use the default isolation level
		/// 3) If UseTransactions is not set, do nothing.
		/// </summary>
		private void BeginTransaction()
		{
			// DataSet based DaliProviders do not use transactions
			if (usesDsDaliProvider_)
				return;

			// The connection must be open before BeginTransaction, so Open runs first. Connection
			// is read twice here; it resolves to the same object only because the getter keeps its
			// connection when UseTransactions is true.
			if (!useExternalTransaction_ && Options.UseTransactions)
			{
				Connection.Open();
				// Unspecified means "use the provider default", so the overload without an
				// isolation level is called.
				if (Options.IsolationLevel == IsolationLevel.Unspecified)
				{
					transaction = Connection.BeginTransaction();
				}
				else
				{
					transaction = Connection.BeginTransaction(Options.IsolationLevel);
				}
			}
		}


		/// <summary>
		///  Commit existing transaction while closing the connection. Do nothing if an external transaction
		///  is being used or no transaction exists.
		/// </summary>
		private void CommitTransaction()
		{
			// DataSet based DaliProviders do not use transactions
			if (usesDsDaliProvider_)
				return;

			// This pairs with BeginTransaction under the same conditions. If
			// Options.UseTransactions is changed between the two calls, transaction may be null or
			// left over from an earlier operation.
			if (!useExternalTransaction_ && Options.UseTransactions)
			{
				transaction.Commit();
				// The connection is closed after every committed operation, so each operation that
				// starts a transaction also reopens it.
				Connection.Close();
			}
		}


		/// <summary>
		///  Roll back the transaction of a failed operation and close the connection. Do nothing if
		///  an external transaction is being used or no transaction is pending.
		/// </summary>
		private void RollbackTransaction()
		{
			// DataSet based DaliProviders do not use transactions
			if (usesDsDaliProvider_)
				return;

			// A committed transaction no longer has a connection.
			if (!useExternalTransaction_ && Options.UseTransactions && transaction != null && transaction.Connection != null)
			{
				transaction.Rollback();
				Connection.Close();
			}
		}

		#endregion

		#region Registration of Types
		/// <summary>
		/// Builds and registers a type. Registration is required for handling of DaliObjects
		/// </summary>
		/// <param name="type">The type to register.</param>
		/// <remarks>
		/// <para>
		/// Registering types is important. Classes must be registered
		/// before objects of these types can be persisted, i.e. prior
		/// to operations like Create, Insert, etc.
		/// </para>
		/// <para>
		/// If the active DaliProvider is an DsDaliProvider, Dali uses a DsClassHelper
		/// working on the DataSet accessed by the Provider.
		/// </para>
		/// </remarks>
		public void RegisterClass(Type type)
		{
			// The helper type and the data source are picked together: a DsClassHelper always gets
			// a DataSet, and a ClassHelper always gets a connection.
			ClassHelper classHelper = null;
			ConnectionInfo ci = null;
			
			if (usesDsDaliProvider_)
			{
				classHelper = new DsClassHelper();
				ci = new ConnectionInfo(null, null, ((DsDaliProvider)daliProvider_).DataSet);
			}
			else
			{
				classHelper = new ClassHelper();
				// This reads the Connection property, so registering a type can throw
				// NoConnectionException when no connection or connect string is set. The
				// connection and transaction passed here are those current at registration. Later
				// operations supply their own ConnectionInfo.
				ci = new ConnectionInfo(Connection, transaction, null);
			}
			
			classHelper.Initialize(ci, type, this);
			// Storing the helper also stamps it with this manager and the type.
			SetClassHelper(type, classHelper);

		}


		/// <summary>
		/// Allows for Generic Typing based registration. Makes a call to RegisterClass(type).
		/// </summary>
		/// <typeparam name="T"></typeparam>
		public void RegisterClass<T>()
		{
			RegisterClass(typeof(T));
		}

		#endregion

		#region Create
		/// <summary>
		/// Creates a Dali object instance of the object represented by the specified
		/// managed type.
		/// </summary>
		/// <typeparam name="T">Type of Object being created.</typeparam>
		/// <returns>A DaliObject.</returns>
		/// <remarks>
		/// You need to call the RegisterClass method or Initialise method before any 
		/// DaliObjects cab be created.
		/// </remarks>
		public T Create<T>()
		{
			return (T) Create(typeof(T));
		}

		/// <summary>
		/// Creates a Dali object instance of the object represented by the specified
		/// managed type.
		/// </summary>
		/// <param name="type">Type of DaliObject to create.</param>
		/// <returns>A DaliObject.</returns>
		/// <remarks>
		/// You need to call the RegisterClass method or Initialise method before any 
		/// DaliObjects cab be created.
		/// </remarks>
		public IDaliObject Create(Type type)
		{
			IDaliObject obj = null;

			// Only IDaliObject types can be created. POCO types throw CreateObjectTypeException
			// instead of being built without state tracking.
			if (typeof(IDaliObject).IsAssignableFrom(type))
			{
				IEnumerator e;
				ClassHelper helper;

				// The class helper is fetched or auto-registered before any instance exists, so a
				// registration failure leaves no partly set-up object.
				helper = GetClassHelper(type);
				// The type is built by full name from its own assembly, which relies on a public
				// parameterless constructor.
				obj = (IDaliObject) type.Assembly.CreateInstance(type.FullName);
				obj.DataManager = this;
				// New is the state that Insert accepts and that Update and Delete reject when
				// UseObjectState is on. Save uses it to choose insert.
				obj.DataState = DataState.New;
				
				e = helper.memberDataList.GetEnumerator();
				while (e.MoveNext())
				{
					MemberData currentMember = (MemberData)e.Current;

					// If this member is an auto increment field, we need to
					// initialize it so the update process is correct later and 
					// to preserve the values of this member across create, insert,
					// delete, remove events
					if (currentMember.IsAutoIncrement)
					{
						// The key field is given 0 rather than left at its type default. The later
						// insert and update logic then sees a defined value.
						obj.SetValue(currentMember.FieldName, 0);

					}

				}

				// Operate to trigger or return the ObjectCreated event for every Object that Dali creates (hack to ask forgiveness for modifying a POCO object with Dali members)
				// Added to enable implicit preparation of a newly created object or association
				OnObjectCreated(this, new DaliObjectCreatedEventArgs(obj));

				return obj;
			}
			
			throw new CreateObjectTypeException(type);
		}

		#endregion
		#region ObjectCreated Event

		/// <summary>
		/// Event fired for every object created
		/// </summary>
		public event DaliObjectCreatedEventHandler ObjectCreated
		{
			// Synchronized locks on this instance, so subscriptions from several threads cannot
			// lose a handler. Raising the event does not take the same lock.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				objectCreated_ +=value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				objectCreated_ -=value;
			}
		
		}

        /// <summary>
        /// Method used for firing ObjectCreated events
        /// </summary>
        /// <param name="sender">the manager firing the event</param>
        /// <param name="e">Event Arguments</param>
		private void OnObjectCreated(object sender, DaliObjectCreatedEventArgs e)
		{
			// The delegate is read twice, so a handler removed on another thread between the check
			// and the call can still be invoked. The manager, not the sender argument, is passed
			// as sender.
			if (objectCreated_ != null)
				this.objectCreated_(this, e);
		}

		#endregion
		#region Load

		/// <summary>
		/// Loads the specified object form the relational database using the information
		/// supplied by the type of the object in conjunction with the global connection 
		/// and class configuration information stored in the DataManager.
		/// </summary>
		/// <param name="obj">Any object</param>
		/// <returns><b>true</b> if load succeeded, otherwise <b>false</b>.</returns>
		public bool Load(Object obj)
		{
			// IDaliObject instances take the overload that raises events and tracks state. Only
			// POCOs continue below.
			if (obj is IDaliObject)
				return Load((IDaliObject) obj);
		
			// Object cache sits on top of object availability
			if (Cache != null && this.Cache.Contains(GetUniqueObjectIdentifier(obj)))
				throw new ObjectNotLoadableException();

			try
			{
				bool ret;
				ClassHelper helper;

				// This can auto-register the type, and registration itself can throw
				// NoConnectionException, which is wrapped as ObjectLoadException below.
				helper = GetClassHelper(obj);
				BeginTransaction();
				ret = helper.Select(new ConnectionInfo(connection, transaction, dataSet), obj);
				CommitTransaction();

				// Caching happens only for a row that was found. The Add below throws if the key
				// is already present.
				if (ret && Cache != null)
					Cache.Add(GetUniqueObjectIdentifier(obj), obj);

				return ret;
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectLoadException(e);
			}
		}

		
		/// <summary>
		/// Loads this object form the relational database using the information
		/// supplied by the type of the object in conjunction with the global connection 
		/// and class configuration information stored in the DataManager.
		/// </summary>
		/// <returns><b>true</b> if load succeeded, otherwise <b>false</b>.</returns>
		public bool Load(IDaliObject obj)
		{
			// Object cache sits on top of object availability
			if (Cache != null && this.Cache.Contains(GetUniqueObjectIdentifier(obj)))
				throw new ObjectNotLoadableException();

			// Loading is set before the Loading event, so handlers can tell a load in progress
			// apart from a user edit.
			obj.DataState = DataState.Loading;
			DaliObject.SetDataManager(this, obj);

			try
			{
				bool ret = false;
				ClassHelper helper;
				DaliObjectChangingEventArgs e;

				helper = GetClassHelper(obj);
				e = new DaliObjectChangingEventArgs(EventType.Loading);
				obj.OnLoading(obj, e);

				// An aborted load reports Aborted and returns false. The state stays at Loading,
				// because the reset to Unchanged comes after the select.
				if (e.Abort)
				{
					obj.OnLoaded(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Loaded));
					return false;
				}

				BeginTransaction();
				ret = helper.Select(new ConnectionInfo(connection, transaction, dataSet), obj);
				CommitTransaction();
				// Loaded fires before the state becomes Unchanged, so handlers still see Loading.
				obj.OnLoaded(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Loaded));

				// Unchanged is set even when no row was found, so a missing row leaves the object
				// looking like a loaded one.
				obj.DataState = DataState.Unchanged;

				if (ret && Cache != null)
					Cache.Add(GetUniqueObjectIdentifier(obj), obj);

				return ret;
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectLoadException(e);
			}
		}

		#endregion

		#region Insert

        /// <summary>
        /// This overload still exists to support ad-hoc loading of objects
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
		public bool Insert(Object obj)
		{

			// IDaliObject instances go to the event-raising overload. Only POCOs are inserted
			// here.
			if (obj is IDaliObject)
				return Insert((IDaliObject) obj);

			try
			{
				bool ret;
				ClassHelper helper;

				helper = GetClassHelper(obj.GetType());
				BeginTransaction();

				ret = helper.Insert(new ConnectionInfo(connection, transaction, dataSet), obj);
				CommitTransaction();

				// The indexer replaces an entry left by an earlier Delete of the same key.
				if (ret && Cache != null)
					Cache[GetUniqueObjectIdentifier(obj)] = obj;

				return ret;
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectInsertException(e);
			}

		}


		/// <summary>
		/// Inserts the specified object to the relational database using the information
		/// supplied by the type of the object in conjunction with the global connection 
		/// and class configuration information stored in the DataManager.
		/// </summary>
		/// <param name="obj">An object to insert into the database.</param>
		/// <returns><b>true</b> if the insert succeeded, otherwise <b>false</b>.</returns>
		public bool Insert(IDaliObject obj)
		{
			DaliObjectChangingEventArgs e;
			bool ret = false;

			DaliObject.SetDataManager(this, obj);
			
			e = new DaliObjectChangingEventArgs(EventType.Inserting);
			obj.OnInserting(obj, e);

			if (e.Abort)
			{
				obj.OnInserted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Inserted));
				return false;
			}

			// With object state on, only New objects may be inserted. Modified or Unchanged means
			// the object already came from the database.
			if (Options.UseObjectState)
			{
				if ((obj.DataState == DataState.Modified ||
					obj.DataState == DataState.Unchanged))
				{
					// Inserted reports Failed before the exception, so listeners always get the
					// paired event.
					obj.OnInserted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Failed, EventType.Inserted));
					throw new ObjectAlreadyExistsException();
				}
			}
			
			try
			{
				ClassHelper helper;

				helper = GetClassHelper(obj.GetType());
				BeginTransaction();

				ret = helper.Insert(new ConnectionInfo(connection, transaction, dataSet), obj);
				CommitTransaction();

				return ret;
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e2)
			{
				RollbackTransaction();
				throw new ObjectInsertException(e2);
			}
			finally
			{
				// The finally block runs on success, on failure and on exceptions. Inserted
				// therefore always fires, with Failed whenever ret is still false. State and cache
				// change only on success.
				if (ret)
				{
					obj.DataState = DataState.Unchanged;

					if (Cache != null)
						Cache[GetUniqueObjectIdentifier(obj)] = obj;
				}

				obj.OnInserted(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Inserted));
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// This overload still exists to support ad-hoc loading of objects
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool Update(Object obj)
		{

			// IDaliObject instances go to the event-raising overload.
			if (obj is IDaliObject)
				return Update((IDaliObject) obj);

			bool ret;
			ClassHelper helper;

			try
			{
				helper = GetClassHelper(obj.GetType());
				BeginTransaction();

				// A POCO has no snapshot of earlier values, so the helper gets null. Concurrency
				// checks that rely on earlier values cannot apply here.
				ret = helper.Update(new ConnectionInfo(connection, transaction, dataSet), obj, null);
				CommitTransaction();

			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectUpdateException(e);
			}

			if (ret && Cache != null)
				Cache[GetUniqueObjectIdentifier(obj)] = obj;

			return ret;
		}

		
		/// <summary>
		/// Updates the specified object to the relational database using the information
		/// supplied by the type of the object in conjunction with the global connection 
		/// and class configuration information stored in the DataManager.
		/// </summary>
		/// <param name="obj">The <see cref="Lornerel.Dali.DaliObject"/> to update.</param>
		/// <returns><b>true</b> if update succeeded, otherwise <b>false</b>.</returns>
		/// <remarks>
		/// In RowVersion mode, the UpdateStatement requires both a WHERE on a VersionID value (in conjunction with the
		/// typical Primary Key value(s)). This is normally stored as a <b>Timestamp</b> in the DB, see SQL Server DDL
		/// reference for more information. Not providing a column of this type will cause the update to fail, dispite
		/// having the configuration mode set correctly in the application.
		/// </remarks>
		public bool Update(IDaliObject obj)
		{
			DaliObjectChangingEventArgs e;
			bool ret = false;

			e = new DaliObjectChangingEventArgs(EventType.Updating);
			obj.OnUpdating(obj, e);

			if (e.Abort)
			{
				obj.OnUpdated(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Updated));
				return false;
			}

			if (Options.UseObjectState)
			{
				// Under object state, New and Deleted objects throw after their Updated event. New
				// reports Failed, while Deleted reports NoChange.
				if (obj.DataState == DataState.New)
				{
					obj.OnUpdated(obj, new DaliObjectChangedEventArgs(ChangeStatus.Failed, EventType.Updated));
					throw new ObjectUpdateException("Attempt to update a new object. This object has never been saved to the database. It cannot be updated.");
				}
				if (obj.DataState == DataState.Deleted)
				{
					obj.OnUpdated(obj, new DaliObjectChangedEventArgs(ChangeStatus.NoChange, EventType.Updated));
					throw new ObjectUpdateException("Attempt to update a deleted object. This object has been deleted. It cannot be updated.");
				}
			}
			
			try
			{
				ClassHelper helper;
				helper = GetClassHelper(obj.GetType());
				
				// When object state is on, an Unchanged object is never written. ret stays false,
				// so it is reported as Failed and the cache is left alone.
				if (!Options.UseObjectState || obj.DataState == DataState.Modified)
				{
					BeginTransaction();
					// The earlier values are passed so the helper can match the row as it was
					// loaded, as in row-version mode.
					ret = helper.Update(new ConnectionInfo(connection, transaction, dataSet), obj, obj.PreviousValuesObject);
					CommitTransaction();
				}
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e2)
			{
				RollbackTransaction();
				throw new ObjectUpdateException(e2);
			}
			finally
			{
				// Only a successful write clears Modified. A failed update keeps the object dirty
				// for a retry.
				if (ret)
				{
					obj.DataState = DataState.Unchanged;
				}
				obj.OnUpdated(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Updated));
			}

			if (ret && Cache != null)
				Cache[GetUniqueObjectIdentifier(obj)] = obj;

			return ret;
		}

		#endregion

		#region Save

		/// <summary>
		/// Save "upserts" the data reperesented by the object.
		/// For objects that have undergone a Dali load/find 
		/// this will update the data, while for new objects Dali 
		/// will insert the object.
		/// </summary>
		/// <remarks>
		/// For Backwards compatibility with older DataManager Models. 
		/// This overload will be dropped, with all the IDaliObject model.
		/// </remarks>
		/// <param name="obj">Object to "upsert"</param>
		/// <returns>success of operation</returns>
		public bool Save(Object obj)
		{
			// IDaliObject instances use the state-driven overload.
			if (obj is IDaliObject)
				return Save((IDaliObject) obj);

			bool ret;
			ClassHelper helper;

			// Perform the update
			helper = GetClassHelper(obj.GetType());
			try
			{
				BeginTransaction();
				ret = helper.Update(
					new ConnectionInfo(connection, transaction, dataSet), 
					obj, 
					null
					);
				CommitTransaction();
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectUpdateException(e);
			}

			// If the update failed, try an insert
			if (!ret)
			{
				try
				{
					BeginTransaction();
					ret = helper.Insert(new ConnectionInfo(connection, transaction, dataSet), obj);
					CommitTransaction();
				}
				catch (DaliException)
				{
					RollbackTransaction();
					// Re-throw for prevention of DaliException wrapping by generic Exception catch
					throw;
				}
				catch (System.Exception e2)
				{
					RollbackTransaction();
					throw new ObjectInsertException(e2);
				}
			}

			// Standard handling so this is (method Save) is treated as "Update" is treated by this Manager.
			if (ret && Cache != null)
				Cache[GetUniqueObjectIdentifier(obj)] = obj;

			return ret;

		}


		/// <summary>
		/// Save "upserts" the data reperesented by the object.
		/// For objects that have undergone a Dali load/find 
		/// this will update the data, while for new objects Dali 
		/// will insert the object.
		/// </summary>
		/// <param name="obj">Object to "upsert"</param>
		/// <returns>success of operation</returns>
		public bool Save(IDaliObject obj)
		{
			DaliObjectChangingEventArgs e;
			DaliObjectChangingEventArgs eu;
			DaliObjectChangingEventArgs ei;
			ClassHelper helper;

			bool ret = false;
			DaliObject.SetDataManager(this, obj);

			// All three argument objects are built up front because the branches below raise
			// different combinations of Saving, Updating and Inserting.
			e = new DaliObjectChangingEventArgs(EventType.Saving);
			eu = new DaliObjectChangingEventArgs(EventType.Updating);
			ei = new DaliObjectChangingEventArgs(EventType.Inserting);

			helper = GetClassHelper(obj.GetType());

			if (Options.UseObjectState)
			{
				// The Saving abort flag is read only in the Deleted/default branch. The Modified
				// and New branches continue whatever the flag says.
				obj.OnSaving(obj, e);

				switch (obj.DataState)
				{
					// Modified maps to an update with earlier values. On completion it raises
					// Updated and then Saved, both with the same status.
					case DataState.Modified:

						obj.OnUpdating(obj, eu);

						if (eu.Abort)
						{
							obj.OnUpdated(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Updated));
							return false;
						}

						try
						{
							BeginTransaction();

							ret = helper.Update(
								new ConnectionInfo(connection, transaction, dataSet), 
								obj, 
								obj.PreviousValuesObject
								);

							CommitTransaction();
						}
						catch (DaliException)
						{
							RollbackTransaction();
							// Re-throw for prevention of DaliException wrapping by generic Exception catch
							throw;
						}
						catch (System.Exception e2)
						{
							RollbackTransaction();
							throw new ObjectUpdateException(e2);
						}
						finally
						{
							if (ret)
							{
								obj.DataState = DataState.Unchanged;
							}

							obj.OnUpdated(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Updated));
							obj.OnSaved(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Saved));
						}

						break;

					// New maps to an insert, with Inserting, Inserted and Saved raised in that
					// order.
					case DataState.New:
						obj.OnInserting(obj, ei);
						if (ei.Abort)
						{
							obj.OnInserted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Inserted));
							return false;
						}

						try
						{
							BeginTransaction();
							ret = helper.Insert(new ConnectionInfo(connection, transaction, dataSet), obj);
							CommitTransaction();
						}
						catch (DaliException)
						{
							RollbackTransaction();
							// Re-throw for prevention of DaliException wrapping by generic Exception catch
							throw;
						}
						catch (System.Exception e2)
						{
							RollbackTransaction();
							throw new ObjectInsertException(e2);
						}
						finally
						{
							if (ret)
							{
								obj.DataState = DataState.Unchanged;
							}

							obj.OnInserted(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Inserted));
							obj.OnSaved(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Saved));
						}

						break;

					// Deleted and Unchanged objects are not written at all. Saving counts as a
					// success with NoChange unless a handler aborted it.
					case DataState.Deleted:
					default:
						if (e.Abort)
						{
							obj.OnSaved(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Saved));
							ret = false;
						}
						else
						{
							obj.OnSaved(obj, new DaliObjectChangedEventArgs(ChangeStatus.NoChange, EventType.Saved));
							ret = true;
						}
						break;
				}
			}
			else
			{
				// Without object state there is no way to tell new from existing, so the update is
				// always tried first.
				obj.OnSaving(obj, e);
				obj.OnUpdating(obj, eu);

				if (eu.Abort)
				{
					obj.OnUpdated(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Updated));
					return false;
				}

				//
				// Perform the update
				try
				{
					BeginTransaction();

					ret = helper.Update(
						new ConnectionInfo(connection, transaction, dataSet), 
						obj, 
						obj.PreviousValuesObject
						);

					CommitTransaction();
				}
				catch (DaliException)
				{
					RollbackTransaction();
					// Re-throw for prevention of DaliException wrapping by generic Exception catch
					throw;
				}
				catch (System.Exception e2)
				{
					RollbackTransaction();
					throw new ObjectUpdateException(e2);
				}
				finally
				{
					// A failed update reports NoChange, not Failed, because the insert below may
					// still succeed. Saved fires here only for a successful update; otherwise the
					// insert path raises it.
					obj.OnUpdated(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.NoChange, EventType.Updated));
					if (ret)
						obj.OnSaved(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.NoChange, EventType.Saved));
				}

				//
				// Perform an insert if the update didn't succeed
				if (!ret)
				{
					// If the row exists but the update matched nothing, its earlier values no
					// longer match the stored ones. That is treated as a concurrency conflict,
					// unless OverwriteChanges allows falling through to the insert.
					if (Options.ConflictOption != ConflictOption.OverwriteChanges 
						&& this.Exists(obj))
							throw new DaliConcurrencyException();

					obj.OnInserting(obj, ei);

					if (ei.Abort)
					{
						obj.OnInserted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Inserted));
						return false;
					}

					try
					{
						BeginTransaction();

						// Perform the insert
						ret = helper.Insert(new ConnectionInfo(connection, transaction, dataSet), obj);

						CommitTransaction();
					}
					catch (DaliException)
					{
						RollbackTransaction();
						// Re-throw for prevention of DaliException wrapping by generic Exception catch
						throw;
					}
					catch (System.Exception e3)
					{
						RollbackTransaction();
						throw new ObjectInsertException(e3);
					}
					finally
					{
						obj.OnInserted(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Inserted));
						obj.OnSaved(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Saved));
					}
				}
			}

			// The cache uses the indexer, so a save that inserted and a save that updated both
			// leave exactly one entry.
			if (ret && Cache != null)
				Cache[GetUniqueObjectIdentifier(obj)] = obj;

			return ret;

		}

		#endregion

		#region Delete

		/// <summary>
		/// This overload still exists to support ad-hoc loading of objects
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool Delete(Object obj)
		{

			// IDaliObject instances go to the event-raising overload.
			if (obj is IDaliObject)
				return Delete((IDaliObject) obj);

			bool ret;
			ClassHelper helper;

			try
			{
				helper = GetClassHelper(obj.GetType());
				BeginTransaction();

				// A POCO delete has no earlier values, so the row is matched by what the helper
				// derives from the object alone. The cache entry is not removed here.
				ret = helper.Delete(new ConnectionInfo(connection, transaction, dataSet), obj, null);
				CommitTransaction();

			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectDeleteException(e);
			}

			return ret;
		}


		/// <summary>
		/// Deletes an object using the information supplied by the type of the object
		/// in conjunction with the global connection  and class configuration 
		/// information stored in the DataManager.
		/// </summary>
		/// <param name="obj">An object to delete from the database.</param>
		/// <returns><b>true</b> if object was deleted, otherwise <b>false</b>.</returns>
		public bool Delete(IDaliObject obj)
		{
			DaliObjectChangingEventArgs e;

				e = new DaliObjectChangingEventArgs(EventType.Deleting);
				// Deleting runs before any state check, so handlers can abort even for objects the
				// state rules would reject.
				obj.OnDeleting(obj, e);
				
				if (e.Abort)
				{
					obj.OnDeleted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Aborted, EventType.Deleted));
					return false;
				}

			if (Options.UseObjectState)
			{
				if (obj.DataState == DataState.New)
				{
					obj.OnDeleted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Failed, EventType.Deleted));
					throw new ObjectDeleteException("Attempt to delete a new object. This object has never been saved to the database. It cannot be deleted.");
				}
				// Deleting an already deleted object is idempotent: it reports Successful and
				// returns true without touching the database.
				if (obj.DataState == DataState.Deleted)
				{
					obj.OnDeleted(obj, new DaliObjectChangedEventArgs(ChangeStatus.Successful, EventType.Deleted));
					return true;
				}
			}
			
			bool ret = false;
			try
			{
				ClassHelper helper;
				helper = GetClassHelper(obj.GetType());
				
				BeginTransaction();
				ret = helper.Delete(new ConnectionInfo(connection, transaction, dataSet), obj, obj.PreviousValuesObject);
				CommitTransaction();

				// A delete that removed nothing while the row still exists means the stored row
				// changed since it was loaded. This raises DaliConcurrencyException unless
				// OverwriteChanges is set. The Exists call runs its own Begin/Commit cycle.
				if (!ret
					&& Options.ConflictOption != ConflictOption.OverwriteChanges 
					&& this.Exists(obj))
					throw new DaliConcurrencyException();

				return ret;
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e2)
			{
				RollbackTransaction();
				throw new ObjectDeleteException(e2);
			}
			finally
			{
				// Only a confirmed delete moves the object to Deleted. The cache entry for it is
				// kept.
				if (ret)
				{
					obj.DataState = DataState.Deleted;
				}
			   obj.OnDeleted(obj, new DaliObjectChangedEventArgs( ret ? ChangeStatus.Successful : ChangeStatus.Failed, EventType.Deleted));
			}
		}

		/// <summary>
		/// Deletes the rows in the relational database that represent the specified
		/// managed type and match the criteria supplied.
		/// </summary>
		/// <remarks>
		///	<para>
		/// Don't include the WHERE keyword in the criteria.
		/// </para>
		/// </remarks>
		/// <param name="criteria">A rule that qualifies the search.</param>
		/// <returns>The number of rows in the relational database that were deleted.</returns>
		public int Delete<T>(string criteria)
		{
			Type type = typeof(T);
			ClassHelper helper;

			helper = GetClassHelper(type);

			// Bulk deletes bypass BeginTransaction and CommitTransaction. They use whatever
			// transaction is current, which is the external one when SetTransaction was called. No
			// events fire and the cache is left alone.
			return helper.Delete(new ConnectionInfo(connection, transaction, dataSet), type, criteria);
		}
		
		/// <summary>
		/// Deletes the rows in the relational database that represent the specified
		/// managed type instance and match the criteria supplied.
		/// </summary>
		/// <remarks>

		///	<para>
		/// Don't include the WHERE keyword in the criteria.
		/// </para>
		/// </remarks>
		/// <param name="type">Type of objects to find.</param>
		/// <param name="criteria">A rule that qualifies the search.</param>
		/// <returns>The number of rows in the relational database that were deleted</returns>
		[Obsolete("This overload is intended for backward compatibility with previous versions. Use the type-safe generics-based version instead.")]
		public int Delete(Type type, string criteria)
		{
			ClassHelper helper;

			helper = GetClassHelper(type);

			// Same path as the generic overload; the type is passed explicitly.
			return helper.Delete(new ConnectionInfo(connection, transaction, dataSet), type, criteria);
		}

		#endregion

		#region Find

		/// <summary>
		/// This method is still implemented to serve a purpose of local-scope pre-loading values in to POCO.
		/// Discouraged use #Dali.DataManager.Load(Object) if possible
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public Object Find(Object obj)
		{
			int id = 0;
			Object cached = null;

			// Check cache first
			if (Cache != null)
			{
				// Check if this is a cache we should use
				id = GetUniqueObjectIdentifier(obj);
				cached = Cache[id];

				// Return from cache if it exists
				if (cached != null)
				{
					return cached;
				}
			}

			// Otherwise load it from the database
			try
			{
				bool ret;
				ClassHelper helper;

				helper = GetClassHelper(obj);
				BeginTransaction();
				ret = helper.Select(new ConnectionInfo(connection, transaction, dataSet), obj);
				CommitTransaction();

				// "Cache it" if we got or hit and result and were configured
				if (ret && Cache != null)
					Cache[id] = obj;
				else if (! ret)
					return null;

				return obj;
			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				throw new ObjectLoadException(e);
			}
		}

		/// <summary>
		/// Finds the rows in the relational database that represent the specified
		/// managed type instance and match the criteria and order supplied. Returns an IList.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Don't include the WHERE or ORDER keywords in the criteria and the order clauses.
		/// </para>
		/// <para>
		/// The order in the IList is the same as the order of inserts into the relational
		/// database, which is usually different to the order of entries in the database's tables. 
		/// For industrial strength sorting with any one of a potentially infinite number
		/// sort clauses, use a dataset.
		/// </para>
		/// </remarks>
		/// <param name="type">Type of objects to find.</param>
		/// <param name="criteria">A rule that qualifies the search. <b>null</b> returns all records.</param>
		/// <param name="order">A clause that sorts the result set. <b>null</b> sorts in the order of the primary
		/// keys.</param>
		/// <returns>An ArrayList object containing the search results.</returns>
		[Obsolete("This overload is intended for backward compatibility with previous versions. Use the type-safe generics-based version instead.")]
		public ArrayList Find(Type type, string criteria, string order)
		{
			ClassHelper helper;
			ArrayList objects;
			ArrayList list;

			helper = GetClassHelper(type);
			// The lookup itself runs without BeginTransaction and CommitTransaction, on whatever
			// transaction is current.
			objects = helper.Find(new ConnectionInfo(connection, transaction, dataSet), type, criteria, order);
			
			// With a cache, a new list is built so that rows already cached are replaced by their
			// cached instances. The same key then always yields the same object. Without a cache,
			// the helper's own list is returned.
			if (Cache != null)
				list = new ArrayList();
			else
				list = objects;
			
			foreach (object obj in objects)
			{
				// The manager is attached before any caching or event, so handlers see an object
				// bound to this manager.
				DaliObject.SetDataManager(this, obj);

				if (Cache != null)
				{

					int identifier;
					identifier = GetUniqueObjectIdentifier(obj);
					// This keeps the cached instance and throws away the freshly read one, so
					// values just fetched for that row are not applied to it.
					if (Cache.Contains(identifier))
						list.Add(Cache[identifier]);
					else
					{
						Cache[identifier] = obj;
						list.Add(obj);
					}
				}

				// If the object in question is a DaliObject instance, trigger or return the OnObjectCreated method
				IDaliObject daliObj = obj as IDaliObject;
				if (daliObj != null)
				{
					// ObjectCreated fires for the freshly read object, even when the cache
					// returned a different instance for the list.
					OnObjectCreated(this, new DaliObjectCreatedEventArgs(daliObj));

					// Dali resets the dataState and triggers corresponding events after the object has been created in order to complete its pseudo-loading.
					daliObj.DataState = DataState.Unchanged;					
					daliObj.OnLoading(daliObj, new DaliObjectChangingEventArgs(EventType.Loading));
					daliObj.OnLoaded(daliObj, new DaliObjectChangedEventArgs(ChangeStatus.Successful, EventType.Loaded));

				}
			}
			
			return list;
		}
		
		/// <summary>
		/// Finds the rows in the relational database that represent the specified
		/// managed type and match the criteria and order supplied. Returns a typed list.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="criteria"></param>
		/// <param name="order"></param>
		/// <returns></returns>
		public List<T> Find<T>(string criteria, string order)
		{
			Type type;
			ClassHelper helper;
			List<T> objects;
			List<T> list;
			
			type = typeof(T);
			helper = GetClassHelper(type);
			// The generic path follows the same rules as the Type overload above: no transaction
			// cycle, cache identity substitution, and pseudo-load events.
			objects = helper.Find<T>(new ConnectionInfo(connection, transaction, dataSet), criteria, order);
			
			if (Cache != null)
				list = new List<T>();
			else
				list = objects;
			
            foreach (T obj in objects)
            {
                DaliObject.SetDataManager(this, obj);

                if (Cache != null)
                {

                    int identifier;
                    identifier = GetUniqueObjectIdentifier(obj);
                    // When a cached instance is returned, events below still fire on the freshly
                    // read object, not on the cached one.
                    if (Cache.Contains(identifier))
                        list.Add((T)Cache[identifier]);
                    else
                    {
                        Cache[identifier] = obj;
                        list.Add(obj);
                    }
                }

                // If the object in question is a DaliObject instance, trigger or return the OnObjectCreated method
                IDaliObject daliObj = obj as IDaliObject;
                if (daliObj != null)
                {
                    OnObjectCreated(this, new DaliObjectCreatedEventArgs(daliObj));

                    // Dali resets the dataState and triggers corresponding events after the object has been created in order to complete its pseudo-loading.
                    daliObj.DataState = DataState.Unchanged;
                    daliObj.OnLoading(daliObj, new DaliObjectChangingEventArgs(EventType.Loading));
                    daliObj.OnLoaded(daliObj, new DaliObjectChangedEventArgs(ChangeStatus.Successful, EventType.Loaded));

                }
            }

			return list;
		}

		#endregion

		#region Exists

		/// <summary>
		/// Determines if an object not equal to <b>null</b> exists in the database using the information
		/// supplied by the type of the object in conjunction with the global connection 
		/// and class configuration information stored in the DataManager.
		/// </summary>
		/// <param name="obj">The object to check for existence.</param>
		/// <returns>Returns <b>true</b> if the object exists in the database, otherwise <b>false</b>.</returns>
		public bool Exists(Object obj)
		{
			bool result = false;

			// The manager is attached before the check, so a POCO without DataManager support is
			// passed through SetDataManager as well.
			DaliObject.SetDataManager(this, obj);

			try
			{
				ClassHelper helper;
			
				helper = GetClassHelper(obj.GetType());
				BeginTransaction();
				// This gets its own Begin/Commit cycle, so calling it from inside Save or Delete
				// opens and closes a further transaction.
				result = helper.Exists(new ConnectionInfo(connection, transaction, dataSet), obj);
				CommitTransaction();

				return result;

			}
			catch (DaliException)
			{
				RollbackTransaction();
				// Re-throw for prevention of DaliException wrapping by generic Exception catch
				throw;
			}
			catch (System.Exception e)
			{
				RollbackTransaction();
				// Failures are reported as load errors, because Exists is a read.
				throw new ObjectLoadException(e);
			}
		}

		#endregion

		#region Count

		/// <summary>
		/// Counts the rows in the relational database that represent the specified
		/// managed type and match the criteria supplied.
		/// </summary>
		/// <remarks>
		/// Don't include the WHERE keyword in the criteria.
		/// </remarks>
		///  <param name="criteria">A rule that qualifies the search.</param>
		/// <returns>An integer containing the number of rows in the relational database.</returns>
		public int Count<T>(string criteria)
		{
			ClassHelper helper;

			helper = GetClassHelper(typeof(T));

			// Counting bypasses the transaction cycle and uses whatever transaction is current.
			// The criteria text is handed to the helper as given.
			return helper.Count(new ConnectionInfo(connection, transaction, dataSet), typeof(T), criteria);
		}

        /// <summary>
		/// Counts the rows in the relational database that represent the specified
		/// managed type and match the criteria supplied.
		/// </summary>
		/// <remarks>
		/// Don't include the WHERE keyword in the criteria.
		/// </remarks>
		/// <param name="type">Type of objects to find.</param>
		/// <param name="criteria">A rule that qualifies the search.</param>
		/// <returns>An integer containing the number of rows in the relational database.</returns>
		public int Count(Type type, string criteria)
		{
			ClassHelper helper;

			helper = GetClassHelper(type);

			return helper.Count(new ConnectionInfo(connection, transaction, dataSet), type, criteria);
		}
		#endregion
		#region Private ClassHelper access methods

		/// <summary>
		/// Sets the ClassHelper for the specified type.
		/// Assigns the DataManager and Type to the helper.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="helper"></param>
		internal void SetClassHelper(Type type, ClassHelper helper)
		{
			// The indexer replaces any earlier helper for the type rather than throwing.
			classHelpers[type] = helper;
			// The back-reference and type are stamped here, so helpers built elsewhere are also
			// bound to this manager.
			helper.dataManager = this;
			helper.representedType = type;
		}


		/// <summary>
		/// A helper method to register the underlying ClassHelpers for a type as necessary
		/// </summary>
		internal ClassHelper GetClassHelper(object obj)
		{
			// The key is the runtime type, so a subclass instance registers separately from its
			// base type.
			return GetClassHelper(obj.GetType());
		}


		/// <summary>
		/// A helper method to register the underlying ClassHelpers for a type as necessary
		/// </summary>
		internal ClassHelper GetClassHelper(Type type)
		{
			// Auto-register if the type isn't registered
			if (!classHelpers.ContainsKey(type))
				RegisterClass(type);

			return classHelpers[type];
		}

		#endregion
		#region Caching
		/// <summary>
		/// Allows you to set and get a cache to be used in Find operations.
		/// </summary>
		public System.Collections.IDictionary Cache 
		{
			get
			{
				return this.cache_;
			}
			set
			{
				// Any IDictionary is accepted. Setting null turns caching off for all later
				// operations, and entries already in the old dictionary are left alone.
				this.cache_ = value;
			}
		}

		/// <summary>
		/// Uniquely identifies an object based on type/key combination.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private int GetUniqueObjectIdentifier(object obj)
		{
			Type type;
			string identifier;
			ClassHelper helper;

			type = obj.GetType();
			// IDaliObject instances are keyed by their own hash code. Two instances holding the
			// same row therefore get separate cache entries unless that type overrides
			// GetHashCode.
			if (typeof(IDaliObject).IsAssignableFrom(type))
				return obj.GetHashCode();

			helper = GetClassHelper(type);
			// For POCOs, the key combines the type name and the key member values. For example,
			// type Shop.Order with keys 5 and 7 gives "Shop.Order|5|7" before hashing, so equal
			// keys on different types never share a string.
			identifier = type.FullName;

			// Key members are taken in the helper's list order. Reordering that list changes every
			// identifier, which breaks lookups in a cache filled earlier.
			foreach (MemberData md in helper.keyMemberDataList)
			{
				identifier += "|" + helper.GetMemberValue(obj, md.FieldName);
			}

			// Only the int hash is stored, not the full string.
			return identifier.GetHashCode();
		}
		#endregion
		#region Debugging
		/// <summary>
		/// Retrieves the SQL statement that will be used for loading an IDaliObject.
		/// </summary>
		/// <param name="type">
		/// A System.Type instance describing an IDaliObject class defined by a Dali attribute-decorated POCO object
		/// </param>
		/// <returns>Select SQL command text</returns>
		/// <remarks>
		/// Provides easy access to the Dali generated select statement. This may be useful 
		/// in backwards compatible implementations of Dali or for advanced preformance users.
		/// 
		/// VS includes built-in debugging features that are often more fflexibel than this option.
		/// 
		/// This method is exposed to allow client users access to POCO satori states - POCO classes that
		/// indade more functionality that Dali Attribute decorations to write serviceable code with. 
		/// This exposure is intenrional.
		/// </remarks>
		public string GetSelectStatement(Type type)
		{
			ClassHelper helper;

			// Asking for a statement registers the type if needed, so this debugging call can
			// itself need a connection.
			helper = GetClassHelper(type);
			// Null means the helper has no command of this kind, not that the type is unknown.
			if (helper != null
				&& helper.SelectCommand != null)
			{
				return helper.SelectCommand.CommandText;
			}
			return null;
		}


		/// <summary>
		/// Retrieves the SQL statement that will be used for inserting an IDaliObject.
		/// </summary>
		/// <param name="type">
		/// A System.Type instance describing an IDaliObject class defined by a Dali attribute-decorated POCO object
		/// </param>
		/// <returns>Insert SQL command text</returns>
		/// <remarks>
		/// Provides easy access to the Dali generated insert statement. This may be useful 
		/// in backwards compatible implementations of Dali or for advanced preformance users.
		/// 
		/// VS includes built-in debugging features that are often more flexible than this option.
		/// 
		/// This method is exposed to allow client users access to POCO satori states - POCO classes that
		/// indade more functionality that Dali Attribute decorations to write serviceable code with. 
		/// This exposure is intenrional.
		/// </remarks>
		public string GetInsertStatement(Type type)
		{
			ClassHelper helper;

			// Same lazy registration and null rules as GetSelectStatement.
			helper = GetClassHelper(type);
			if (helper != null
				&& helper.InsertCommand != null)
			{
				return helper.InsertCommand.CommandText;
			}
			return null;
		}


		/// <summary>
		/// Retrieves the SQL statement that will be used for updating an IDaliObject.
		/// </summary>
		/// <param name="type">
		/// A System.Type instance describing an IDaliObject class defined by a Dali attribute-decorated POCO object
		/// </param>
		/// <returns>Update SQL command text</returns>
		/// <remarks>
		/// Provides easy access to the Dali generated update statement. This may be useful 
		/// in backwards compatible implementations of Dali or for advanced preformance users.
		/// 
		/// VS includes built-in debugging features that are often more flexible than this option.
		/// 
		/// This method is exposed to allow client users access to POCO satori states - POCO classes that
		/// indade more functionality that Dali Attribute decorations to write serviceable code with. 
		/// This exposure is intenrional.
		/// </remarks>
		public string GetUpdateStatement(Type type)
		{
			ClassHelper helper;

			// Same lazy registration and null rules as GetSelectStatement.
			helper = GetClassHelper(type);
			if (helper != null
				&& helper.UpdateCommand != null)
			{
				return helper.UpdateCommand.CommandText;
			}
			return null;
		}


		/// <summary>
		/// Retrieves the SQL statement that will be used for deleting an IDaliObject.
		/// </summary>
		/// <param name="type">
		/// A System.Type instance describing an IDaliObject class defined by a Dali attribute-decorated POCO object
		/// </param>
		/// <returns>Delete SQL command text</returns>
		/// <remarks>
		/// Provides easy access to the Dali generated delete statement. This may be useful 
		/// in backwards compatible implementations of Dali or for advanced preformance users.
		/// 
		/// VS includes built-in debugging features that are often more flexible than this option.
		/// 
		/// This method is exposed to allow client users access to POCO satori states - POCO classes that
		/// indade more functionality that Dali Attribute decorations to write serviceable code with. 
		/// This exposure is intenrional.
		/// </remarks>
		public string GetDeleteStatement(Type type)
		{
			ClassHelper helper;

			// Same lazy registration and null rules as GetSelectStatement.
			helper = GetClassHelper(type);
			if (helper != null
				&& helper.DeleteCommand != null)
			{
				return helper.DeleteCommand.CommandText;
			}
			return null;
		}


		/// <summary>
		/// Retrieves the SQL statement that will be used for "Exist's" on an IDaliObject.
		/// </summary>
		/// <param name="type">
		/// A System.Type instance describing an IDaliObject class defined by a Dali attribute-decorated POCO object
		/// </param>
		/// <returns>Exists (select) SQL command text</returns>
		/// <remarks>
		/// Provides easy access to the Dali generated exists statement. This may be useful 
		/// in backwards compatible implementations of Dali or for advanced preformance users.
		/// 
		/// VS includes built-in debugging features that are often more flexible than this option.
		/// </remarks>
		internal string GetExistsStatement(Type type)
		{
			ClassHelper helper;

			// This is internal, since the Exists statement is used only inside the library.
			helper = GetClassHelper(type);
			if (helper != null
				&& helper.ExistsCommand != null)
			{
				return helper.ExistsCommand.CommandText;
			}
			return null;
		}

		#endregion
	}
}
