using System;
using System.Collections;
using System.Text;
using System.Reflection;

namespace Lornerel.Dali
{
    /// <summary>
    /// The DaliObject class is a base class from which you can derive classes
    /// for use with Dali.  It provides you with automatic change tracking,
    /// event handlers, and default implementations of those event handlers.  It is
    /// recommended that you use DaliObject as a base class for all of your Dali
    /// classes.
    /// </summary>
    [Serializable]
    public class DaliObject : IDaliObject
    {
        #region Private Members

        private IDaliObject oldValues_dali_ = null;

        /// <summary>
        /// Cached key hash. It is returned unchanged while the object is Unchanged and
        /// UseObjectState is on, and recomputed otherwise.
        /// </summary>
        private int hashCode_ = 0;

        /// <summary>
        /// The data manager is not serialized. After deserialization the DataManager getter falls
        /// back to DataManager.Default.
        /// </summary>
        [NonSerialized]
        internal IDataManager dataManager_dali_ = null;
        private DaliObjectFieldChangedEventHandler _changed;
        private EventHandler _aborted;
        private DaliObjectChangingEventHandler _loading;
        private DaliObjectChangedEventHandler _loaded;
        private DaliObjectChangingEventHandler _inserting;
        private DaliObjectChangedEventHandler _inserted;
        private DaliObjectChangingEventHandler _updating;
        private DaliObjectChangedEventHandler _updated;
        private DaliObjectChangingEventHandler _saving;
        private DaliObjectChangedEventHandler _saved;
        private DaliObjectChangingEventHandler _deleting;
        private DaliObjectChangedEventHandler _deleted;

        #endregion

        private object theObject_dali_ = null;

		#region Properties

        internal BindingFlags bindingFlags_dali_
        {
            get
            {
                if (this.DataManager.Options.AccessOnlyPublicFields)
                    return BindingFlags.Instance | BindingFlags.Public;
                else
                    return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            }
        }


		public DataState DataState
		{
			get
			{
				return this.dataObjectState_;
			}
			set
			{
				dataObjectState_ = value;
			}
		}


        /// <summary>
        /// Gets or sets IDataManager object used by this object.
        /// </summary>
        public IDataManager DataManager
        {
            get
            {
                if ( dataManager_dali_ == null )
                    dataManager_dali_ = Lornerel.Dali.DataManager.Default;

                // Throws when neither this object nor the default has a data manager.
                if ( dataManager_dali_ == null )
                    throw new NoDataManagerException();

                return dataManager_dali_;
            }

            set
            {
                dataManager_dali_ = value;
            }
        }

		#endregion

		#region Events

        /// <summary>
        /// Raised after any member of an object is changed.
        /// </summary>
        public event DaliObjectFieldChangedEventHandler Changed
        {
            // Synchronized add and remove lock on this instance, so concurrent subscriptions are
            // not lost during the delegate combine.
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._changed += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._changed -= value;
            }
        }

        /// <summary>
        /// Raised when an abort occurs.
        /// </summary>
        public event EventHandler Aborted
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._aborted += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._aborted -= value;
            }
        }

        /// <summary>
        /// Raised before an object is loaded.
        /// </summary>
        public event DaliObjectChangingEventHandler Loading
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._loading += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._loading -= value;
            }
        }

        /// <summary>
        /// Raised after an object is loaded.
        /// </summary>
        public event DaliObjectChangedEventHandler Loaded
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._loaded += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._loaded -= value;
            }
        }

        /// <summary>
        /// Raised before an object is inserted.
        /// </summary>
        public event DaliObjectChangingEventHandler Inserting
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._inserting += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._inserting -= value;
            }
        }

        /// <summary>
        /// Raised after an object is inserted.
        /// </summary>
        public event DaliObjectChangedEventHandler Inserted
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._inserted += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._inserted -= value;
            }
        }

        /// <summary>
        /// Raised before an object is updated.
        /// </summary>
        public event DaliObjectChangingEventHandler Updating
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._updating += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._updating -= value;
            }
        }

        /// <summary>
        /// Raised after an object is updated.
        /// </summary>
        public event DaliObjectChangedEventHandler Updated
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._updated += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._updated -= value;
            }
        }

        /// <summary>
        /// Raised before an object is saved.
        /// </summary>
        public event DaliObjectChangingEventHandler Saving
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._saving += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._saving -= value;
            }
        }

        /// <summary>
        /// Raised after an object is saved.
        /// </summary>
        public event DaliObjectChangedEventHandler Saved
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._saved += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._saved -= value;
            }
        }

        /// <summary>
        /// Raised before an object is deleted.
        /// </summary>
        public event DaliObjectChangingEventHandler Deleting
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._deleting += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._deleting -= value;
            }
        }

        /// <summary>
        /// Raised after an object is deleted.
        /// </summary>
        public event DaliObjectChangedEventHandler Deleted
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ]
            add
            {
                this._deleted += value;
            }

            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized ) ] 
            remove
            {
                this._deleted -= value;
            }
        }

        #endregion

        private Hashtable dynamicFields_dali_ = new Hashtable();

        private Hashtable previousValues_dali_ = new Hashtable();

        private DataState dataObjectState_ = DataState.New;

        /// <summary>
		/// Default constructor.  Establishes that 'this' is the object to operate on.
		/// </summary>
		public DaliObject() : base()
		{
            this.theObject_dali_ = this;
		}

		/// <summary>
		/// Constructor.  Takes any type of object.
		/// </summary>
		public DaliObject(Object obj) : base()
		{
            this.theObject_dali_ = obj;
		}

		/// <summary>
		/// Invoke this method to simulate raising the Loading event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangingEventArgs containing information about the event</param>
		public void OnLoading(Object sender, DaliObjectChangingEventArgs e) 
		{
			// raise the event
			if (this._loading != null)
				this._loading(sender, e);

            // The Abort flag set by a handler only raises Aborted. This method does not stop the
            // load; the caller must check e.Abort.
            if (e.Abort)
                this.OnAborted(sender, System.EventArgs.Empty);
		}

		/// <summary>
		/// Invoke this method to simulate raising the Loaded event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangedEventArgs containing information about the event</param>
		public void OnLoaded(Object sender, DaliObjectChangedEventArgs e) 
		{
			// raise the event
			if (this._loaded != null)
				this._loaded(sender, e);

			// save state
			this.dataObjectState_ = DataState.Unchanged;
		}

		/// <summary>
		/// Invoke this method to simulate raising the Inserting event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangingEventArgs containing information about the event</param>
		public void OnInserting(Object sender, DaliObjectChangingEventArgs e)
		{
			// raise the event
			if (this._inserting != null)
				this._inserting(sender, e);

            if (e.Abort)
                this.OnAborted(sender, System.EventArgs.Empty);
		}

		/// <summary>
		/// Invoke this method to simulate raising the Inserted event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangedEventArgs containing information about the event</param>
		public void OnInserted(Object sender, DaliObjectChangedEventArgs e) 
		{
			// raise the event
			if (this._inserted != null)
				this._inserted(sender, e);

		}

		/// <summary>
		/// Invoke this method to simulate raising the Updating event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangingEventArgs containing information about the event</param>
		public void OnUpdating(Object sender, DaliObjectChangingEventArgs e) 
		{
			// raise the event
			if (this._updating != null)
				this._updating(sender, e);

            if (e.Abort)
                this.OnAborted(sender, System.EventArgs.Empty);
		}

		/// <summary>
		/// Invoke this method to simulate raising the Updated event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangedEventArgs containing information about the event</param>
		public void OnUpdated(Object sender, DaliObjectChangedEventArgs e) 
		{
			// raise the event
			if (this._updated != null)
				this._updated(sender, e);

		}

		/// <summary>
		/// Invoke this method to simulate raising the Saving event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangingEventArgs containing information about the event</param>
		public void OnSaving(Object sender, DaliObjectChangingEventArgs e) 
		{
			// raise the event
			if (this._saving != null)
				this._saving(sender, e);

		}

		/// <summary>
		/// Invoke this method to simulate raising the Saved event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangedEventArgs containing information about the event</param>
		public void OnSaved(Object sender, DaliObjectChangedEventArgs e)
		{
			// raise the event
			if (this._saved != null)
				this._saved(sender, e);

			// save state
			this.dataObjectState_ = DataState.Unchanged;
		}

		/// <summary>
		/// Invoke this method to simulate raising the Deleting event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangingEventArgs containing information about the event</param>
		public void OnDeleting(Object sender, DaliObjectChangingEventArgs e) 
		{
			// raise the event
			if (this._deleting != null)
				this._deleting(this.theObject_dali_, e);
		}

		/// <summary>
		/// Invoke this method to simulate raising the Deleted event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectChangedEventArgs containing information about the event</param>
		public void OnDeleted(Object sender, DaliObjectChangedEventArgs e) 
		{
			// save state
			this.dataObjectState_ = DataState.Deleted;

			// raise the event
			if (this._deleted != null)
				this._deleted(this.theObject_dali_, e);
		}

		/// <summary>
		/// Invoke this method to simulate raising the Changed event.
		/// </summary>
		/// <param name="sender">The object raising the event</param>
		/// <param name="e">A DaliObjectFieldChangedEventArgs containing information about the event</param>
		public void OnChanged(Object sender, DaliObjectFieldChangedEventArgs e) 
		{
			// save state
			this.dataObjectState_ = DataState.Modified;

			// raise the event
			if (this._changed != null)
				this._changed(this.theObject_dali_, e);
		}

        public void OnAborted(Object sender, EventArgs e)
        {
			// raise the event
			if (this._aborted != null)
				this._aborted(this.theObject_dali_, e);
        }
		
        /// <summary>
        /// Objects that are New or Loading never become Modified, so populating them does not count
        /// as a change.
        /// </summary>
        public void SetModified()
        {
            if (this.DataState != DataState.Loading && this.DataState != DataState.New)
                this.OnChanged(this.theObject_dali_, new DaliObjectFieldChangedEventArgs());
        }

        public void SetModified(string fieldName, object oldValue, object newValue)
        {
            if (this.DataState != DataState.Loading && this.DataState != DataState.New)
            {
                // DaliValue wrappers are unwrapped so that a wrapped value and its plain equal
                // compare as unchanged.
                if (oldValue is DaliValue)
                    oldValue = ((DaliValue)oldValue).Value;

                if (newValue is DaliValue)
                    newValue = ((DaliValue)newValue).Value;

                // A change is raised only when exactly one side is null, or when both are non-null
                // and not Equal.
                if ((oldValue == null && newValue != null) || (oldValue != null && newValue == null) || (oldValue != null && !oldValue.Equals(newValue)))
                    this.OnChanged(this.theObject_dali_, new DaliObjectFieldChangedEventArgs(fieldName, oldValue, newValue));
            }
        }

		/// <summary>
		/// Invoke the DataManager object's Load method to load the object.
		/// </summary>
		public void Load()
		{
            // An object whose key hash is already in the cache cannot be loaded again. A cache of
            // null turns this check off.
            if ( this.DataManager.Cache != null && this.DataManager.Cache.Contains(this.GetHashCode()) )
                throw new ObjectNotLoadableException();

            this.DataManager.Load(this.theObject_dali_);
		}

		/// <summary>
		/// Invoke the DataManager object's Save method to save the object.
		/// </summary>
		public void Save()
		{
            this.DataManager.Save(this.theObject_dali_);
		}

		/// <summary>
		/// Invoke the DataManager object's Update method to save the object.
		/// </summary>
		public void Update()
		{
            this.DataManager.Update(this.theObject_dali_);
		}

		/// <summary>
		/// Invoke the DataManager object's Insert method to save the object.
		/// </summary>
		public void Insert()
		{
            this.DataManager.Insert(this.theObject_dali_);
		}

		/// <summary>
		/// Invoke the DataManager object's Delete method to save the object.
		/// </summary>
		public void Delete()
		{
            this.DataManager.Delete(this.theObject_dali_);
		}

        /// <summary>
        /// Does nothing for objects that do not implement IDaliObject.
        /// </summary>
        internal static void SetDataManager(IDataManager dataManager, object obj)
        {
            if ( obj is IDaliObject )
            {
                IDaliObject daliObject = (IDaliObject) obj;

                daliObject.DataManager = dataManager;
            }
        }

		/// <summary>
		/// Returns the value of the member.
		/// </summary>
		/// <param name="memberName">The name of the member whose value is to be returned.</param>
		/// <returns>An Object containing the value of the named member.</returns>
		public object GetValue(string memberName)
		{
            if ( this.dynamicFields_dali_.Contains(memberName))
                return this.dynamicFields_dali_[memberName];

			Type type = this.theObject_dali_.GetType();

			// Fields are looked up with the configured binding flags, but properties only by the
			// default public lookup.
			MemberInfo member = type.GetField(memberName, this.bindingFlags_dali_);

			if ( member == null )
				member = type.GetProperty(memberName);

			// GetValue throws for an unknown name. InternalGetValue below returns null for one
			// instead.
			if ( member == null )
				throw new InvalidMemberNameException(String.Format("'{0}' is not a field or property in class '{1}'.", memberName, this.theObject_dali_.GetType().Name));

			object returnValue = null;

			if ( member is FieldInfo )
				returnValue =  ((FieldInfo) member).GetValue(this.theObject_dali_);
			else
				returnValue = ((PropertyInfo) member).GetValue(this.theObject_dali_, null);

            return returnValue;
		}

        public IDaliObject PreviousValuesObject
        {
            get
            {
                // Created lazily as a new instance of this object's type, which needs a public
                // parameterless constructor, and it shares this object's data manager.
                if (this.oldValues_dali_ == null)
                {
                    Type type = this.GetType();

                    this.oldValues_dali_ = (IDaliObject) type.Assembly.CreateInstance(type.FullName, false);
                    this.oldValues_dali_.DataManager = this.DataManager;
                }

                return this.oldValues_dali_;
            }
        }

        public object GetPreviousValue(string memberName)
        {
            return this.PreviousValuesObject.GetValue(memberName);
        }

        internal void SetPreviousValue(string memberName, object value)
        {
            this.PreviousValuesObject.SetValue(memberName, value);
        }

        internal object InternalGetValue(string memberName)
        {
            if (this.dynamicFields_dali_.Contains(memberName))
                return this.dynamicFields_dali_[memberName];

            Type type = this.theObject_dali_.GetType();

            MemberInfo member = type.GetField(memberName, this.bindingFlags_dali_);

            if (member == null)
                member = type.GetProperty(memberName);

            if (member == null)
                return null;

            object returnValue = null;

            // Getter exceptions are swallowed and turn into null, so SetValue can take a snapshot
            // of a member even when its getter throws.
            try
            {
                if (member is FieldInfo)
                    returnValue = ((FieldInfo)member).GetValue(this.theObject_dali_);
                else
                    returnValue = ((PropertyInfo)member).GetValue(this.theObject_dali_, null);
            }
            catch (Exception)
            {
            }

            return returnValue;
        }
       

        /// <summary>
		/// Sets the value of the member.
		/// </summary>
		/// <param name="memberName">The name of the member whose value is to be set.</param>
		/// <param name="value">The value to assign to the named member.</param>
		public void SetValue(string memberName, object value)
		{
            // SetModified needs this
            object oldValue = this.InternalGetValue(memberName);

			Type type = this.theObject_dali_.GetType();

			MemberInfo member = type.GetField(memberName, this.bindingFlags_dali_);

			if ( member == null )
				member = type.GetProperty(memberName);

            if (member == null)
            {
                // An unknown name is stored as a dynamic field, which GetValue then returns ahead
                // of any real member.
                this.dynamicFields_dali_[memberName] = value;
            }
			else if ( member is FieldInfo )
			{
				FieldInfo fieldInfo = (FieldInfo) member;

                // A member that can hold a DaliValue always receives a wrapped value, so null
                // becomes a DaliValue around null.
                if (fieldInfo.FieldType.IsAssignableFrom(typeof(DaliValue)))
                {
                    if (!(value is DaliValue))
                        value = new DaliValue(value);
                }
                else if (value == null)
                {
                    value = DaliNull.NullValueForType(fieldInfo.FieldType);
                }


                fieldInfo.SetValue(this.theObject_dali_, value);
			}
			else
			{
                PropertyInfo propertyInfo = (PropertyInfo)member;

                if (propertyInfo.PropertyType.IsAssignableFrom(typeof(DaliValue)))
                {
                    if (!(value is DaliValue))
                        value = new DaliValue(value);
                }
                else if (value == null)
                    value = DaliNull.NullValueForType(propertyInfo.PropertyType);


                if (propertyInfo.CanWrite)
                    propertyInfo.SetValue(this.theObject_dali_, value, null);
                else
                    this.dynamicFields_dali_[memberName] = value;
            }

            // Same null-aware inequality test as in SetModified; raising still depends on the
            // state check there.
            if ((oldValue != null || value != null)
                && (oldValue == null || value == null || !oldValue.Equals( value )))
            {
                this.SetModified(memberName, oldValue, value);
            }
		}


        // don't allow state from the last load to factor in the hash code
        public override int GetHashCode()
        {
            // While the object is Unchanged and UseObjectState is on, the hash stays fixed to what
            // it was at load time.
            if (this.dataManager_dali_ != null 
                && this.dataManager_dali_.Options.UseObjectState 
                && this.DataState == DataState.Unchanged)
            {
                return this.hashCode_;
            }

            Type type = this.theObject_dali_.GetType();

            // Casts to the concrete DataManager; the DataManager property falls back to
            // DataManager.Default.
            IList keys = ((Lornerel.Dali.DataManager) this.DataManager).GetClassHelper(type).keyMemberDataList;

            // The hash comes from the type name plus the key values. For example, type N.Order
            // with key 42 gives "N.Order|42".
            StringBuilder name = new StringBuilder(type.FullName);

            foreach (MemberData key in keys)
            {
                object obj = this.GetValue(key.FieldName);
                name.Append('|');
                name.Append(obj);
            }

            string compoundKey = name.ToString();

            this.hashCode_ = compoundKey.GetHashCode();

            return this.hashCode_;
        }


        // two objects are equal if their keys are equal
        public override bool Equals(object obj)
        {
            // Equality compares only hash codes, so two distinct keys whose strings hash alike
            // also count as equal.
            return (obj != null && this.theObject_dali_.GetHashCode() == obj.GetHashCode());

        }
    }
}
