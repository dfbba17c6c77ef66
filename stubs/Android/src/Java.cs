// Stands in for Mono.Android's Java.Lang, Java.IO and Java.Interop members the app calls.
using System;
using System.IO;

namespace Java.Lang
{
	public interface ICharSequence { }

	public interface IRunnable
	{
		void Run();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String(string s) { value = s; }
		public override string ToString() { return value; }
	}

	public sealed class Integer : Object
	{
		readonly int value;
		public Integer(int value) { this.value = value; }
		public int IntValue() { return value; }
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}
}

namespace Java.IO
{
	public sealed class FileDescriptor : Java.Lang.Object
	{
		internal FileDescriptor(string path) { Path = path; }
		internal string Path { get; }
	}

	public class FileInputStream : Java.Lang.Object
	{
		public FileInputStream(string name)
		{
			if (!System.IO.File.Exists(name)) throw new FileNotFoundException(name + ": open failed: ENOENT (No such file or directory)");
			FD = new FileDescriptor(System.IO.Path.GetFullPath(name));
		}

		public FileDescriptor FD { get; }
		/// <summary>
		/// Does nothing here, unlike Java, where Close closes the file and releases its descriptor.
		/// </summary>
		public void Close() { }
	}
}

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	public static class JavaObjectExtensions
	{
		public static T JavaCast<T>(this Java.Lang.Object instance) where T : class { return (T)(object)instance; }
	}
}
