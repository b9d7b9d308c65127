/*
 * Builds an image button for one tab, whose picture depends on the tab index and an enabled flag.
 * Changing the flag or reloading rebuilds the picture. The image path comes from file entries
 * cached per tab index on the activity when a lookup applies; otherwise it is built from the tab
 * index under the data directory. The first successful build creates the button, and later builds
 * load a new image into that same button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using App.Files;
using nornedex.Android.UI;

namespace App
{
	public class TabPageItem : ControlItem
	{
		private ActionButton mButton;
		private bool mEnabled;
		private int mTabIndex;
		private string mText;
		private EventHandler mClick;
		private ChoiceField2 mField;
		private LocationActivity mActivity;
		private Android.Views.View mParentView;
		private bool mSkipLookup;
		private bool mIsSync;
		private string mName;

		/// <summary>
		/// Binds the tab to a field and uses the field's activity and main view, since mActivity
		/// and mParentView stay null here.
		/// </summary>
		public TabPageItem(ChoiceField2 field, string text, int tabIndex, EventHandler click, bool skipLookup, bool isSync)
		{
			mText = text;
			mClick = click;
			mTabIndex = tabIndex;
			mField = field;
			mSkipLookup = skipLookup;
			mIsSync = isSync;
			BuildButton(false);

			ViewHelpers.ConfigureTab(mButton, field.MainView);
			ViewHelpers.SetClickableBackground(mButton);
		}

		public TabPageItem(LocationActivity activity, Android.Views.View parent, Android.Views.View sibling, string text, int tabIndex, EventHandler click)
		{
			mText = text;
			mClick = click;
			mTabIndex = tabIndex;
			mActivity = activity;
			mParentView = parent;
			BuildButton(false);

			// A null sibling passes -1; otherwise the position is one less than the sibling's
			// index in the parent.
			int index = sibling == null ? -1 : ViewHelpers.IndexOfView(parent, sibling) - 1;
			ViewHelpers.AddViewToParent(mButton, parent, index);
		}

		public void SetName(string name)
		{
			mName = name;
		}

		public string GetName()
		{
			return mName;
		}

		/// <summary>
		/// Sets the image only when a path resolves, so with no path the button keeps its old
		/// image, or stays null if it was never created.
		/// </summary>
		private void BuildButton(bool enabled)
		{
			// The explicit activity and parent from the second constructor win over the field's,
			// which only the first constructor sets.
			LocationActivity activity = mActivity != null ? mActivity : mField.Activity;
			Android.Views.View host = mParentView != null ? mParentView : mField.MainView;

			string imagePath = null;
			if (mTabIndex > 0 && !mSkipLookup)
			{
				// Stays false unless enabled, a field is bound and the activity is an
				// XmlDocumentActivity with no entry for the field.
				bool preferred = false;
				if (enabled && mField != null && activity != null)
				{
					var documentActivity = activity as XmlDocumentActivity;
					if (documentActivity != null)
					{
						preferred = true;
						if (documentActivity.HasEntry(mField))
							preferred = false;
					}
				}

				var resolved = ResolvePagePath(activity, enabled, mTabIndex, preferred, mIsSync);
				if (!string.IsNullOrEmpty(resolved))
					imagePath = resolved;
			}
			else
			{
				// With no lookup (index 0 or below, or lookup skipped), the name is built from an
				// enabled or disabled prefix, a separator, the index and a suffix, then put under
				// the data directory.
				imagePath = enabled ? StringDecoder.DecodeString(92781) : StringDecoder.DecodeString(92774);
				imagePath = imagePath + StringDecoder.DecodeString(3782) + mTabIndex.ToString() + StringDecoder.DecodeString(92786);
				imagePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, imagePath);
			}
			if (!string.IsNullOrEmpty(imagePath))
			{
				if (mButton == null)
				{
					// Only the first build creates the button and wires taps to OnPageSelected;
					// later builds reuse it.
					mButton = ImageViewFactory.CreateImageView(activity, host, imagePath, new EventHandler(OnPageSelected), false);
					return;
				}
				ImageViewFactory.LoadImageInto(activity, mButton, imagePath);
			}
		}

		public static string ResolvePagePath(LocationActivity activity, bool enabled, int tabIndex, bool preferred)
		{
			return ResolvePagePath(activity, enabled, tabIndex, preferred, false);
		}

		/// <summary>
		/// Entries for a tab are loaded once into activity.PagesByIndex and reused, unless isSync
		/// is set, which replaces the cached list. Only entries whose kind prefix matches the
		/// enabled flag, and whose file exists, count. A disabled lookup returns the first such
		/// file. An enabled lookup returns the first file whose second kind test equals preferred,
		/// else the last file that qualified, or null.
		/// </summary>
		public static string ResolvePagePath(LocationActivity activity, bool enabled, int tabIndex, bool preferred, bool isSync)
		{
			Collection<FileEntry> entries = null;
			if (isSync)
			{
				if (activity.PagesByIndex.ContainsKey(tabIndex))
					activity.PagesByIndex.Remove(tabIndex);
				activity.PagesByIndex.Add(tabIndex, ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), tabIndex));
			}
			else if (!activity.PagesByIndex.ContainsKey(tabIndex))
			{
				activity.PagesByIndex.Add(tabIndex, ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), tabIndex));
			}
			entries = activity.PagesByIndex[tabIndex];
			if (entries != null)
			{
				string fallback = null;
				foreach (FileEntry entry in entries)
				{
					if (enabled == entry.Kind.ToLower().StartsWith(StringDecoder.DecodeString(92795)))
					{
						string fileName = Misc.BuildFileName(entry.FileName, StringDecoder.DecodeString(3782) + entry.Id.ToString());
						string filePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, fileName);
						if (System.IO.File.Exists(filePath))
						{
							if (!enabled)
							{
								return filePath;
							}
							if (preferred == entry.Kind.ToLower().StartsWith(StringDecoder.DecodeString(92802)))
							{
								return filePath;
							}
							// Overwritten on each qualifying file, so the last one wins; with
							// files A and B where neither matches preferred, B is returned.
							fallback = filePath;
						}
					}
				}
				if (enabled)
					return fallback;

			}
			return null;
		}

		public ActionButton Handle { get { return mButton; } }

		public void OnPageSelected(object sender, EventArgs e)
		{
			if (mClick != null)
				mClick(this, null);
		}

		public bool IsEnabled
		{
			get { return mEnabled; }
			// Rebuilds only on a real change, so setting the same value twice costs nothing.
			set { if (mEnabled != value) { mEnabled = value; BuildButton(mEnabled); } }
		}

		public void Reload()
		{
			BuildButton(mEnabled);
		}

		public Android.Views.View GetControl() { return Handle; }

		public string GetText() { return Text; }
		public void Disable()
		{
			BuildButton(true);
		}

		public int TabIndex { get { return mTabIndex; } }
		public string Text { get { return mText; } }
	}
}
