// Stands in for the phone's screen and touch input under Mono.Android: the host's dump of what is
// shown (activity, views, list rows, pages, dialogs, notifications, the log since the last dump)
// and the user's actions on it, run on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Host
{
	public static partial class Os
	{
		public static string Screen(bool full)
		{
			var sb = new StringBuilder();
			Run(() =>
			{
				var a = Top;
				if (a == null) sb.AppendLine("activity: (none)");
				else
				{
					sb.AppendLine("activity: " + a.GetType().Name + "  title: " + (a.ActionBar != null ? a.ActionBar.Title : a.Title));
					Dump(sb, a.Content, full);
					foreach (var f in a.FragmentManager.Fragments)
						sb.AppendLine("fragment: " + f.GetType().Name + (f.IsHidden ? " (hidden)" : " (shown)"));
					if (a.Menu != null && a.Menu.Items.Count > 0)
						sb.AppendLine("menu: " + string.Join(", ", a.Menu.Items.Where(i => i.Visible).Select(i => ResourceTable.ShortName(i.ItemId) + " \"" + i.Title + "\"")));
				}
				lock (Dialogs) foreach (var d in Dialogs.Where(d => d.Owner == null || d.Owner == a)) sb.AppendLine(d.Describe());
				foreach (var n in Notifications) sb.AppendLine("notification " + n.Key + ": " + n.Value);
				foreach (var s in Services.Keys) sb.AppendLine("service: " + s.Name);
			});
			foreach (var e in TakeEvents()) sb.AppendLine("> " + Cut(e, full));
			return sb.ToString();
		}

		static string Cut(string s, bool full)
		{
			s = s.Replace("\r", "").Replace("\n", " / ");
			return full || s.Length <= 300 ? s : s.Substring(0, 300) + "...(" + s.Length + " chars)";
		}

		static void Dump(StringBuilder sb, View v, bool full)
		{
			string name = v.Id != -1 ? ResourceTable.ShortName(v.Id) : null;
			if (name != null)
			{
				string state = v.Visibility == ViewStates.Visible ? "" : " [" + v.Visibility.ToString().ToLowerInvariant() + "]";
				if (v is Spinner sp)
				{
					var sel = sp.SelectedItemPosition >= 0 && sp.Adapter != null ? RowText(sp.Adapter.GetView(sp.SelectedItemPosition, null, sp)) : "";
					sb.AppendLine("  " + name + " Spinner selection=" + sp.SelectedItemPosition + " \"" + sel + "\" of " + (sp.Adapter?.Count ?? 0) + state);
				}
				else sb.AppendLine("  " + name + " " + v.GetType().Name + " " + Cut(v.Describe(), full) + state);
				if (v is ListView lv)
				{
					var rows = lv.Rows();
					for (int i = 0; i < rows.Count; i++) sb.AppendLine("    [" + i + "] " + Cut(RowText(rows[i]), full));
				}
				if (v is WebView w)
					lock (w.Scripts)
						foreach (var g in Group(w.Scripts)) sb.AppendLine("    js: " + Cut(g, full));
				if (v is DrawerLayout dl && dl.Drawer != null && dl.IsDrawerOpen(dl.Drawer)) sb.AppendLine("    (drawer open)");
			}
			if (v is ViewGroup g2 && !(v is AdapterView) && v.Visibility == ViewStates.Visible)
				foreach (var c in g2.Children) Dump(sb, c, full);
		}

		// Repeated calls in a row are shown once with their count.
		static IEnumerable<string> Group(List<string> calls)
		{
			for (int i = 0; i < calls.Count;)
			{
				int n = 1;
				while (i + n < calls.Count && calls[i + n] == calls[i]) n++;
				yield return calls[i] + (n > 1 ? "  (x" + n + ")" : "");
				i += n;
			}
		}

		static string RowText(View row)
		{
			var parts = new List<string>();
			void Walk(View v)
			{
				if (v.Visibility == ViewStates.Gone) return;
				if (v is TextView t && t.Text != "") parts.Add(t.Text);
				else if (v is ImageView im && im.Image != null) parts.Add(im.Describe());
				if (v is ViewGroup g) foreach (var c in g.Children) Walk(c);
			}
			Walk(row);
			return string.Join(" | ", parts);
		}

		class Refused : Exception
		{
			public Refused(string message) : base(message) { }
		}

		static View Find(string name)
		{
			var a = Top ?? throw new Refused("no activity");
			int id = name == "action_bar_title" ? ResourceTable.ActionBarTitle : ResourceTable.Id("id", name);
			return (id == 0 ? null : a.FindViewById(id)) ?? throw new Refused("no view " + name + " on " + a.GetType().Name);
		}

		static T Find<T>(string name) where T : View
		{
			return Find(name) as T ?? throw new Refused(name + " is no " + typeof(T).Name);
		}

		/// <summary>Runs a user action on the UI thread; returns an error text or "".</summary>
		static string Act(Action action)
		{
			string error = "";
			Run(() =>
			{
				try { action(); }
				catch (Refused e) { error = e.Message; }
				catch (Exception e) { Crash(e); }
			});
			return error;
		}

		static void Visible(View v, string name)
		{
			if (!v.Shown || !v.Enabled) throw new Refused(name + " is not shown");
		}

		public static string Tap(string name) { return Act(() => { var v = Find(name); Visible(v, name); if (!v.PerformClick()) throw new Refused(name + " does nothing on a tap"); }); }

		public static string Type(string name, string text) { return Act(() => { var v = Find<EditText>(name); Visible(v, name); v.Text = text; }); }

		public static string Select(string name, int pos)
		{
			return Act(() =>
			{
				var v = Find<Spinner>(name);
				Visible(v, name);
				if (v.Adapter == null || pos < 0 || pos >= v.Adapter.Count) throw new Refused("no position " + pos);
				v.SetSelection(pos);
			});
		}

		public static string Item(string name, int pos)
		{
			return Act(() => { var v = Find<ListView>(name); Visible(v, name); if (!v.PerformItemClick(pos)) throw new Refused("no row " + pos); });
		}

		public static string Drawer(int pos)
		{
			return Act(() =>
			{
				var dl = All(Top?.Content).OfType<DrawerLayout>().FirstOrDefault(d => d.Drawer != null) ?? throw new Refused("no drawer");
				dl.OpenDrawer(dl.Drawer);
				var list = dl.Drawer as ListView ?? All(dl.Drawer).OfType<ListView>().FirstOrDefault();
				if (list == null || !list.PerformItemClick(pos)) throw new Refused("no drawer item " + pos);
			});
		}

		static IEnumerable<View> All(View v)
		{
			if (v == null) yield break;
			yield return v;
			if (v is ViewGroup g) foreach (var c in g.Children) foreach (var x in All(c)) yield return x;
		}

		public static string Menu(string name)
		{
			return Act(() =>
			{
				var a = Top ?? throw new Refused("no activity");
				IMenuItem item = name == "home" ? Android.Views.Menu.Home : a.Menu?.Items.FirstOrDefault(i => i.Visible && ResourceTable.ShortName(i.ItemId) == name);
				if (item == null) throw new Refused("no menu item " + name);
				a.OnOptionsItemSelected(item);
			});
		}

		public static string Back()
		{
			return Act(() =>
			{
				var a = Top ?? throw new Refused("no activity");
				var dl = All(a.Content).OfType<DrawerLayout>().FirstOrDefault(d => d.Drawer != null && d.IsDrawerOpen(d.Drawer));
				// Back goes to the drawer or the activity even while a dialog is shown, while on
				// Android the dialog takes the back key first and is cancelled.
				if (dl != null) dl.CloseDrawer(dl.Drawer); else a.OnBackPressed();
			});
		}

		public static string Dialog(bool yes)
		{
			return Act(() =>
			{
				Dialog d;
				lock (Dialogs) d = Dialogs.LastOrDefault(x => x.Owner == null || x.Owner == Top) ?? throw new Refused("no dialog");
				if (d is AlertDialog ad && !(d is ProgressDialog)) ad.Press(yes); else d.Dismiss();
			});
		}

		/// <summary>The page calling MTApp.fireEvent(event, id), on the WebView's own thread as on Android.</summary>
		public static string Js(string evt, string id, int capMs)
		{
			WebView web = null;
			string error = Act(() =>
			{
				web = All(Top?.Content).OfType<WebView>().FirstOrDefault(w => w.Interfaces.Count > 0 && w.Shown) ?? throw new Refused("no page with a script interface");
				if (!web.Loaded) throw new Refused("page not loaded: " + web.Page);
			});
			if (error != "") return error;
			var t = new Thread(() =>
			{
				try { if (!web.CallInterface("fireEvent", new[] { evt, id ?? "" })) Event("js: no fireEvent on the page's interface"); }
				catch (Exception e) { Crash(e); }
			}) { IsBackground = true, Name = "JavaBridge" };
			t.Start();
			t.Join(capMs);
			return "";
		}
	}
}
