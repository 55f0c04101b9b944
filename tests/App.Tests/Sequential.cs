using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Xunit;

// The tests share the engine stand-in's static state and port 80: one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
	static class Host
	{
		/// <summary>As in the engine's player (stubs/Player), an exception a script lets out on a network thread is logged
		/// and the test host goes on.</summary>
		[ModuleInitializer]
		internal static void LogUnhandledExceptions()
		{
			ExceptionHandling.SetUnhandledExceptionHandler(e =>
			{
				Debug.LogException(e);
				return true;
			});
		}
	}
}
