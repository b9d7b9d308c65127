/*
 * Builds explicit intents for the app's activities and passes their arguments beside the intent
 * rather than inside it. Each creator targets a fixed activity class, writes that class name into
 * the intent's extras, fills a Hashtable with live objects under decoded string keys, and saves
 * the table in the application's session store under the same class name. The started activity
 * calls GetIntentParameters, which reads the class name back from its own intent and loads the
 * table. UnregisterAndDispose drops the entry and disposes the intent. Because the store key is
 * the target class name, every intent built for the same activity class uses the same entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using nornedex.General.Forms;
using nornedex.Android.UI;

namespace App
{
	public partial class ViewHelpers
	{
		/// <summary>
		/// Targets PageActivity with text, caption, size and an XmlElement, and always stores false
		/// under the flag key shared with the edit, search, select and form creators. Garbage
		/// collection is requested before any object is built.
		/// </summary>
		internal static Intent CreateViewIntent(Activity activity, string name, string text, string caption, XmlElement element, int width, int height)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(activity, typeof(PageActivity));
			// The table must come from CreateParameterTable, which also writes the class-name
			// extra that GetIntentParameters later needs. RegisterIntentParameters is called last,
			// once every value is in the table.
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(121782)] = text;
			parameters[StringDecoder.DecodeString(116914)] = caption;
			parameters[StringDecoder.DecodeString(121743)] = false;
			parameters[StringDecoder.DecodeString(121828)] = width;
			parameters[StringDecoder.DecodeString(121847)] = height;
			parameters[StringDecoder.DecodeString(122024)] = element;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Targets TabbedActivity2. Width and height go under keys of their own, not the width and
		/// height keys used by the other creators, so a receiver must read them by these keys.
		/// Color and the collections are stored as the objects passed in.
		/// </summary>
		internal static Intent CreateListIntent(Activity activity, string name, int index, XmlElement element, Collection<PackageManifest> packages, string caption, Color color, int width, int height, Collection<int> columnWidths, int count, string text1, string text2, string text3, Collection<string> items)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(activity, typeof(TabbedActivity2));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(116827)] = index;
			parameters[StringDecoder.DecodeString(116860)] = element;
			parameters[StringDecoder.DecodeString(116897)] = packages;
			parameters[StringDecoder.DecodeString(116914)] = caption;
			parameters[StringDecoder.DecodeString(116929)] = color;
			parameters[StringDecoder.DecodeString(116956)] = width;
			parameters[StringDecoder.DecodeString(116991)] = height;
			parameters[StringDecoder.DecodeString(117028)] = columnWidths;
			parameters[StringDecoder.DecodeString(117089)] = count;
			parameters[StringDecoder.DecodeString(117146)] = text1;
			parameters[StringDecoder.DecodeString(117185)] = text2;
			parameters[StringDecoder.DecodeString(117228)] = text3;
			parameters[StringDecoder.DecodeString(117265)] = items;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Targets ScribbleActivity. It shares the text, caption, size and false-flag keys with
		/// CreateViewIntent, and adds a value, a mode and a flag.
		/// </summary>
		internal static Intent CreateEditIntent(Activity activity, string name, string text, string caption, int width, int height, string value, int mode, bool flag)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(activity, typeof(ScribbleActivity));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(121782)] = text;
			parameters[StringDecoder.DecodeString(116914)] = caption;
			parameters[StringDecoder.DecodeString(121743)] = false;
			parameters[StringDecoder.DecodeString(121828)] = width;
			parameters[StringDecoder.DecodeString(121847)] = height;
			parameters[StringDecoder.DecodeString(127975)] = value;
			parameters[StringDecoder.DecodeString(94321)] = mode;
			parameters[StringDecoder.DecodeString(120830)] = flag;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Targets AnnotationActivity. The CompareResult is stored as an object; mode uses the same
		/// key as in CreateEditIntent.
		/// </summary>
		internal static Intent CreateSearchIntent(Activity activity, string name, string value, int width, int height, int limit, CompareResult compareResult, int mode, int option1, int option2)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(activity, typeof(AnnotationActivity));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(127975)] = value;
			parameters[StringDecoder.DecodeString(121743)] = false;
			parameters[StringDecoder.DecodeString(121828)] = width;
			parameters[StringDecoder.DecodeString(121847)] = height;
			parameters[StringDecoder.DecodeString(119319)] = limit;
			parameters[StringDecoder.DecodeString(119340)] = compareResult;
			parameters[StringDecoder.DecodeString(94321)] = mode;
			parameters[StringDecoder.DecodeString(119374)] = option1;
			parameters[StringDecoder.DecodeString(119361)] = option2;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Targets ResultDialogActivity with a value, size, a text and four integer options, each
		/// under its own key.
		/// </summary>
		internal static Intent CreateSelectIntent(Activity activity, string name, string value, int width, int height, string text, int option1, int option2, int option3, int option4)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(activity, typeof(ResultDialogActivity));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(127975)] = value;
			parameters[StringDecoder.DecodeString(121743)] = false;
			parameters[StringDecoder.DecodeString(121828)] = width;
			parameters[StringDecoder.DecodeString(121847)] = height;
			parameters[StringDecoder.DecodeString(90988)] = text;
			parameters[StringDecoder.DecodeString(91019)] = option1;
			parameters[StringDecoder.DecodeString(91078)] = option2;
			parameters[StringDecoder.DecodeString(63562)] = option3;
			parameters[StringDecoder.DecodeString(91101)] = option4;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Targets ConfigurableActivity. Besides the shared false flag, it stores the caller's
		/// flag1, flag2 and flag3 and a mode under separate keys.
		/// </summary>
		internal static Intent CreateFormIntent(Activity activity, string name, string text, string caption, bool flag1, int width, int height, int mode, bool flag2, bool flag3, XmlElement element)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(activity, typeof(ConfigurableActivity));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(121782)] = text;
			parameters[StringDecoder.DecodeString(116914)] = caption;
			parameters[StringDecoder.DecodeString(121572)] = flag1;
			parameters[StringDecoder.DecodeString(121743)] = false;
			parameters[StringDecoder.DecodeString(121828)] = width;
			parameters[StringDecoder.DecodeString(121847)] = height;
			parameters[StringDecoder.DecodeString(121599)] = mode;
			parameters[StringDecoder.DecodeString(121626)] = flag2;
			parameters[StringDecoder.DecodeString(121661)] = flag3;
			parameters[StringDecoder.DecodeString(121708)] = element;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Accepts a Context instead of an Activity. The SqliteCommand and both XmlElements are
		/// stored as live objects, which a Bundle could not hold.
		/// </summary>
		internal static Intent CreateQueryIntent(Context context, string name, SqliteCommand command, Direction direction, XmlElement element, string text, Storage.CacheMode parameterSet, string text2, string text3, bool flag, XmlElement element2)
		{
			ConfiguredApplication.CollectGarbage();
			Intent intent = new Intent(context, typeof(WorkOrderActivity));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(128002)] = command;
			parameters[StringDecoder.DecodeString(128039)] = direction;
			parameters[StringDecoder.DecodeString(128056)] = element;
			parameters[StringDecoder.DecodeString(128085)] = text;
			// The CacheMode is stored as its int value, so the receiver reads an int and must cast
			// it back.
			parameters[StringDecoder.DecodeString(128100)] = (int)parameterSet;
			parameters[StringDecoder.DecodeString(128135)] = text2;
			parameters[StringDecoder.DecodeString(128160)] = text3;
			parameters[StringDecoder.DecodeString(93499)] = flag;
			parameters[StringDecoder.DecodeString(128193)] = element2;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// The only creator that does not request garbage collection first. It passes just the list
		/// of ids.
		/// </summary>
		internal static Intent CreateSelectionIntent(Context context, string name, List<Guid> ids)
		{
			Intent intent = new Intent(context, typeof(PageActivity2));
			Hashtable parameters = CreateParameterTable(intent, name);
			parameters[StringDecoder.DecodeString(122434)] = ids;
			RegisterIntentParameters(intent, parameters);
			return intent;
		}

		/// <summary>
		/// Adds the caller's name to the table returned by CreateClassNameTable. The receiver sees
		/// it among the parameters, not in the intent extras.
		/// </summary>
		internal static Hashtable CreateParameterTable(Intent intent, string name)
		{
			Hashtable parameters = CreateClassNameTable(intent);
			parameters[StringDecoder.DecodeString(128226)] = name;
			return parameters;
		}

		/// <summary>
		/// Returns a new empty table. The class name goes only into the intent's extras, through a
		/// Bundle merged by PutExtras. Component is set because every creator builds the intent
		/// with an explicit activity type.
		/// </summary>
		internal static Hashtable CreateClassNameTable(Intent intent)
		{
			Hashtable parameters = new Hashtable();
			string className = intent.Component.ClassName;
			Bundle bundle = new Bundle();
			bundle.PutString(StringDecoder.DecodeString(128239), className);
			intent.PutExtras(bundle);
			return parameters;
		}

		/// <summary>
		/// Saves the table under the target class name, the same key that GetIntentParameters reads
		/// back from the extra.
		/// </summary>
		internal static void RegisterIntentParameters(Intent intent, Hashtable parameters)
		{
			string className = intent.Component.ClassName;
			ConfiguredApplication.theApp.SaveSessionTable(className, parameters);
		}

		/// <summary>
		/// Removes the session entry keyed by the intent's class name, then disposes the intent.
		/// After this call the intent must not be used.
		/// </summary>
		internal static void UnregisterAndDispose(Intent intent)
		{
			string className = intent.Component.ClassName;
			ConfiguredApplication.theApp.RemoveSessionTable(className);
			intent.Dispose();
		}

		/// <summary>
		/// Looks up the table by the class-name extra on the activity's own intent. An activity
		/// started without one of the creators above has no such extra.
		/// </summary>
		internal static Hashtable GetIntentParameters(Activity activity)
		{
			string className = activity.Intent.GetStringExtra(StringDecoder.DecodeString(128239));
			return ConfiguredApplication.theApp.LoadSessionTable(className);
		}

		internal static void SetActivityTitle(Activity activity, string title)
		{
			activity.Title = title;
		}

		/// <summary>
		/// Adds an upper-case filter when uppercase is true and a lower-case filter otherwise, so
		/// one of the two is always added.
		/// </summary>
		internal static void SetUppercaseFilter(TextBox textBox, bool uppercase)
		{
			if (uppercase) {
				AddTextBoxFilter(textBox, new InputFilterAllCaps());
				return;
			}
			AddTextBoxFilter(textBox, new LowerCaseInputFilter());
		}

		/// <summary>
		/// Chosen by overload resolution when the argument's static type is ActionButton. The cast
		/// lets it subscribe to the View Click event.
		/// </summary>
		internal static void AttachClickHandler(ActionButton button, EventHandler handler)
		{
			((View)button).Click += handler;
		}

		/// <summary>
		/// Every branch subscribes the handler to the view's Click event, whatever the view's
		/// concrete type.
		/// </summary>
		internal static void AttachClickHandler(View view, EventHandler handler)
		{
			if (view is ButtonEx) {
				view.Click += handler;
				return;
			}
			if (view is ImageButton) {
				view.Click += handler;
				return;
			}
			if (view is ActionButton) {
				view.Click += handler;
				return;
			}
			view.Click += handler;
		}

		/// <summary>
		/// Replaces every occurrence of one decoded string with another before display. A null text
		/// throws NullReferenceException.
		/// </summary>
		internal static void SetTextViewText(HostView view, string text)
		{
			((TextView)view).Text = text.Replace(StringDecoder.DecodeString(3888), StringDecoder.DecodeString(59));
		}

		/// <summary>
		/// Applies the same replacement as SetTextViewText, but returns the string instead of
		/// setting a view.
		/// </summary>
		internal static string ConvertLineBreaks(string text)
		{
			return text.Replace(StringDecoder.DecodeString(3888), StringDecoder.DecodeString(59));
		}

		/// <summary>
		/// Applies the reverse replacement to the view's text. A value round-trips through
		/// SetTextViewText unchanged only if it did not already contain the second string.
		/// </summary>
		internal static string GetTextViewContent(HostView view)
		{
			return GetViewText((View)view).Replace(StringDecoder.DecodeString(59), StringDecoder.DecodeString(3888));
		}

		/// <summary>
		/// Maps the width from GetSize to a bucket: 480 or more gives 96, 321 to 479 gives 64, 201
		/// to 320 gives 48, and anything smaller gives 32. For example, a width of 360 gives 64.
		/// </summary>
		internal static int GetScreenDpiBucket(LocationActivity activity)
		{
			int size = GetSize(activity).Width;
			if (size >= 480) {
				return 96;
			}
			if (size > 320) {
				return 64;
			}
			if (size > 200) {
				return 48;
			}
			return 32;
		}

		/// <summary>
		/// Integer division makes this 2 only for the 96 bucket and 1 for every other bucket. For
		/// example, 64 / 96 is 0, plus 1 gives 1.
		/// </summary>
		internal static int GetDensityScale(LocationActivity activity)
		{
			return GetScreenDpiBucket(activity) / 96 + 1;
		}
	}
}
