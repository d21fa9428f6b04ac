/*
 * A Hashtable that holds its values through WeakReference, so stored objects can be
 * garbage-collected while their keys remain until pruned. Add and the indexer's setter wrap the
 * value and queue Cleanup on the thread pool. Cleanup removes entries whose targets are dead, at
 * most once per CleanupInterval milliseconds. Reading through the indexer also drops a dead entry.
 * Keys, Values, Count and GetEnumerator return snapshots of only the live entries, built under
 * SyncRoot. ContainsValue, Clone and CopyTo throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Threading;

namespace Lornerel.Dali
{
	public class WeakHashtable : Hashtable
	{
		private bool cleaning = false;

		public override object this[object key]
		{
			get
			{
				lock(SyncRoot)
				{
					if (this.ContainsKey(key))
					{
						WeakReference wr = (WeakReference) base[key];
						// The target is read once into o, so the object cannot be collected
						// between the null check and the return.
						object o = wr.Target;
						if (o == null)
						{
							// A dead entry is removed when it is read, and the caller gets null,
							// the same result as for a missing key.
							Remove(key);
						}
						return o;
					}
					return null;
				}
			}
			set
			{
				lock(SyncRoot)
				{
					// Storing null is wrapped too, so it reads back as null and is pruned like a
					// collected value.
					base[key] = new WeakReference(value);
				}
				// Cleanup is queued after the lock is released; if it runs within CleanupInterval
				// of the last scan, it returns without scanning.
				ThreadPool.QueueUserWorkItem(new WaitCallback(Cleanup));
			}
		}

		private DateTime lastCleanup = DateTime.Now;
		/// <summary>
		/// The minimum number of milliseconds between scans.
		/// </summary>
		public int CleanupInterval = 1000;

		public WeakHashtable() : base()
		{
			
		}

		public WeakHashtable(int cleanupInterval) : base()
		{
			CleanupInterval = cleanupInterval;
		}

		public override void Add(object key, object value)
		{
			lock(SyncRoot)
			{
				// base.Add throws on a duplicate key, even when the existing entry's target has
				// been collected but not yet pruned.
				base.Add(key, new WeakReference(value));
			}
			ThreadPool.QueueUserWorkItem(new WaitCallback(Cleanup));
		}

		private void Cleanup(object o)
		{
			lock(SyncRoot)
			{
				if ( ! cleaning )
				{
					cleaning = true;
					// With the default of 1000, after a scan at t=0 ms a call at t=800 does
					// nothing, while one after t=1000 scans.
					if (lastCleanup.AddMilliseconds(CleanupInterval) < DateTime.Now)
					{
						// Dead keys are collected first and removed afterwards, because removing
						// them during enumeration would invalidate the enumerator.
						ArrayList removal = new ArrayList();
						IDictionaryEnumerator enu = base.GetEnumerator();
						while (enu.MoveNext())
						{
							if (((WeakReference)enu.Value).Target == null)
							{
								removal.Add(enu.Key);
							}
						}
						foreach (object key in removal)
						{
							base.Remove(key);
						}
						lastCleanup = DateTime.Now;
					}
					cleaning = false;
				}
			}
		}

		public override bool ContainsValue(object value)
		{
			throw new NotSupportedException("This operation is not supported in WeakHashtable.");
		}

		public override object Clone()
		{
			throw new NotSupportedException("This operation is not supported in WeakHashtable.");
		}

		public override void CopyTo(Array array, int arrayIndex)
		{
			throw new NotSupportedException("This operation is not supported in WeakHashtable.");
		}

		public override int Count
		{
			// Builds the full Values snapshot in order to count the live entries, so each call
			// also runs Cleanup.
			get { return this.Values.Count; }
		}

		public override System.Collections.ICollection Keys
		{
			get
			{
				ArrayList list = new ArrayList();
				WeakReference weakRef;
				object o;
				lock(SyncRoot)
				{
					// Runs on the calling thread, re-entering the SyncRoot lock that this thread
					// already holds.
					Cleanup(null);
					foreach (object key in base.Keys)
					{
						if (base.ContainsKey(key))
						{
							weakRef = (WeakReference) base[key];
							o = weakRef.Target;
							if (o != null)
							{
								list.Add(key);
							}
						}
					}
				}
				return list;
			}
		}

		public override System.Collections.ICollection Values
		{
			get
			{
				ArrayList list = new ArrayList();
				WeakReference weakRef;
				object o;
				lock(SyncRoot)
				{
					Cleanup(null);
					foreach (object key in base.Keys)
					{
						if (base.ContainsKey(key))
						{
							weakRef = (WeakReference) base[key];
							o = weakRef.Target;
							if (o != null)
							{
								// The list holds strong references, so the returned values stay
								// alive for as long as the list does.
								list.Add(o);
							}
						}
					}
				}
				return list;
			}
		}

		public override IDictionaryEnumerator GetEnumerator()
		{
			Hashtable hash = new Hashtable();
			WeakReference weakRef;
			object o;
			lock(SyncRoot)
			{
				Cleanup(null);
				foreach (object key in base.Keys)
				{
					if (base.ContainsKey(key))
					{
						weakRef = (WeakReference) base[key];
						o = weakRef.Target;
						if (o != null)
						{
							hash.Add(key,o);
						}
					}
				}
			}
			// Enumerates a copy that holds strong references, so later changes or collections do
			// not affect the caller's enumeration.
			return hash.GetEnumerator();
		}
	}
}
