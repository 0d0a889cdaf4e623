/*
 * Subscribes a handler to the current AppDomain's AssemblyResolve event on construction and
 * removes it on Dispose, so it is meant to wrap the work that needs it in a using block.
 */
using System;

namespace AddinSupport
{
	internal partial class AssemblyResolveScope : IDisposable
	{
#pragma warning disable   IDE1006 // 命名样式
		private string m_addinDir;
#pragma warning restore   IDE1006 // 命名样式

		public AssemblyResolveScope(string addinDir)
		{
			m_addinDir = addinDir;
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			GC.KeepAlive(this);
		}


		private void Unsubscribe()
		{
			// A fresh delegate still removes the earlier one, because delegates compare equal by
			// target and method.
			AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
			GC.KeepAlive(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Unsubscribe();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
#pragma warning disable IDE1006 // 命名样式
}
