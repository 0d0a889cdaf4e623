/*
 * Implements ISynchronizeInvoke without running or marshaling any delegate: each method returns
 * null and InvokeRequired is always false.
 */
using System;
using System.ComponentModel;

namespace SynchronizationSupport
{
	public class dummySynchronizeInvoke : ISynchronizeInvoke
	{
		public dummySynchronizeInvoke()
		{
		}

		public virtual IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			return null;
		}

		public virtual object EndInvoke(IAsyncResult result)
		{
			return null;
		}

		public virtual object Invoke(Delegate method, object[] args)
		{
			return null;
		}

		public virtual bool InvokeRequired
		{
			get
			{
				// Callers that check this take their direct-call path.
				return false;
			}
		}
	}
}
