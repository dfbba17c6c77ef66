/*
 * Turns objects into JSON text and reads a whole file back into a type with Json.NET. One shared
 * lock makes file reads run one at a time.
 */
using System.IO;

using Newtonsoft.Json;

namespace Calnonia
{
	namespace DL
	{
		public static class JSONSource 
		{
			private static object locker = new object ();

			public static string ToJSON (object source)
			{
				return JsonConvert.SerializeObject(source);
			}

			public static T GetTable<T> (string sourceFile)
			{
				if (File.Exists (sourceFile)) {
					lock (locker)
					{
						return JsonConvert.DeserializeObject<T> (File.ReadAllText (sourceFile));
					}
				} else {
					// A missing file gives default(T), which is null for reference types, and does
					// not throw.
					return default(T);
				}
			}

		}
	}
}
