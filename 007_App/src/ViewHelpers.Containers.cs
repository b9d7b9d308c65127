/*
 * Places Android views into containers and handles small view chores: showing and hiding, focus,
 * colors, bitmap loading with a per-activity cache, and creating or inflating form widgets.
 * AddViewToParent chooses a strategy from the container's type. LinearLayout and FrameLayout
 * containers receive the view directly. Host views and other containers pass it to the ViewGroup
 * that FindParentViewGroup returns. Grid views hand it to their GridItemAdapter. Wherever the view
 * is added straight to a ViewGroup, it is first detached from any current ViewGroup parent,
 * because Android rejects a child that already has a parent. Several creators cast the activity to
 * LocationActivity and use its ContentContainer, so they require a LocationActivity.
 */
using System;
using System.Collections.Generic;

using Android.Views;
using Android.Widget;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.Android.UI;
using Annotation;

namespace App
{
	public partial class ViewHelpers
	{
		/// <summary>
		/// An index of -1 appends the view; any other value is passed to AddView as the child
		/// position. The type tests run in the order shown, so a container that matches several of
		/// them takes the first matching branch.
		/// </summary>
		internal static void AddViewToParent(Android.Views.View view, Android.Views.View container, int index)
		{
			// If view is NULL, then there's nothing to add. We don't want
			// to hose the layout if we try to add a null view.
			if(view == null)
			{
				return;
			}

			// If the container view is NULL, there's nothing we can do without
			// hosing the layout as well, so stop here.
			if(container == null)
			{
				// A missing container is reported to the caller as an exception, unlike a missing
				// view, which is silently ignored.
				throw new Exception(StringDecoder.DecodeString(126488));
			}

			if(container is Android.Widget.LinearLayout)
			{
				try
				{
					// The default is full width with height wrapping the content. Only a
					// CheckableGridView also fills the container's height.
					int width = Android.Views.ViewGroup.LayoutParams.MatchParent;
					int height = Android.Views.ViewGroup.LayoutParams.WrapContent;

					if(view is CheckableGridView)
					{
						height = Android.Views.ViewGroup.LayoutParams.MatchParent;
					}

					Android.Widget.LinearLayout.LayoutParams layoutParameters = new Android.Widget.LinearLayout.LayoutParams(width, height);

					// Remove view before setting it on another to prevent "view already has a parent" error.
					if(view.Parent != null)
					{
						if(view.Parent is Android.Views.ViewGroup)
						{
							((Android.Views.ViewGroup)view.Parent).RemoveView(view);
						}
					}

					Android.Widget.LinearLayout linearLayout = (Android.Widget.LinearLayout)container;

					// The container receives these params only when it has none, so params it
					// already carries are kept.
					if(linearLayout.LayoutParameters == null)
					{
						linearLayout.LayoutParameters = layoutParameters;
					}

					// Seeing a huge issue with AutoMeasureOutput. Setting LayoutParameters seem to fix that, but can't hurt to try it here too.
					view.LayoutParameters = linearLayout.LayoutParameters;

					// AddView with explicit params assigns them to the child, so layoutParameters
					// is what the view ends up with, replacing the value copied just above.
					if(index == -1)
					{
						((Android.Widget.LinearLayout)container).AddView(view, layoutParameters);
					}
					else
					{
						((Android.Widget.LinearLayout)container).AddView(view, index, layoutParameters);
					}
				}
				catch(Java.Lang.Throwable e)
				{
					// Java exceptions raised while adding are logged and swallowed. The view is
					// then not added, and the caller is not told.
					Android.Util.Log.Error(StringDecoder.DecodeString(126533), e, StringDecoder.DecodeString(126552));
				}
			}
			else if(container is Android.Widget.FrameLayout)
			{
				try
				{
					// Unlike the LinearLayout branch, this one always uses wrap-content height,
					// even for a CheckableGridView, and never sets the container's own params.
					Android.Widget.FrameLayout.LayoutParams layoutParameters = new Android.Widget.FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

					// Remove view before setting it on another to prevent "view already has a parent" error.
					if(view.Parent != null)
					{
						if(view.Parent is Android.Views.ViewGroup)
						{
							((Android.Views.ViewGroup)view.Parent).RemoveView(view);
						}
					}

					Android.Widget.FrameLayout frameLayout = (Android.Widget.FrameLayout)container;

					// Seeing a huge issue with AutoMeasureOutput. Setting LayoutParameters seem to fix that, but can't hurt to try it here too.
					view.LayoutParameters = frameLayout.LayoutParameters;

					if(index == -1)
					{
						((Android.Widget.FrameLayout)container).AddView(view, layoutParameters);
					}
					else
					{
						((Android.Widget.FrameLayout)container).AddView(view, index, layoutParameters);
					}
				}
				catch(Java.Lang.Throwable e)
				{
					Android.Util.Log.Error(StringDecoder.DecodeString(126533), e, StringDecoder.DecodeString(126635));
				}
			}
			else if(container is HostViewBase)
			{
				// The view goes into the ViewGroup returned by FindParentViewGroup, not into the
				// container itself. When that lookup returns null, nothing is added.
				Android.Views.ViewGroup viewGroup = FindParentViewGroup(container);
				if(viewGroup != null)
				{
					// Remove view before setting it on another to prevent "view already has a parent" error.
					if(view.Parent != null)
					{
						if(view.Parent is Android.Views.ViewGroup)
						{
							((Android.Views.ViewGroup)view.Parent).RemoveView(view);
						}
					}

					// The view's params are copied from the container itself, while the add below
					// targets viewGroup.
					Android.Views.ViewGroup viewGroup2 = (Android.Views.ViewGroup)container;

					// Seeing a huge issue with AutoMeasureOutput. Setting LayoutParameters seem to fix that, but can't hurt to try it here too.
					view.LayoutParameters = viewGroup2.LayoutParameters;

					Android.Widget.LinearLayout.LayoutParams layoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

					if(index == -1)
					{
						// When a ScrollView appends with no explicit params, the view keeps the
						// params copied from the container above.
						if(viewGroup is Android.Widget.ScrollView)
						{
							viewGroup.AddView(view);
						}
						else
						{
							viewGroup.AddView(view, layoutParameters);
						}
					}
					else
					{
						// With an explicit index the ScrollView check is skipped, and LinearLayout
						// params are passed whatever the ViewGroup's type.
						viewGroup.AddView(view, index, layoutParameters);
					}
				}
			}
			else if(container is Android.Widget.GridView)
			{
				// For grid views the view is handed to the GridItemAdapter. The index is ignored
				// and the view is not detached first. With any other adapter the view is not
				// added.
				Android.Widget.GridView gridView = (Android.Widget.GridView)container;
				if(gridView.Adapter is GridItemAdapter)
				{
					((GridItemAdapter)gridView.Adapter).AddView(view);
				}
			}
			else
			{
				// This fallback works like the host-view branch, except that the view's own params
				// are not copied from the container before the add.
				Android.Views.ViewGroup viewGroup = FindParentViewGroup(container);
				if(viewGroup != null)
				{
					// Remove view before setting it on another to prevent "view already has a parent" error.
					if(view.Parent != null)
					{
						if(view.Parent is Android.Views.ViewGroup)
						{
							((Android.Views.ViewGroup)view.Parent).RemoveView(view);
						}
					}

					Android.Widget.LinearLayout.LayoutParams layoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

					if(index == -1)
					{
						viewGroup.AddView(view, layoutParameters);
					}
					else
					{
						viewGroup.AddView(view, index, layoutParameters);
					}
				}
			}
		}

		/// <summary>
		/// The view is appended to ContentContainer with full-width, wrap-height params. It is not
		/// detached first, so it must have no parent, or Android will reject the add. A null
		/// container is logged rather than thrown.
		/// </summary>
		public static void AddViewToContainer(Android.Views.View view, LocationActivity container)
		{
			// If container is NULL, then there's nothing to add the view to.
			if(container != null)
			{
				Android.Widget.LinearLayout.LayoutParams layoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				container.ContentContainer.AddView(view, layoutParameters);
			}
			else
			{
				LogError(StringDecoder.DecodeString(126424), StringDecoder.DecodeString(126716));
			}
		}

		public static void RemoveFromParent(Android.Views.View view)
		{
			if(view != null)
			{
				// A null parent means the view is already detached, and nothing is done.
				Android.Views.ViewGroup parent = (Android.Views.ViewGroup)view.Parent;
				if(null != parent)
				{
					parent.RemoveView(view);
				}
			}
		}

		public static void SetImageBitmapIfPresent(ActionButton button, Android.Graphics.Bitmap bitmap)
		{
			if(button != null)
			{
				button.SetImageBitmap(bitmap);
			}
		}

		public static void RequestFocusIfPresent(Android.Views.View view)
		{
			if(view != null)
			{
				view.RequestFocus();
			}
		}

		/// <summary>
		/// There is no null check, so the view must be non-null.
		/// </summary>
		public static bool IsViewFocused(Android.Views.View view)
		{
			bool isFocused = view.IsFocused;

			return isFocused;
		}

		public static void ClearActivityFocus(Android.App.Activity activity)
		{
			if(null != activity)
			{
				// CurrentFocus is null when nothing in the window has focus; in that case nothing
				// is cleared.
				Android.Views.View focusedView = ((Android.App.Activity)activity).Window.CurrentFocus;
				if(null != focusedView)
				{
					focusedView.ClearFocus();
				}
			}
		}

		public static void DoNothingFirst()
		{ }

		public static void DoNothingSecond()
		{ }

		public static void ShowView(Android.Views.View view)
		{
			SetViewVisible(view, true);
		}

		/// <summary>
		/// False maps to Gone rather than Invisible, so a hidden view also gives up its layout
		/// space. A null view is ignored.
		/// </summary>
		public static void SetViewVisible(Android.Views.View view, bool visible)
		{
			if(view != null)
			{
				// Visibility: 0 = Visible, 8 = Gone
				if(visible)
				{
					view.Visibility = ViewStates.Visible;
				}
				else
				{
					view.Visibility = ViewStates.Gone;
				}
			}
		}

		public static void SetChildrenVisible(FieldRowPanel panel, bool visible)
		{
			// Each cell is updated, and then the view that GetParentView returns for the first
			// cell. Cells must hold at least one entry, because Cells[0] is read after the loop.
			for(int i = 0;i < panel.Cells.Length;i++)
			{
				SetViewVisible(panel.Cells[i], visible);
			}

			SetViewVisible(GetParentView(panel.Cells[0]), visible);
		}

		/// <summary>
		/// Both Invisible and Gone count as not visible, and a null view is reported as not
		/// visible.
		/// </summary>
		public static bool IsViewVisible(Android.Views.View view)
		{
			if(view != null)
			{
				return view.Visibility == ViewStates.Visible;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Only the dimensions are compared, not the positions. For example, (0,0,10,20) and
		/// (5,5,15,25) are both 10x20, so the result is true.
		/// </summary>
		public static bool HaveSameSize(Android.Graphics.Rect first, Android.Graphics.Rect second)
		{
			return (first.Width() == second.Width()) && (first.Height() == second.Height());
		}

		/// <summary>
		/// Bitmaps are cached per activity, keyed by path. A hit returns the cached entry without
		/// checking the file again. A miss decodes the file with no dithering and no density
		/// scaling, then stores the result. A null decode result is stored as well, so later calls
		/// for that path return null without retrying. A missing file returns null and is not
		/// cached.
		/// </summary>
		public static Android.Graphics.Bitmap LoadBitmapCached(LocationActivity activity, string path)
		{
			var options = new Android.Graphics.BitmapFactory.Options()
			{
				InDither = false,
				InScaled = false,
				InJustDecodeBounds = false,
				InPurgeable = true,
			};

			Android.Graphics.Bitmap bitmap = null;
			if(activity != null)
			{
				if(activity.BitmapCache != null)
				{
					if(activity.BitmapCache.ContainsKey(path))
					{
						return activity.BitmapCache[path];
					}
				}
			}

			// An exception from the decode or the cache insert is swallowed. The method then
			// returns whatever bitmap was decoded, which may be null.
			if(System.IO.File.Exists(path))
			{
				try
				{
					bitmap = Android.Graphics.BitmapFactory.DecodeFile(path, options);
					if(activity != null)
					{
						activity.BitmapCache.Add(path, bitmap);
					}
				}
				catch
				{ }
			}

			return bitmap;
		}

		/// <summary>
		/// The file is decoded with the caller's options. If that yields null, the bytes are read
		/// into memory and decoded again from a stream. The retry passes no options, so the
		/// caller's settings do not apply to it.
		/// </summary>
		public static Android.Graphics.Bitmap LoadBitmapWithOptions(LocationActivity activity, string path, Android.Graphics.BitmapFactory.Options options)
		{
			Android.Graphics.Bitmap bitmap = null;

			try
			{
				// Did we succeed reading the source file? If not, return NULL.
				if(System.IO.File.Exists(path))
				{
					bitmap = Android.Graphics.BitmapFactory.DecodeFile(path, options);

					// Could not directly read the image, maybe we FCed when reading it?
					if(bitmap == null)
					{
						// Anything that (try to) immediately reads from a file after saving it can fail, I assume
						// because the file isn't yet closed, so load the file into a byte[] array and use a MemoryStream instead.
						bitmap = Android.Graphics.BitmapFactory.DecodeStream(new System.IO.MemoryStream(nornedex.General.Utilities.FileHelper.ReadAllBytes(path)));
					}
				}
				else
				{
					// File doesn't exist; that's the most likely scenario for a failure, but it could be
					// tougher than that, so let's test the next scenario below.

					// Need to make sure the directory is accessible; that can be an issue with making new folders
					// and then immediately trying to write files out to that directory.
					System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(path));

					// GetFiles throws when the directory is missing or cannot be read, and the
					// catch below logs that. Even when no exception is thrown, a missing file
					// still returns null.
					foreach(System.IO.FileInfo fi in directoryInfo.GetFiles())
					{
					}
				}
			}
			catch(Exception e)
			{
				// The log entry carries the path and the exception details. The returned bitmap
				// stays null unless the decode had already succeeded.
				LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(126781) + path + StringDecoder.DecodeString(5396) + nornedex.General.Utilities.Misc.GetExceptionDetails(e));
			}

			return bitmap;
		}

		public static nornedex.Android.UI.TextBox InflateTextBox(ActivityBase activity)
		{
			// ContentContainer is given as the parent only for layout params. With attachToRoot
			// false, the text box is not added. The cast with 'as' yields null if the inflated
			// root is not a TextBox.
			nornedex.Android.UI.TextBox textBox = ((Android.App.Activity)activity).LayoutInflater.Inflate(2131361879, ((LocationActivity)activity).ContentContainer, false) as nornedex.Android.UI.TextBox;

			return textBox;
		}

		internal static nornedex.Android.UI.TouchableImageView FindTouchableImageView(LocationActivity activity)
		{
			if((activity == null) || (activity.Content == null))
			{
				return null;
			}

			// Returns the first direct child of activity.Content that is a TouchableImageView.
			// Nested descendants are not searched.
			foreach(Android.Views.View child in GetChildViews(activity.Content))
			{
				if(child is nornedex.Android.UI.TouchableImageView)
				{
					return (nornedex.Android.UI.TouchableImageView)child;
				}
			}

			return null;
		}

		/// <summary>
		/// Builds a snapshot of the children in index order. Later changes to the group do not
		/// affect the returned list.
		/// </summary>
		internal static List<Android.Views.View> GetChildViews(Android.Views.ViewGroup viewGroup)
		{
			List<Android.Views.View> children = new List<Android.Views.View>();

			for (int i = 0; i < viewGroup.ChildCount; i++)
			{
				children.Add(viewGroup.GetChildAt(i));
			}

			return children;
		}

		public static ParameterEditorView CreateFromContextSource(TabNode node)
		{
			return new ParameterEditorView(node.Activity);
		}

		public static ParameterEditorView CreateFromContextSourceWithFlag(TabNode node)
		{
			return new ParameterEditorView(node.Activity, true);
		}

		public static ParameterEditorView CreateFromHostWithFlag(LocationActivity activity, bool flag)
		{
			return new ParameterEditorView(activity, flag);
		}

		public static FlagTextBox CreateFlaggedView(ActivityBase activity, bool flag)
		{
			return new FlagTextBox(activity, flag);
		}

		public static NumericTextBox CreateLabeledEditor(ActivityBase activity,	bool flag)
		{
			// The same as CreateLabeledEditorWithText with null text.
			return CreateLabeledEditorWithText(activity, flag, null);
		}

		public static NumericTextBox CreateLabeledEditorWithText(ActivityBase activity,	bool flag, string text)
		{
			return new NumericTextBox(activity, flag, text);
		}

		public static ItemHolder CreateItemHolder(ActivityBase activity)
		{
			// The ItemHolder is bound to the activity's ContentContainer, so the activity must be
			// a LocationActivity.
			return new ItemHolder(activity, ((LocationActivity)activity).ContentContainer);
		}

		public static CheckBox CreateCheckBox(ActivityBase activity)
		{
			CheckBox checkBox = new CheckBox(activity);

			return checkBox;
		}

		public static nornedex.Android.UI.ButtonEx InflateButton(ActivityBase activity, SwitchState displayType)
		{
			// The layout resource is chosen from the display type by PrimaryNuggetLabel. It is
			// then inflated against ContentContainer without being attached, as InflateTextBox
			// does.
			int nuggetResource = nornedex.General.Forms.PrimaryNuggetLabel.ResourceFromButtonDisplayType(displayType);

			nornedex.Android.UI.ButtonEx buttonEx = ((Android.App.Activity)activity).LayoutInflater.Inflate(nuggetResource, ((LocationActivity)activity).ContentContainer, false) as nornedex.Android.UI.ButtonEx;

			return buttonEx;
		}

		public static PageGrid CreateIndexedPicker(ActivityBase activity, int index, TabNode node)
		{
			return new PageGrid(activity, index, node);
		}

		public static DateTimePicker CreateDateTimePicker(ActivityBase activity, DateTime minDate, DateTime maxDate)
		{
			// With a null root, layout params declared on the inflated root are not applied. The
			// caller must set them when it adds the picker.
			DateTimePicker dateTimePicker = LayoutInflater.From(activity).Inflate(2131361823, null) as DateTimePicker;
			dateTimePicker.MaxDate = maxDate;
			dateTimePicker.MinDate = minDate;

			return dateTimePicker;
		}

		public static ComboBoxEx CreateComboBox(Android.App.Activity activity, DrawFlags mode)
		{
			ComboBoxEx comboBoxEx;

			// St1 gives a plain combo box. St2 and St4 give a plain one that starts Gone. Every
			// other mode inflates it from a layout, which needs a LocationActivity.
			if(mode == DrawFlags.St1)
			{
				comboBoxEx = new ComboBoxEx(activity);
			}
			else if((mode == DrawFlags.St2) || (mode == DrawFlags.St4))
			{
				comboBoxEx = new ComboBoxEx(activity);
				SetViewVisible(comboBoxEx, false);
			}
			else
			{
				comboBoxEx = activity.LayoutInflater.Inflate(2131361877, ((LocationActivity)activity).ContentContainer, false) as ComboBoxEx;
			}

			return comboBoxEx;
		}

		public static ComboBoxEx CreateComboBoxFromContext(Android.Content.Context context)
		{
			ComboBoxEx comboBoxEx = new ComboBoxEx(context);

			return comboBoxEx;
		}

		public static ComboBoxEx CreateComboBoxWithFlag(Android.Content.Context context, bool flag)
		{
			ComboBoxEx comboBoxEx = new ComboBoxEx(context, flag);

			return comboBoxEx;
		}

		public static void SetTextColorIfTextView(Android.Views.View view, Android.Graphics.Color color)
		{
			// Views that are not TextViews are left unchanged.
			if((view != null) && (view is Android.Widget.TextView))
			{
				((Android.Widget.TextView)view).SetTextColor(color);
			}
		}

		public static void SetBackgroundColorIfEmpty(Android.Views.View view, Android.Graphics.Color color)
		{
			if(view != null)
			{
				// Only a view without a background gets the color. An existing background drawable
				// is kept.
				if(null == view.Background)
				{
					view.SetBackgroundColor(color);
				}
			}
		}

		public static void SetBackgroundColor(Android.Views.View view, Android.Graphics.Color color)
		{
			if(view != null)
			{
				view.SetBackgroundColor(color);
			}
		}

		public static Android.Graphics.Color GetAccentColor(Android.Views.View view)
		{
			// The resource's color value is read as an int and wrapped in a Color.
			// GetAccentColorFromHost reads the same resource id from the activity's resources.
			return new Android.Graphics.Color((int)view.Resources.GetColor(2130968631));
		}

		public static Android.Graphics.Color GetAccentColorFromHost(LocationActivity activity)
		{
			return new Android.Graphics.Color((int)activity.Resources.GetColor(2130968631));
		}

		public static void ReleaseView(Android.Views.View view)
		{ }

		public static void AttachView(Android.Views.View view)
		{ }

		public static void ReleaseItemHolder(ItemHolder itemHolder)
		{ }

		public static void AttachItemHolder(ItemHolder itemHolder)
		{ }

		public static void LinkViews2(Android.Views.View view, Android.Views.View otherView)
		{ }

		public static void LinkViewToActivity(Android.Views.View view, Android.App.Activity activity)
		{ }
	}
}
