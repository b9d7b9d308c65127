/*
 * A pin overlay that places, filters, draws and saves image markers on a TouchableImageView, in an
 * editing mode or a view-only mode chosen at construction. Pins live in the pins collection. A
 * pending pin is a marker not yet committed: DrawPins adds it to pins for the draw pass and
 * removes it afterwards. In view-only mode DrawPins hides pins using three filters:
 * per-description visibility flags, a numeric range parsed from the title's trailing digits, and
 * title substring tags. ShowFilterDialog edits all three. ReadXml and WriteXml restore and store
 * pins, matching saved ids against the base class's Buttons.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Xml;
using nornedex.Android.UI;

namespace Annotation
{
	/// <summary>
	/// The shared fields hold the selection state. HandleNudge, the dialog, DrawPins and the pin
	/// actions all read and change them, so a change in one path is seen by the others.
	/// </summary>
	public class PinOverlayView : PinEditorBase, IMapTool
	{
		/// <summary>
		/// Item chosen through an ImageOptions.Select action. HandleTouch places a pin only while
		/// this is set, and some nudges clear it.
		/// </summary>
		ImageItem activeItem;
		/// <summary>
		/// Accumulated rotation, moved in steps of rotationStep. It is written as an absolute value
		/// onto the last pin, so three clockwise steps give that pin 15 degrees whatever it had
		/// before.
		/// </summary>
		float rotation;
		/// <summary>
		/// Maps a pin description to whether it is drawn. It stays null until the first DrawPins
		/// call builds it, and descriptions missing from it count as shown.
		/// </summary>
		Dictionary<string, bool> visibilityByName;
		/// <summary>
		/// Lower bound of the title-number filter. Numbers less than or equal to it are hidden, and
		/// 0 together with maxValue -1 turns the range filter off.
		/// </summary>
		int minValue;
		bool viewOnly;
		bool sizeByElementBox;
		bool multiSelectEnabled;
		/// <summary>
		/// ItemInfo objects keyed by font size, created lazily by GetItemInfo so repeated draws
		/// reuse them.
		/// </summary>
		Dictionary<float, ItemInfo> itemInfoCache;
		/// <summary>
		/// Marker that is placed but not yet committed. CreatePendingPin sets it and clears
		/// selectedPin; several nudges and FindSelectedPin clear it.
		/// </summary>
		Marker pendingPin;
		Marker selectedPin;
		/// <summary>
		/// Committed pins, kept in placement order. Several actions treat the final entry as the
		/// most recent pin.
		/// </summary>
		Collection<Marker> pins = new Collection<Marker>();
		string hintText = Strings.Get(6418);
		float scale = 1.0f;
		/// <summary>
		/// Upper bound of the title-number filter. Only values above 0 apply it.
		/// </summary>
		int maxValue = -1;
		/// <summary>
		/// Substrings a pin title must contain, at least one of them, to be drawn while the range
		/// filter block runs.
		/// </summary>
		List<string> tagFilters = new List<string>();
		/// <summary>
		/// Width and height fractions of the pin box used for the label area when sizeByElementBox
		/// is set. AttachToView overwrites the 1×1 default.
		/// </summary>
		FloatSize elementBoxRatio = new FloatSize(1f, 1f);
		float scaleStep = 0.1f;
		float minScale = 0.01f;
		float rotationStep = 5f;
		/// <summary>
		/// Alpha of the paint used to draw pins in view-only mode.
		/// </summary>
		public int pinAlpha = 255;
		public int shadowAlpha = 128;

		public PinOverlayView(bool viewOnly)
		{
			this.viewOnly = viewOnly;
		}

		public Dictionary<string, bool> VisibilityByName
		{
			get
			{
				return visibilityByName;
			}
		}

		public int MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		public int MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public Guid GetOverlayId()
		{
			return new Guid(Strings.Get(5661));
		}

		/// <summary>
		/// Maps nudge codes to actions. Codes 0, 1, 2 and 3 move the pending pin, or else the
		/// selected pin, by one unit left, right, up and down while the host is in nudger mode;
		/// codes 1 and 3 do this only in view-only mode. Outside nudger mode each code has its own
		/// mode-dependent action. It returns true when the nudge is consumed and false for unknown
		/// codes and some fall-through paths.
		/// </summary>
		public bool HandleNudge(int direction)
		{
			if (direction == -1)
			{
				// Code -1 always toggles scribble mode, inverting whether it is running.
				SetScribbleMode(!IsRunning);
			}
			else if (direction == 0)
			{
				if (HostView.InNudgerMode)
				{
					if (PendingPin != null)
					{
						PendingPin.Position = new FloatPoint(PendingPin.Position.X - 1f, PendingPin.Position.Y);
					}
					else if (selectedPin != null)
					{
						selectedPin.Position = new FloatPoint(selectedPin.Position.X - 1f, selectedPin.Position.Y);
					}
					return true;
				}
				// In view-only mode with an extender, code 0 discards the pending pin and leaves
				// nudger mode.
				if (viewOnly && HasExtender)
				{
					pendingPin = null;
					HostView.InNudgerMode = false;
					UpdateButtons(HasExtender);
					return true;
				}
				if (!viewOnly)
				{
					SetScribbleMode(!IsRunning);
					return true;
				}
				return true;
			}
			else if (direction == 1)
			{
				if (viewOnly)
				{
					if (HostView.InNudgerMode)
					{
						if (PendingPin != null)
						{
							PendingPin.Position = new FloatPoint(PendingPin.Position.X + 1f, PendingPin.Position.Y);
						}
						else if (selectedPin != null)
						{
							selectedPin.Position = new FloatPoint(selectedPin.Position.X + 1f, selectedPin.Position.Y);
						}
						return true;
					}
					else if (HasExtender)
					{
						// Without multi-select the pending pin's position is saved and marker
						// options are shown for it, and the pin stays pending. With multi-select
						// it is committed into pins instead.
						if (!IsMultiSelectEnabled)
						{
							HostView.SavePointForLiveDrawingResults(new IntPoint((int)PendingPin.Position.X, (int)PendingPin.Position.Y));
							ShapeXml.ShowMarkers(null, HostView, PendingPin.Position);
							HostView.InhibitOptions = true;
						}
						else
						{
							pins.Add(PendingPin);
							pendingPin = null;
							HostView.InNudgerMode = false;
							UpdateButtons(HasExtender);
							return true;
						}
					}
					else if (IsMultiSelectEnabled)
					{
						pins.Clear();
						pendingPin = null;
					}
					else
					{
						HostView.ResetZoomEtc();
						pendingPin = null;
					}
					UpdateButtons(HasExtender);
				}
				return true;
			}
			else if (direction == 2)
			{
				if (HostView.InNudgerMode)
				{
					if (PendingPin != null)
					{
						PendingPin.Position = new FloatPoint(PendingPin.Position.X, PendingPin.Position.Y - 1f);
					}
					else if (selectedPin != null)
					{
						selectedPin.Position = new FloatPoint(selectedPin.Position.X, selectedPin.Position.Y - 1f);
					}
					return true;
				}
				else if (HasExtender)
				{
					// Code 2 with an extender toggles nudger mode, so the same key both enters and
					// leaves it.
					HostView.InNudgerMode = !HostView.InNudgerMode;
					UpdateButtons(HasExtender);
					return true;
				}
				else if (viewOnly)
				{
					ShowFilterDialog(HostView);
					return true;
				}
				else
				{
					// In editing mode, code 2 re-initialises from the current settings element and
					// empties the pins and the chosen item. Control then falls to the final return
					// false.
					AttachToView(HostView, false, SettingsElement);
					activeItem = null;
					pins = new Collection<Marker>();
					HostView.SuperInvalidate();
				}
			}
			else if (direction == 3)
			{
				if (viewOnly)
				{
					if (HostView.InNudgerMode)
					{
						if (PendingPin != null)
						{
							PendingPin.Position = new FloatPoint(PendingPin.Position.X, PendingPin.Position.Y + 1f);
						}
						else if (selectedPin != null)
						{
							selectedPin.Position = new FloatPoint(selectedPin.Position.X, selectedPin.Position.Y + 1f);
						}
						return true;
					}
				}
				if (viewOnly)
				{
					if (!HasExtender)
					{
						// In view-only mode without an extender, code 3 toggles the host's
						// show-all-pins flag, which DrawPins checks for every pin.
						HostView.AllPinsVisible = !HostView.AllPinsVisible;
						UpdateButtons(HasExtender);
						return true;
					}
				}

				// Otherwise code 3 works as an undo: it first clears the chosen item, and only
				// when none is chosen removes the most recent pin.
				if (activeItem != null)
				{
					activeItem = null;
					HostView.SuperInvalidate();
				}
				else if (pins != null)
				{
					if (pins.Count > 0)
					{
						pins.RemoveAt(pins.Count - 1);
						HostView.SuperInvalidate();
						HostView.SuperInvalidate();
					}
				}
			}
			else if (direction == 4)
			{
				if (HostView.InNudgerMode)
				{
					// Code 4 only acts in nudger mode. It leaves that mode and removes the bitmaps
					// decoded from two resources from StateBitmaps before the buttons are rebuilt.
					HostView.InNudgerMode = !HostView.InNudgerMode;
					StateBitmaps.Remove(HostView.DecodeResource(HostView.Resources, 2131099744));
					StateBitmaps.Remove(HostView.DecodeResource(HostView.Resources, 2131099829));
					UpdateButtons(HasExtender);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds and shows the view-only filter dialog. It holds a grid of description checkboxes,
		/// a min/max row, a tag-entry row with its tag rows, Clear, and OK/Cancel. Checkbox changes
		/// and tag additions or removals write straight into the fields, so Cancel does not undo
		/// them. Only the min/max values wait for OK.
		/// </summary>
		void ShowFilterDialog(TouchableImageView imageView)
		{
			Dialog dialog = new Dialog(imageView.Context);
			WindowManagerLayoutParams layoutParams = new WindowManagerLayoutParams();
			// The window attributes are copied before the dialog is shown and assigned back after
			// Show, giving a full-width dialog whose height wraps its content.
			layoutParams.CopyFrom(dialog.Window.Attributes);
			layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
			layoutParams.Height = ViewGroup.LayoutParams.WrapContent;

			ViewGroup.MarginLayoutParams lp = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
			ViewGroup.LayoutParams.MatchParent);

			lp.SetMargins(10, 10, 10, 10);
			ViewGroup.MarginLayoutParams lr = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
			ViewGroup.LayoutParams.MatchParent);

			lr.SetMargins(10, 10, 10, 10);


			LinearLayout dialogRoot = new LinearLayout(imageView.Context);

			dialogRoot.LayoutParameters = lp;
			dialogRoot.Orientation = Orientation.Vertical;

			StyledTextView title = new StyledTextView(imageView.Context);
			title.Text = Strings.Get(5742);

			title.SetPadding(10, 10, 10, 10);
			dialogRoot.AddView(title);


			// One checkbox for each distinct description, in the order first seen; for example
			// descriptions A, B, A, C give A, B and C.
			List<string> uniqueTags = new List<string>();
			foreach (Marker pin in pins)
			{
				if (!uniqueTags.Contains(pin.Description))
				{
					uniqueTags.Add(pin.Description);
				}
			}
			// Checkboxes are laid out two per row, with each taking half the row's weight. An odd
			// count leaves the last row holding a single box.
			for (int i = 0;i < uniqueTags.Count;i += 2)
			{

				LinearLayout insideLinear = new LinearLayout(imageView.Context);

				insideLinear.LayoutParameters = lr;
				insideLinear.WeightSum = 1.0f;
				insideLinear.Orientation = Orientation.Horizontal;

				for (int j = 0;j < 2;j++)
				{
					if (uniqueTags.Count > i + j)
					{
						CheckBox checkBox = new CheckBox(imageView.Context);
						checkBox.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.5f);
						checkBox.Text = uniqueTags[i + j];

						// The icon is the image of the first pin with that description. The box is
						// shown at full alpha when checked and at 50 when unchecked.
						BitmapDrawable thumbnailDrawable = null;
						foreach (Marker pin in pins)
						{
							if (pin.Description == uniqueTags[i + j])
							{
								thumbnailDrawable = new BitmapDrawable(imageView.Resources, pin.Image);
								break;
							}
						}

						bool isShown;
						// A description with no entry in VisibilityByName starts checked, matching
						// DrawPins, which only hides descriptions explicitly set to false.
						checkBox.Checked = !VisibilityByName.TryGetValue(checkBox.Text, out isShown) || isShown;

						if (thumbnailDrawable != null)
						{
							if (checkBox.Checked)
							{
								thumbnailDrawable.Alpha = 255;
							}
							else
							{
								thumbnailDrawable.Alpha = 50;
							}
							checkBox.SetButtonDrawable(thumbnailDrawable);
						}

						EventHandler<CompoundButton.CheckedChangeEventArgs> handler = delegate(object sender, CompoundButton.CheckedChangeEventArgs e)
						{
							VisibilityByName[checkBox.Text] = e.IsChecked;
							if (e.IsChecked)
							{
								thumbnailDrawable.Alpha = 255;
							}
							else
							{
								thumbnailDrawable.Alpha = 50;
							}
							checkBox.SetButtonDrawable(thumbnailDrawable);
							checkBox.InvalidateDrawable(thumbnailDrawable);
							imageView.Invalidate();
						};
						checkBox.CheckedChange += handler;

						insideLinear.AddView(checkBox);
					}
				}
				dialogRoot.AddView(insideLinear);
			}


			LinearLayout rangeRow = new LinearLayout(imageView.Context);
			rangeRow.LayoutParameters = lr;
			rangeRow.WeightSum = 1.0f;
			rangeRow.Orientation = Orientation.Horizontal;
			rangeRow.SetHorizontalGravity(GravityFlags.Center);

			// The range row's children end up in this order: label, min box, label, max box. The
			// OK and Clear handlers reach the boxes by child indices 1 and 3, so this order must
			// not change.
			for (int i = 0;i < 5;i++)
			{
				switch (i)
				{
					case 0:
					{
						StyledTextView reps = new StyledTextView(imageView.Context);
						reps.Text = Strings.Get(5811);
						reps.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.45f);
						reps.TextAlignment = TextAlignment.Center;
						reps.SetForegroundGravity(GravityFlags.Center);
						rangeRow.AddView(reps);

					}
					break;
					case 1:
					{
						TextBox firstText = new TextBox(imageView.Context);
						firstText.Text = MinValue+"";
						firstText.TextAlignment = TextAlignment.Center;
						firstText.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.2f);
						rangeRow.AddView(firstText);
					}
					break;
					case 2:
					{
						StyledTextView textView = new StyledTextView(imageView.Context);
						textView.Text = Strings.Get(5844);
						textView.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.15f);
						rangeRow.AddView(textView);
					}
					break;
					case 3:
					{
						TextBox secondText = new TextBox(imageView.Context);
						// A max of 0 or -1 leaves the box empty, because neither sets an upper
						// bound.
						if (MaxValue > 0)
						{
							secondText.Text = MaxValue+"";
						}
						secondText.TextAlignment = TextAlignment.Center;
						secondText.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.2f);
						rangeRow.AddView(secondText);
					}
					break;
				}
			}



			dialogRoot.AddView(rangeRow);


			LinearLayout linearHorizontal = new LinearLayout(imageView.Context);
			linearHorizontal.LayoutParameters = lr;
			linearHorizontal.WeightSum = 1.0f;


			StyledTextView label = new StyledTextView(imageView.Context);
			label.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.2f);
			label.Text = Strings.Get(5857);


			TextBox together = new TextBox(imageView.Context);
			together.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.6f);


			AsyncImageView add = new AsyncImageView(imageView.Context);
			add.SetImageBitmap(imageView.DecodeResource(imageView.Resources, 2131099843));
			add.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 0.2f);

			add.Click += delegate(object sender, EventArgs e)
			{
				// The added row shows the text wrapped in the two surrounding strings, and is
				// given the raw text that tagFilters stores, for its removal.
				AddFilterRow(dialogRoot, Strings.Get(14041)+together.Text+Strings.Get(14062), dialogRoot.IndexOfChild(linearHorizontal)+1, together.Text);
				tagFilters.Add(together.Text);
				together.Text = "";
			};

			linearHorizontal.AddView(label);
			linearHorizontal.AddView(together);
			linearHorizontal.AddView(add);

			dialogRoot.AddView(linearHorizontal);

			// Tags saved earlier are appended below the entry row. Their displayed text is the raw
			// tag, so removing one by its label text matches tagFilters.
			for (int i = 0;i < tagFilters.Count;i++)
			{
				AddFilterRow(dialogRoot, tagFilters[i], dialogRoot.ChildCount);
			}

			LinearLayout overAll = new LinearLayout(imageView.Context);
			overAll.LayoutParameters = lr;
			overAll.WeightSum = 1.0f;
			overAll.Orientation = Orientation.Horizontal;
			for (int j = 0;j < 2;j++)
			{
				// Two weighted half-width buttons, OK first and Cancel second, inflated from the
				// same layout resource.
				ButtonEx button = ((Activity)imageView.Context).LayoutInflater.Inflate(2131361820, overAll, false) as ButtonEx;
				button.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 0.5f);
				if (j == 0)
				{
					button.Text = Strings.Get(5874);
					button.Click += delegate(object sender, EventArgs e)
					{
						// An empty or non-numeric box parses to 0. A max of 0 sets no upper bound
						// in DrawPins, but because it differs from -1 the filter block still runs.
						// Text typed but not added is kept as a tag too.
						int.TryParse(((TextBox)rangeRow.GetChildAt(3)).Text, out maxValue);
						int.TryParse(((TextBox)rangeRow.GetChildAt(1)).Text, out minValue);

						if (together.Text != "")
						{
							tagFilters.Add(together.Text);
						}
						imageView.Invalidate();
						dialog.Dismiss();
					};
				}
				else
				{
					button.Text = Strings.Get(103);
					button.Click += delegate(object sender, EventArgs e)
					{
						dialog.Dismiss();
					};
				}

				overAll.AddView(button);
			}


			ButtonEx clearButton = ((Activity)imageView.Context).LayoutInflater.Inflate(2131361820, overAll, false) as ButtonEx;
			clearButton.Text = Strings.Get(5889);
			clearButton.LayoutParameters = lr;
			clearButton.Click += delegate(object sender, EventArgs e)
			{
				// Clear walks every dialog child. It resets the range fields to 0 and -1, which
				// turns the range filter off, and empties tagFilters while removing each tag row
				// between the entry row and the Clear button. It checks every description
				// checkbox, and each of those fires its handler and marks the description visible.
				int index = 0;
				while (index < dialogRoot.ChildCount)
				{
					View it = dialogRoot.GetChildAt(index);
					if (it == rangeRow)
					{
						((TextBox)rangeRow.GetChildAt(1)).Text = "";
						((TextBox)rangeRow.GetChildAt(3)).Text = "";
						MinValue = 0;
						MaxValue = -1;
					}
					else if (it == linearHorizontal)
					{
						together.Text = "";
						tagFilters = new List<string>();
						int removeIndex = dialogRoot.IndexOfChild(linearHorizontal)+1;
						// The bound is re-read on each pass because each removal shifts the Clear
						// button's index down by one.
						while (removeIndex < dialogRoot.IndexOfChild(clearButton))
						{
							dialogRoot.RemoveViewAt(removeIndex);
						}
					}
					else if (it is LinearLayout)
					{
						for (int k = 0;k < ((LinearLayout)it).ChildCount;k++)
						{
							if (((LinearLayout)it).GetChildAt(k) is CheckBox)
							{
								((CheckBox)((LinearLayout)it).GetChildAt(k)).Checked = true;
							}
						}

					}
					index++;
				}
			};
			dialogRoot.AddView(clearButton);
			dialogRoot.AddView(overAll);

			dialog.SetContentView(dialogRoot);
			dialog.Show();
			// The dialog background is set from a drawable resource after the dialog is shown.
			dialog.Window.Attributes = layoutParams;
			dialog.Window.SetBackgroundDrawableResource(2130968635);
		}

		/// <summary>
		/// Inserts a removable row at childIndex. Tapping cancel removes the row, and removes the
		/// row's tag, or else its text, from tagFilters.
		/// </summary>
		void AddFilterRow(LinearLayout allTags, string text, int childIndex, string tag = null)
		{
			// Each row splits its width 0.9 to the label and 0.1 to a 48-pixel-high cancel icon.
			LinearLayout row = new LinearLayout(HostView.Context);
			ViewGroup.MarginLayoutParams lp = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
			ViewGroup.LayoutParams.MatchParent);
			lp.SetMargins(10, 10, 10, 10);
			row.WeightSum = 1.0f;
			row.LayoutParameters = lp;

			StyledTextView label = new StyledTextView(HostView.Context);
			label.Text = text;
			label.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.MatchParent, 0.9f);

			AsyncImageView cancel = new AsyncImageView(HostView.Context);
			cancel.SetImageBitmap(HostView.DecodeResource(HostView.Resources, 2131099812));
			cancel.LayoutParameters = new LinearLayout.LayoutParams(0, 48, 0.1f);
			cancel.SetForegroundGravity(GravityFlags.Right);

			cancel.Click += delegate(object sender, EventArgs e)
			{
				allTags.RemoveView(row);
				tagFilters.Remove(tag ?? label.Text);
			};

			row.AddView(label);
			row.AddView(cancel);

			allTags.AddView(row, childIndex);
		}

		public string GetOverlayElementName()
		{
			return Strings.Get(3539);
		}

		/// <summary>
		/// Calls the base class Initialize with an icon and hint in editing mode, and with -1 and
		/// an empty hint in view-only mode. It then reads the multi-select flag and, when the
		/// config attribute matches, switches labels to element-box sizing with ratios that default
		/// to 0.5 and 0.4 unless they parse from the element.
		/// </summary>
		public void AttachToView(TouchableImageView imageView, bool isNew, XmlElement configNode)
		{
			int iconId = !viewOnly ? 2131099818 : -1;
			string hint = !viewOnly ? hintText : "";
			Initialize(imageView, isNew, iconId, hint, configNode, Strings.Get(5900));

			multiSelectEnabled = ReadBool(Strings.Get(2899), Strings.Get(2930));

			if (configNode.GetAttribute(Strings.Get(5947)) == Strings.Get(4082))
			{
				sizeByElementBox = true;
				float x = 0.5f;
				float y = 0.4f;
				float parsed;
				if (float.TryParse(configNode.GetAttribute(Strings.Get(5990), ""), out parsed))
				{
					x = parsed;
				}
				if (float.TryParse(configNode.GetAttribute(Strings.Get(6043), ""), out parsed))
				{
					y = parsed;
				}
				elementBoxRatio = new FloatSize(x, y);
			}
		}

		/// <summary>
		/// Returns one cached ItemInfo per distinct size. FitText steps sizes down by 6 from a
		/// value derived from the pin's height, so the cache gains one entry for each size visited.
		/// </summary>
		private ItemInfo GetItemInfo(float size)
		{
			if (itemInfoCache == null)
			{
				itemInfoCache = new Dictionary<float, ItemInfo>();
			}
			if (!itemInfoCache.ContainsKey(size))
			{
				itemInfoCache.Add(size, new ItemInfo(Strings.Get(3208), size, ItemStyle.Default));
			}
			return itemInfoCache[size];
		}

		public bool HasPendingPin()
		{
			return pendingPin != null;
		}

		public Marker PendingPin
		{
			get
			{
				return pendingPin;
			}
		}

		public bool HasSelectedPin()
		{
			return selectedPin != null;
		}

		public Marker SelectedPin
		{
			get
			{
				return selectedPin;
			}
		}

		public bool IsMultiSelectEnabled
		{
			get
			{
				return multiSelectEnabled;
			}
		}

		/// <summary>
		/// Clears the pending pin and selects the first pin that either has the given Order or
		/// carries a non-empty GroupId different from groupId. When nothing matches, the selection
		/// is null.
		/// </summary>
		internal void FindSelectedPin(int order, Guid groupId)
		{
			pendingPin = null;
			if (pins != null)
			{
				foreach (Marker pin in pins)
				{
					if (pin.Order != order && (pin.GroupId == groupId || pin.GroupId == Guid.Empty))
					{
						continue;
					}
					selectedPin = pin;
					return;
				}
			}
			selectedPin = null;
		}

		/// <summary>
		/// Draws every pin through the view matrix. In view-only mode a pin passes the filters
		/// before it is drawn. Each pin's isVisible flag is set true first and cleared only for a
		/// pin that passes or is the pending pin, so after a view-only draw a false flag marks a
		/// drawn pin, which is what GetPinsAt relies on.
		/// </summary>
		public void DrawPins(Canvas canvas, Matrix matrix)
		{
			if (pins != null)
			{
				if (visibilityByName == null)
				{
					visibilityByName = new Dictionary<string, bool>();
					foreach (Marker element in pins)
					{
						if (!visibilityByName.ContainsKey(element.Description.ToString()))
						{
							visibilityByName.Add(element.Description.ToString(), true);
						}
					}
				}
				using (var textColor = new NullValue(Color.Black))
				{
					if (pendingPin != null)
					{
						// The pending pin is appended for this pass only and removed after the
						// loop, so it draws on top of committed pins without being stored.
						pins.Add(pendingPin);
						UpdateButtons(HasExtender);
					}
					foreach (Marker pin in pins)
					{
						if (viewOnly)
						{
							if (pin != PendingPin)
							{
								pin.isVisible = true;
								if (visibilityByName.ContainsKey(pin.Description.ToString()) && visibilityByName[pin.Description.ToString()] == false)
								{
									continue;
								}
								if (HostView.AllPinsVisible == false)
								{
									continue;
								}
								int num = -1;
								string pinTitle = pin.Title;
								// The range and tag filters both sit inside this block, so neither
								// runs while min is 0 and max is -1.
								if (MinValue != 0 || MaxValue != -1)
								{
									if (!string.IsNullOrEmpty(pinTitle))
									{
										// Takes the run of digits at the end of the title: for
										// "Room 42" the scan stops at the space and yields "42".
										// With min 10 and max 50, 42 is drawn while 10 and 50 are
										// hidden. A title ending in a non-digit gives an empty run
										// and falls back to the regex replacement.
										string tagToInt = "";
										for (var i = pinTitle.Length - 1;i > 0;i--)
										{
											if (!Char.IsNumber(pinTitle[i]))
											{
												tagToInt = pinTitle.Substring(i + 1);
												break;
											}
										}
										if (string.IsNullOrEmpty(tagToInt))
										{
											tagToInt = Regex.Replace(pinTitle, Strings.Get(6098), "");
										}

										// The length check keeps the string shorter than
										// int.MaxValue's 10 digits, so a value of 9 digits or
										// fewer always parses. When parsing fails, num is reset to
										// -1, so that title skips the range check.
										if (tagToInt.Length < Int32.MaxValue.ToString().Length)
										{
											if (!int.TryParse(tagToInt, out num))
											{
												num = -1;
											}
										}
									}
									// A num of -1 means the title had no usable number, so the pin
									// skips the range test but still faces the tag test.
									if (num != -1)
									{
										if (num <= MinValue)
										{
											continue;
										}
										if (MaxValue > 0)
										{
											if (num >= MaxValue)
											{
												continue;
											}
										}
									}
									bool tagFound = false;
									if (tagFilters.Count == 0)
									{
										tagFound = true;
									}
									// A title passes when it contains any entry in tagFilters.
									foreach (string possibleTag in tagFilters)
									{
										if (pin.Title != null)
										{
											if (pin.Title.Contains(possibleTag))
											{
												tagFound = true;
												break;
											}
										}
										// The flag is reset after each tag that is not found, so
										// it ends true only when the loop breaks on a match.
										tagFound = false;
									}
									if (!tagFound)
									{
										continue;
									}
								}
							}
							pin.isVisible = false;

						}
						RectF bounds = pin.GetBounds(viewOnly);
						RectF mapped = new RectF();
						matrix.MapRect(mapped, bounds);
						canvas.Save();
						// Each pin rotates about the centre of its mapped box. Save and Restore
						// keep the rotation from reaching the next pin.
						canvas.Rotate(pin.Rotation, mapped.CenterX(), mapped.CenterY());

						Paint alphaPaint = null;
						if (viewOnly)
						{
							alphaPaint = new Paint();
							alphaPaint.Alpha = pinAlpha;
						}

						canvas.DrawBitmap(pin.Image, new Rect(0, 0, pin.Image.Width, pin.Image.Height), mapped, alphaPaint);

						if (pin.SelectedImage != null)
						{
							canvas.DrawBitmap(pin.SelectedImage, new Rect(0, 0, pin.SelectedImage.Width, pin.SelectedImage.Height), mapped, alphaPaint);
						}

						// The label area is the top-left 20% × 15% of the mapped box, offset by
						// 40% of the width and 25% of the height. For a 100×80 box that is a 20×12
						// area and offsets of 40 and 20.
						if (!string.IsNullOrEmpty(pin.Title))
						{
							var left = Math.Min(mapped.Left, mapped.Right);
							var top = Math.Min(mapped.Top, mapped.Bottom);
							float labelWidthPercent = 20f;
							float labelHeightPercent = 15f;

							float offsetXPercent = 40f;
							float offsetYPercent = 25f;

							float offsetX = Math.Abs(mapped.Left - mapped.Right) * (offsetXPercent / 100F);
							float offsetY = Math.Abs(mapped.Top - mapped.Bottom) * (offsetYPercent / 100F);
							BoundsF labelBounds = new BoundsF(left, top, Math.Abs(mapped.Left - mapped.Right) * (labelWidthPercent / 100F), Math.Abs(mapped.Top - mapped.Bottom) * (labelHeightPercent / 100F));
							float fontSize = 200;
							ItemInfo info = GetItemInfo(fontSize);

							FloatSize textSize = TextMeasurer.MeasureOnCanvas(canvas, pin.Title, info);

							float minFontSize = 6f;
							if (sizeByElementBox)
							{
								BoundsF elementBounds = new BoundsF(left, top, Math.Abs(mapped.Left - mapped.Right) * elementBoxRatio.Width, Math.Abs(mapped.Top - mapped.Bottom) * elementBoxRatio.Height);
								// In element-box mode the label gets a background box as wide as
								// the larger of half the pin width and 1.5 times the text width,
								// and 1.5 times the text height tall. For a 100×80 pin and 30×10
								// text the box is 50×15 at left+25 and top+24.5, and the text
								// starts at left+35.
								info = FitText(fontSize, mapped, elementBounds, pin, minFontSize, false, canvas);
								fontSize = info.Weight;
								String text = pin.DisplayTitle;
								textSize = TextMeasurer.MeasureOnCanvas(canvas, text, info);
								// A fitted size of 1 or below means FitText could not shrink the
								// text enough, so the label is skipped rather than drawn
								// unreadably.
								if (fontSize > 1)
								{
									offsetYPercent = 40f;
									offsetY = Math.Abs(mapped.Top - mapped.Bottom) * (offsetYPercent / 100F);
									float maxWidth = Math.Max(Math.Abs(mapped.Left - mapped.Right) * 0.5F, textSize.Width * 1.5f);
									float boxLeft = labelBounds.Origin.X + offsetX + (labelBounds.Extent.Width - maxWidth) / 2;
									float boxTop = labelBounds.Origin.Y + offsetY - textSize.Height * 1.5f / 2;
									BoundsF box = new BoundsF(boxLeft, boxTop, maxWidth, textSize.Height * 1.5f);
									// draw the text boundary
									PinEditorBase.DrawPinBackground(canvas, boxLeft, boxTop, box.Extent.Width, box.Extent.Height);
									PinEditorBase.DrawLabel(canvas, text, info, textColor, boxLeft + box.Extent.Width * 0.5f - (float)(textSize.Width * 0.5f), boxTop + (float)(textSize.Height * 1.25));
								}
							}
							else if (pin.Title.Contains(Environment.NewLine))
							{
								// Titles containing a newline are measured as a layout wrapped to
								// the label width and drawn centred, using the wrapped
								// measurement.
								info = FitText(fontSize, mapped, labelBounds, pin, minFontSize, true, canvas);
								fontSize = info.Weight;
								String text = pin.DisplayTitle;
								textSize = TextMeasurer.MeasureStaticLayout(pin.DisplayTitle, info, (int)labelBounds.Extent.Width);
								if (fontSize > 1)
								{

									float textLeft = labelBounds.Origin.X + offsetX + (labelBounds.Extent.Width - textSize.Width) / 2 - (float)(labelBounds.Extent.Width * 0.1);
									float textTop = labelBounds.Origin.Y + (float)(offsetY * 0.5) + labelBounds.Extent.Height - (labelBounds.Extent.Height - textSize.Height) / 2 - (float)(textSize.Height * 0.25);
									PinEditorBase.DrawCenteredText(canvas, text, info, textColor, textLeft, textTop, (int)labelBounds.Extent.Width);

								}
							}
							else
							{
								info = FitText(fontSize, mapped, labelBounds, pin, minFontSize, false, canvas);
								fontSize = info.Weight;
								String text = pin.DisplayTitle;
								textSize = TextMeasurer.MeasureOnCanvas(canvas, pin.DisplayTitle, info);
								if (fontSize > 1)
								{
									float textLeft = labelBounds.Origin.X + offsetX + (labelBounds.Extent.Width - textSize.Width) / 2;
									float textTop = labelBounds.Origin.Y + offsetY + labelBounds.Extent.Height - (labelBounds.Extent.Height - textSize.Height) / 2;
									PinEditorBase.DrawLabel(canvas, text, info, textColor, textLeft, textTop);

								}
							}
						}
						canvas.Restore();
					}
					// remove the pending pin that was only added for drawing
					if (pendingPin != null)
					{
						pins.Remove(pendingPin);
					}
				}
			}

		}

		/// <summary>
		/// Starts at a quarter of the area height and lowers the size by 6 while the text is wider
		/// than a third of the bounds' width, or taller than that width. At a height of 80 it tries
		/// 20, 14, 8, 2 and then -4, where the loop stops and returns that size. The caller treats
		/// info.Weight as the fitted size.
		/// </summary>
		public ItemInfo FitText(float fontSize, RectF area, BoundsF bounds, Marker pin, float minFontSize, bool wrapped, Canvas canvas)
		{
			float size = (float)(area.Height() * 0.25f);
			ItemInfo info = GetItemInfo(size);
			FloatSize textSize = wrapped ?
			TextMeasurer.MeasureStaticLayout(pin.DisplayTitle, info, (int)bounds.Extent.Width)
			: TextMeasurer.MeasureOnCanvas(canvas, pin.DisplayTitle, info);
			while ((textSize.Width > bounds.Extent.Width / 3 || textSize.Height > bounds.Extent.Width) && size > 1)
			{
				size = size - 6f;
				info = GetItemInfo(size);
				textSize = wrapped ? TextMeasurer.MeasureStaticLayout(pin.DisplayTitle, info, (int)bounds.Extent.Width) : TextMeasurer.MeasureOnCanvas(canvas, pin.DisplayTitle, info);
				// Once the size drops below the minimum for a title longer than six characters,
				// DisplayTitle is rebuilt from the first and last three characters and fitting
				// restarts. The equality check lets this happen only once per pin, so the
				// recursion ends.
				if (size < minFontSize && pin.Title.Length > 6)
				{

					if (pin.DisplayTitle == pin.Title)
					{
						pin.DisplayTitle = String.Format(Strings.Get(6113), pin.Title.Substring(0, 3), pin.Title.Substring(pin.Title.Length - 3));
						return FitText(fontSize, area, bounds, pin, minFontSize, wrapped, canvas);
					}
				}
			}
			return info;
		}

		/// <summary>
		/// Returns the position of the first pin, or the origin when there are no pins.
		/// </summary>
		public override FloatPoint GetPattern()
		{
			if (pins != null)
			{
				foreach (Marker pin in pins)
				{
					return pin.Position;
				}
			}
			return new FloatPoint(0f, 0f);
		}

		/// <summary>
		/// True whenever at least one committed pin exists. The pending pin is not counted.
		/// </summary>
		public bool HasPendingMeasure()
		{
			if (pins != null)
			{
				if (pins.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public string GetDefaultValue()
		{
			return Strings.Get(3114);
		}

		/// <summary>
		/// Writes a point element for the pin's position on the given page, plus its scale,
		/// rotation and id.
		/// </summary>
		private void WritePin(XmlElement parent, Marker pin, int pageIndex)
		{
			XmlElement element = ShapeXml.AppendPointElement(parent, Strings.Get(4292), pin.Position, pageIndex);
			element.SetAttribute(Strings.Get(6126), pin.Scale.ToString());
			element.SetAttribute(Strings.Get(6153), pin.Rotation.ToString());
			element.SetAttribute(Strings.Get(6170), pin.Id.ToString());
		}

		/// <summary>
		/// Wraps all pins in one container element tagged with this overlay's name and appends it
		/// to parent, even when there are no pins.
		/// </summary>
		public void WriteXml(XmlElement parent, int pageIndex)
		{
			XmlElement element = parent.OwnerDocument.CreateElement(Strings.Get(3117));
			element.SetAttribute(Strings.Get(3134), GetOverlayElementName());
			if (pins != null)
			{
				foreach (Marker pin in pins)
				{
					WritePin(element, pin, pageIndex);
				}
			}
			parent.AppendChild(element);
		}

		/// <summary>
		/// Replaces pins with those in the element. Each pin element needs a non-empty id
		/// attribute, which is parsed as a Guid, and each Button whose Id equals it yields a
		/// Marker. An id with no matching button adds no pin. Scale and rotation fall back to
		/// default strings, and a non-empty code attribute gives the first hidden button's bitmap
		/// as the selected image.
		/// </summary>
		public void ReadXml(XmlElement element)
		{
			pins = new Collection<Marker>();
			Log.Info(Strings.Get(2611), Strings.Get(6183) + element.OuterXml);
			foreach (XmlElement pinElement in element.SelectNodes(Strings.Get(4292)))
			{
				FloatPoint position = ShapeXml.ReadPoint(pinElement, 1);
				string pinIdText = pinElement.GetAttribute(Strings.Get(6170));
				if (!string.IsNullOrEmpty(pinIdText))
				{
					Guid pinId = new Guid(pinIdText);
					float pinScale = ShapeXml.GetFloatAttribute(pinElement, Strings.Get(6126), Strings.Get(3114));
					float pinRotation = ShapeXml.GetFloatAttribute(pinElement, Strings.Get(6153), Strings.Get(3604));
					string code = pinElement.GetAttribute(Strings.Get(6218), "");
					Bitmap selectedImage = null;
					if (!string.IsNullOrEmpty(code) && HiddenButtons != null)
					{
						if (HiddenButtons.Count > 0)
						{
							selectedImage = HiddenButtons[0].Bitmap;
						}
					}
					foreach (ImageItem item in Buttons)
					{
						if (item.Id == pinId)
						{
							Marker newPin = new Marker(position, pinId, pinScale, item.Bitmap, pinRotation, selectedImage, item.Label);
							string pinTitle = pinElement.GetAttribute(Strings.Get(6233), "");
							if (!string.IsNullOrEmpty(pinTitle))
							{
								newPin.Title = pinTitle;
							}
							newPin.Order = ShapeXml.GetIntAttribute(pinElement, Strings.Get(6242), Strings.Get(6263));
							newPin.GroupId = ShapeXml.GetGuidAttribute(pinElement, Strings.Get(6268));
							pins.Add(newPin);
						}
					}
				}
			}

		}

		/// <summary>
		/// Builds a pending pin from the selected button, or else the first button, at scale 1 and
		/// rotation 0. Its placeholder title, Order of -1 and empty GroupId mark it as unassigned.
		/// With no buttons, nothing changes.
		/// </summary>
		public void CreatePendingPin(FloatPoint point)
		{
			if (Buttons != null)
			{
				if (Buttons.Count > 0)
				{
					ImageItem item = SelectedButton != null ? SelectedButton : Buttons[0];
					Bitmap selectedImage;
					if (HiddenButtons == null || HiddenButtons.Count <= 0)
					{
						selectedImage = null;
					}
					else
					{
						selectedImage = HiddenButtons[0].Bitmap;
					}
					Marker pin = new Marker(point, item.Id, 1f, item.Bitmap, 0f, selectedImage, item.Label);
					pin.Title = Strings.Get(6293);
					pin.Order = -1;
					pin.GroupId = Guid.Empty;
					pendingPin = pin;
					selectedPin = null;
				}
			}
		}

		/// <summary>
		/// Hit-tests point against each pin's bounds and returns only pins whose isVisible flag is
		/// false, meaning the last view-only draw let them through. It returns null rather than an
		/// empty collection when no pin matches.
		/// </summary>
		public Collection<Marker> GetPinsAt(FloatPoint point)
		{
			Collection<Marker> found = null;
			foreach (Marker pin in pins)
			{
				if (pin.GetBounds(viewOnly).Contains(point.X, point.Y) && !pin.isVisible)
				{
					if (found == null)
					{
						found = new Collection<Marker>();
					}
					found.Add(pin);
				}
			}
			return found;
		}

		public override bool CanEdit()
		{
			return !viewOnly;
		}

		/// <summary>
		/// Runs the action of the enabled button at index and always returns false. Zoom changes
		/// the shared scale by scaleStep, and zooming out never goes below minScale: from 1.0, ten
		/// zoom-outs reach about 0 and clamp to 0.01. Rotation steps move the shared accumulator.
		/// </summary>
		public bool ApplyPinAction(int index)
		{
			if (index < EnabledButtons.Count)
			{
				ImageItem item = EnabledButtons[index];
				switch (item.Options)
				{
					case ImageOptions.ZoomIn:
						scale += scaleStep;
						ApplyScaleToPins();
						HostView.SuperInvalidate();
						break;
					case ImageOptions.ZoomOut:
						scale -= scaleStep;
						if (scale < minScale)
						{
							scale = minScale;
						}
						ApplyScaleToPins();
						HostView.SuperInvalidate();
						break;
					case ImageOptions.Select:
						activeItem = item;
						if (!string.IsNullOrEmpty(item.Label))
						{
							Toast.MakeText(HostView.Context, Strings.Get(6302) + item.Label + Strings.Get(6323), ToastLength.Short).Show();
						}
						break;
					case ImageOptions.RotateClockwise:
						rotation += rotationStep;
						ApplyRotationToLastPin();
						HostView.SuperInvalidate();
						break;
					case ImageOptions.RotateCounterClockwise:
						rotation -= rotationStep;
						ApplyRotationToLastPin();
						HostView.SuperInvalidate();
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// In editing mode only the most recent pin takes the shared scale; in view-only mode every
		/// pin does.
		/// </summary>
		private void ApplyScaleToPins()
		{
			if (!viewOnly)
			{
				if (pins != null && pins.Count > 0)
				{
					pins[pins.Count - 1].Scale = scale;
				}
			}
			else if (pins != null)
			{
				foreach (Marker pin in pins)
				{
					pin.Scale = scale;
				}
			}
		}

		private void ApplyRotationToLastPin()
		{
			if (pins != null)
			{
				if (pins.Count > 0)
				{
					pins[pins.Count - 1].Rotation = rotation;
				}
			}
		}

		private void ShowHint()
		{
			ShowHint(hintText);
		}

		/// <summary>
		/// On touch-up: while not in tap mode, the hint is shown first. After that, a pin is
		/// placed at the touch point only once an item has been selected.
		/// </summary>
		public bool HandleTouch(MotionEvent motionEvent, FloatPoint point)
		{
			// In tap mode with no chosen item, editing mode shows a prompt toast and view-only
			// mode stays silent. Returns true only when a pin was added, at the absolute image
			// point and current scale.
			if (motionEvent.Action == MotionEventActions.Up)
			{
				if (!InTapMode)
				{
					ShowHint();
				}
				else if (activeItem == null)
				{
					if (!viewOnly)
					{
						Toast.MakeText(HostView.Context, Strings.Get(6354), ToastLength.Short).Show();
					}
				}
				else
				{
					Marker pin = new Marker(HostView.GetAbsolutePointF(point), activeItem.Id, scale, activeItem.Bitmap, (Bitmap)null);
					Toast.MakeText(HostView.Context, Strings.Get(6401) + activeItem.Label, ToastLength.Short).Show();
					pins.Add(pin);
					return true;
				}
			}
			return false;
		}

		public void SaveToDocument(XmlDocument document)
		{
		}

		/// <summary>
		/// Replaces the state bitmap at index only when the index is in range and the bitmap is a
		/// different object. Returns whether anything changed.
		/// </summary>
		internal bool ReplaceBitmap(int index, Bitmap bitmap)
		{
			if (StateBitmaps != null)
			{
				if (index < StateBitmaps.Count)
				{
					if (StateBitmaps[index] != bitmap)
					{
						StateBitmaps[index] = bitmap;
						return true;
					}
				}
			}
			return false;
		}

		internal void LoadFromXml(XmlElement element)
		{
			ReadXml(element);
		}

		/// <summary>
		/// Hit-tests the pending pin's bounds. It returns false when there is no pending pin.
		/// </summary>
		internal bool IsPointOnPendingPin(FloatPoint point)
		{
			if (pendingPin != null)
			{
				if (pendingPin.GetBounds(viewOnly).Contains(point.X, point.Y))
				{
					return true;
				}
			}
			return false;
		}

		internal bool IsPointOnSelectedPin(FloatPoint point)
		{
			if (selectedPin != null)
			{
				if (selectedPin.GetBounds(viewOnly).Contains(point.X, point.Y))
				{
					return true;
				}
			}
			return false;
		}

		internal bool TryPlacePin(FloatPoint point, int pageIndex, Marker pin)
		{
			return false;
		}
	}
}
