/*
 * A process-wide stack of cleanup handlers. The static constructor creates the single instance,
 * which subscribes to both domain unload and process exit. AddHandler pushes handlers under a
 * lock, and on either event every handler runs under the same lock, newest first, because a Stack
 * enumerates from the top.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace NativeSupport
{
	internal class ModuleUninitializer : Stack
	{
		internal static ModuleUninitializer _ModuleUninitializer;

		private static object _m_Lock;

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool success = false;
			// Preparing constrained regions and the delegate in advance lets the finally block and
			// the later shutdown call run without JIT work.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// Enter sets success only once the lock is held, so the finally block releases
				// only a lock that was actually taken.
				Monitor.Enter(_m_Lock, ref success);
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (success)
				{
					Monitor.Exit(_m_Lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			// The lock must exist before the instance that later uses it.
			_m_Lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler handler = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool success = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(_m_Lock, ref success);
				IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						EventHandler handler = (EventHandler)enumerator.Current;
						handler(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (success)
				{
					Monitor.Exit(_m_Lock);
				}
			}
		}
	}
}
