using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs a test body in a load context of its own, so each test starts the game as a new process
	/// would: the engine's, the SDK's and the game's statics all begin fresh.
	/// </summary>
	public static class Isolated
	{
		static readonly string dir = Path.GetDirectoryName(typeof(Isolated).Assembly.Location);

		class Context : AssemblyLoadContext
		{
			public Context() : base("test", isCollectible: false) { }

			protected override Assembly Load(AssemblyName name)
			{
				string path = Path.Combine(dir, name.Name + ".dll");
				return name.Name.StartsWith("xunit") || !File.Exists(path) ? null : LoadFromAssemblyPath(path);
			}

			protected override IntPtr LoadUnmanagedDll(string name)
			{
				string path = Path.Combine(dir, "runtimes", "linux-x64", "native", "lib" + name + ".so");
				return File.Exists(path) ? LoadUnmanagedDllFromPath(path) : IntPtr.Zero;
			}
		}

		/// <summary>Runs the body (a lambda that captures nothing) in a fresh context.</summary>
		public static void Run(Action body)
		{
			MethodInfo method = body.Method;
			Assembly copy = new Context().LoadFromAssemblyPath(typeof(Isolated).Assembly.Location);
			Type type = copy.GetType(method.DeclaringType.FullName, true);
			MethodInfo twin = type.GetMethod(method.Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			object target = twin.IsStatic ? null : Activator.CreateInstance(type, true);
			try
			{
				twin.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
