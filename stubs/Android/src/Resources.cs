// Stands in for Mono.Android's resources: ids mapped to names through the app's Resource class,
// strings and arrays read from Resources/values (and values-<lang> for the configuration's
// locale), layouts and menus inflated from Resources/layout and Resources/menu, and the
// framework's own Android.Resource ids the app names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android
{
	public sealed partial class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
			public const int Text1 = 16908308;
		}

		public sealed class String
		{
			public const int DialogAlertTitle = 17039380;
		}

		public sealed class Drawable
		{
			public const int IcDialogAlert = 17301543;
		}

		public sealed class Layout
		{
			public const int SimpleSpinnerItem = 17367048;
			public const int SimpleSpinnerDropDownItem = 17367049;
		}
	}
}

namespace Android.Host
{
	/// <summary>Resource ids, names and files of the app.</summary>
	public static class ResourceTable
	{
		public const int ActionBarTitle = 16908310;
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Values> values = new Dictionary<string, Values>();
		static int next = 0x7f7f0000;
		static string dir;

		internal static void Load(Assembly app)
		{
			names.Clear(); ids.Clear(); values.Clear();
			dir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
			Add(typeof(Android.Resource), "android:");
			var res = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			if (res != null) Add(res, "");
		}

		static void Add(Type res, string prefix)
		{
			foreach (var kind in res.GetNestedTypes())
				foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
				{
					string key = prefix + kind.Name.ToLowerInvariant() + "/" + Xml(f.Name, prefix);
					int id = (int)f.GetValue(null);
					names[id] = key;
					ids[key] = id;
				}
		}

		// Framework names are C# style (SimpleSpinnerItem), the xml ones are simple_spinner_item.
		static string Xml(string name, string prefix)
		{
			if (prefix == "") return name;
			var sb = new StringBuilder();
			foreach (char c in name)
			{
				if (char.IsUpper(c) && sb.Length > 0) sb.Append('_');
				sb.Append(char.ToLowerInvariant(c));
			}
			return sb.ToString();
		}

		/// <summary>"kind/name" of an id ("android:kind/name" for the framework's), or null.</summary>
		public static string Name(int id) { return names.TryGetValue(id, out string n) ? n : null; }

		/// <summary>The name alone ("btnSearch").</summary>
		public static string ShortName(int id)
		{
			string n = Name(id);
			return n == null ? null : n.Substring(n.IndexOf('/') + 1);
		}

		public static int Id(string kind, string name, bool create = false)
		{
			if (name.StartsWith("android:")) return ids.TryGetValue("android:" + kind + "/" + name.Substring(8), out int f) ? f : 0;
			if (ids.TryGetValue(kind + "/" + name, out int id)) return id;
			// Names that differ only in case still match here, while Android's resource names are
			// case-sensitive.
			var ci = ids.Keys.FirstOrDefault(k => string.Equals(k, kind + "/" + name, StringComparison.OrdinalIgnoreCase));
			if (ci != null) return ids[ci];
			if (!create) return 0;
			id = next++;
			names[id] = kind + "/" + name;
			ids[kind + "/" + name] = id;
			return id;
		}

		/// <summary>The file of a layout, menu or other file resource, found by name.</summary>
		internal static string File(int id)
		{
			string n = Name(id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
			string kind = n.Substring(0, n.IndexOf('/')), name = n.Substring(n.IndexOf('/') + 1);
			var d = new DirectoryInfo(Path.Combine(dir, kind));
			var file = d.Exists ? d.GetFiles(name + ".*").Concat(d.GetFiles()).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f.Name), name, StringComparison.OrdinalIgnoreCase)) : null;
			if (file == null) throw new Android.Content.Res.Resources.NotFoundException("File res/" + kind + "/" + name + " from resource ID #0x" + id.ToString("x"));
			return file.FullName;
		}

		internal class Values
		{
			public Dictionary<string, string> Strings = new Dictionary<string, string>();
			public Dictionary<string, string[]> Arrays = new Dictionary<string, string[]>();
		}

		static Values For(string lang)
		{
			lock (values)
			{
				if (values.TryGetValue(lang, out Values v)) return v;
				v = new Values();
				Read(v, Path.Combine(dir, "values"));
				// Only a plain language folder such as values-fr is merged over values, while
				// Android also picks region-qualified and other qualified folders such as
				// values-fr-rCA.
				if (lang != "") Read(v, Path.Combine(dir, "values-" + lang));
				values[lang] = v;
				return v;
			}
		}

		static void Read(Values v, string folder)
		{
			if (!Directory.Exists(folder)) return;
			foreach (var file in Directory.GetFiles(folder, "*.xml"))
				foreach (var e in XElement.Load(file).Elements())
				{
					string name = (string)e.Attribute("name");
					if (e.Name.LocalName == "string") v.Strings[name] = Text(e.Value);
					else if (e.Name.LocalName == "string-array" || e.Name.LocalName == "array")
						v.Arrays[name] = e.Elements("item").Select(i => Text(i.Value)).ToArray();
				}
		}

		// aapt's rules: whitespace collapses unless quoted, backslash escapes.
		static string Text(string raw)
		{
			var sb = new StringBuilder();
			bool quoted = false, space = false;
			raw = raw.Trim();
			for (int i = 0; i < raw.Length; i++)
			{
				char c = raw[i];
				if (c == '"') { quoted = !quoted; continue; }
				if (!quoted && char.IsWhiteSpace(c)) { if (!space) sb.Append(' '); space = true; continue; }
				space = false;
				if (c == '\\' && i + 1 < raw.Length)
				{
					c = raw[++i];
					if (c == 'n') c = '\n';
					else if (c == 't') c = '\t';
					else if (c == 'u' && i + 4 < raw.Length) { c = (char)Convert.ToInt32(raw.Substring(i + 1, 4), 16); i += 4; }
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		internal static string Lang(Android.Content.Res.Configuration config)
		{
			string lang = config.Locale != null ? config.Locale.Language : "";
			return lang != "" && Directory.Exists(Path.Combine(dir, "values-" + lang)) ? lang : "";
		}

		internal static string String(int id, string lang)
		{
			string n = Name(id);
			// The framework's dialog title is the fixed text "Alert" here in every locale, while
			// Android reads its own localized string.
			if (n == "android:string/dialog_alert_title") return "Alert";
			if (n != null && n.StartsWith("string/") && For(lang).Strings.TryGetValue(n.Substring(7), out string s)) return Ref(s, lang);
			throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
		}

		internal static string[] Array(int id, string lang)
		{
			string n = Name(id);
			if (n != null && n.StartsWith("array/") && For(lang).Arrays.TryGetValue(n.Substring(6), out string[] a)) return a.Select(x => Ref(x, lang)).ToArray();
			throw new Android.Content.Res.Resources.NotFoundException("Array resource ID #0x" + id.ToString("x"));
		}

		/// <summary>An attribute value: "@string/x" resolved, other text as it is.</summary>
		internal static string Ref(string value, string lang)
		{
			if (value != null && value.StartsWith("@string/")) return String(Id("string", value.Substring(8)), lang);
			return value;
		}

		// ---- inflation

		static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

		internal static View Inflate(Context context, int layout, ViewGroup root, bool attach)
		{
			if (layout == Android.Resource.Layout.SimpleSpinnerItem || layout == Android.Resource.Layout.SimpleSpinnerDropDownItem)
			{
				var tv = new TextView(context) { Id = Android.Resource.Id.Text1 };
				if (root != null && attach) root.AddView(tv);
				return tv;
			}
			var view = Build(context, XElement.Load(File(layout)));
			if (root != null && attach) { root.AddView(view); return root; }
			return view;
		}

		static View Build(Context context, XElement e)
		{
			string lang = Lang(context.Resources.Configuration);
			// Only elements naming a view class are built, so Android's include, merge and
			// fragment tags find no type here and end in InflateException.
			Type type = ViewType(e.Name.LocalName);
			var attrs = new AttributeSet(e);
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
			var view = (View)(ctor != null ? ctor.Invoke(new object[] { context, attrs }) : Activator.CreateInstance(type, context));
			// Besides id, visibility, layout_gravity, text, hint and src, every attribute is
			// ignored here, while Android applies them all, sizes and styles included.
			string id = (string)e.Attribute(A + "id");
			if (id != null) view.Id = id.StartsWith("@android:id/") ? Id("id", "android:" + id.Substring(12)) : Id("id", id.Substring(id.IndexOf('/') + 1), true);
			string vis = (string)e.Attribute(A + "visibility");
			if (vis != null) view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			view.Gravity = (string)e.Attribute(A + "layout_gravity");
			if (view is TextView t)
			{
				if (e.Attribute(A + "text") != null) t.Text = Ref((string)e.Attribute(A + "text"), lang);
				t.Hint = Ref((string)e.Attribute(A + "hint"), lang);
			}
			if (view is ImageView img && e.Attribute(A + "src") != null) img.Image = ((string)e.Attribute(A + "src")).TrimStart('@');
			if (view is ViewGroup g)
				foreach (var child in e.Elements()) g.AddView(Build(context, child));
			return view;
		}

		static Type ViewType(string element)
		{
			string simple = element.Substring(element.LastIndexOf('.') + 1);
			var app = Os.AppAssembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t));
			return app.FirstOrDefault(t => string.Equals(t.FullName, element, StringComparison.OrdinalIgnoreCase))
				?? typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == simple && typeof(View).IsAssignableFrom(t))
				?? app.FirstOrDefault(t => t.Name == simple)
				?? throw new InflateException("Binary XML file: Error inflating class " + element);
		}

		class AttributeSet : Java.Lang.Object, Android.Util.IAttributeSet
		{
			public AttributeSet(XElement e) { Element = e; }
			public XElement Element { get; }
		}

		internal static void InflateMenu(int menuRes, Menu menu, string lang)
		{
			foreach (var item in XElement.Load(File(menuRes)).Elements())
			{
				string id = (string)item.Attribute(A + "id") ?? "";
				// Menu items get only an id and a title, while Android also reads icons,
				// visibility, ordering and submenus. A group element is added here as one item of
				// its own, and its nested items are dropped.
				menu.Add(Id("id", id.Substring(id.IndexOf('/') + 1), true), Ref((string)item.Attribute(A + "title"), lang));
			}
		}
	}
}

namespace Android.Views
{
	public class InflateException : Exception
	{
		public InflateException(string message) : base(message) { }
	}
}

namespace Android.Content.Res
{
	public partial class Resources
	{
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

		string Lang { get { return Android.Host.ResourceTable.Lang(Configuration); } }

		public string GetString(int id) { return Android.Host.ResourceTable.String(id, Lang); }

		public string[] GetStringArray(int id) { return Android.Host.ResourceTable.Array(id, Lang); }

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (defPackage == "android")
				return name == "action_bar_title" && defType == "id" ? Android.Host.ResourceTable.ActionBarTitle : Android.Host.ResourceTable.Id(defType, "android:" + name);
			return Android.Host.ResourceTable.Id(defType, name);
		}

		public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
		{
			// Only the locale is copied, while Android applies every field of the configuration
			// and the given metrics.
			Configuration.Locale = config.Locale;
		}

		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	public class AssetManager : Java.Lang.Object
	{
		static string PathOf(string name) { return System.IO.Path.Combine(Android.Host.Os.AppDir, "Assets", name); }

		public Stream Open(string fileName) { return System.IO.File.OpenRead(PathOf(fileName)); }

		public AssetFileDescriptor OpenFd(string fileName)
		{
			var info = new FileInfo(PathOf(fileName));
			if (!info.Exists) throw new FileNotFoundException(fileName);
			return new AssetFileDescriptor { FileDescriptor = new Java.IO.FileDescriptor(info.FullName), StartOffset = 0, Length = info.Length };
		}
	}

	public class AssetFileDescriptor : Java.Lang.Object
	{
		public Java.IO.FileDescriptor FileDescriptor { get; internal set; }
		public long StartOffset { get; internal set; }
		public long Length { get; internal set; }
		/// <summary>
		/// Does nothing here, while Android closes the underlying file.
		/// </summary>
		public void Close() { }
	}
}
