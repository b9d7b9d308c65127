/*
 * Static helpers that create, fill, read and close Android views for the app's activities and form
 * nodes. Text goes in and out through SetViewText and GetViewText, which pick a setter or getter
 * by testing the view's runtime type in a fixed order, so the first matching type wins. The
 * factory methods either construct widgets directly or inflate layout resources into an activity's
 * ContentContainer without attaching them. The finish methods refresh the activity, set its
 * result, close it and hide the soft keyboard, and CreateCheckListEntry builds on SetViewText and
 * the combo box helpers.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.App;
using Android.Graphics;
using nornedex.General.Forms;
using Android.Runtime;
using nornedex.Android.UI;
using Android.Text;
using static Android.Views.View;
using Storage;
using Annotation;

namespace App
{
	public partial class ViewHelpers 
	{
		public static void LinkViews(View source, View target)
		{
		}

		public static void InitializeActivity(Activity activity) {
		}

		/// <summary>
		/// A minLines of -1 leaves the box unchanged; any other value, including 0, sets the
		/// minimum and switches the box to multi-line so the extra lines can show.
		/// </summary>
		public static void ApplyMinLines(TextBox textBox, int minLines) {
			if (minLines != -1) {
				textBox.SetMinLines(minLines);
				textBox.SetSingleLine(false);
			}
		}

		public static ActionButton CreateContextHolder(Activity activity) {
			return new ActionButton(activity);
		}

		public static ActionButton CreateContextHolder(View view) {
			return new ActionButton(view.Context);
		}

		/// <summary>
		/// A null view returns silently. Type tests run in order, so a view matching several types
		/// is handled by the first branch. For an IFormHost the text is not displayed:
		/// ConfigEntry.FindIndex looks it up among the host combo box's current items and that
		/// index becomes the selection. Unmatched types throw ApplicationException naming both the
		/// text and the view.
		/// </summary>
		public static void SetViewText(View view, string text) {
			if (view == null) {
				return;
			}
			if (view is TextView) {
				((TextView) view).Text = text;
				return;
			}
			if (view is TextBox) {
				((TextBox) view).Text = text;
				return;
			}
			if (view is IFormHost) {
				ComboBoxEx h = ((IFormHost)view).GetComboBoxEx();
				h.SelectedIndex = ConfigEntry.FindIndex(GetItems(h), text);
				return;
			}
			if (view is TimeSpanEditor) {
				((TimeSpanEditor)view).ValueText = text;
				return;
			}
			if (view is SeekBarRow) {
				((SeekBarRow)view).ProgressText = text;
				return;
			}
			if (view is TimerView) {
				((TimerView)view).ElapsedText = text;
				return;
			}
			if (view is LabeledField) {
				((LabeledField)view).LabelText = text;
				return;
			}
			if (view is TextBox) {
				((TextBox) view).Text = text;
				return;
			}
			throw new ApplicationException("internal error: tried to set text " + text + " on unrecognized object " + view.ToString());
		}

		/// <summary>
		/// Passes the char sequence and buffer type straight through to SetText for TextView and
		/// TextBox; a null view returns, and any other type throws like the string overload.
		/// </summary>
		public static void SetViewText(View view, Java.Lang.ICharSequence text, TextView.BufferType bufferType) {
			if (view == null) {
				return;
			}
			if (view is TextView) {
				((TextView) view).SetText(text, bufferType);
				return;
			}
			if (view is TextBox) {
				((TextBox) view).SetText(text, bufferType);
				return;
			}
			TextBox e = view as TextBox;
			if (e != null) {
				e.SetText(text, bufferType);
				return;
			}
			throw new ApplicationException("internal error: tried to set text " + text + " on unrecognized object " + view.ToString());
		}

		public static string GetActivityTitle(LocationActivity activity) {
			return activity.Title;
		}

		/// <summary>
		/// Branches are tried in this order, so a view matching several types is read by the first.
		/// An IFormHost yields its selected combo box item's ToString, or an empty string when
		/// nothing is selected. Unlike SetViewText, an unrecognized view is logged and returns an
		/// empty string instead of throwing.
		/// </summary>
		public static string GetViewText(View view) {
			if (view is TextView) {
				return ((TextView) view).Text.ToString();
			}
			if (view is TimePickerView) {
				return ((TimePickerView)view).SelectedTime;
			}
			if (view is MonthYearPicker) {
				return ((MonthYearPicker)view).Selection;
			}
			if (view is TimeSpanEditor) {
				return ((TimeSpanEditor)view).ValueText;
			}
			if (view is SeekBarRow) {
				return ((SeekBarRow)view).ProgressText;
			}
			if (view is IFormHost) {
				object e = GetSelectedItem(((IFormHost)view).GetComboBoxEx());
				if (e != null) {
					return e.ToString();
				}
				return "";
			}
			if (view is SecondaryNuggetLabel) {
				return ((SecondaryNuggetLabel)view).OriginalText;
			}
			if (view is EditText) {
				return ((EditText)view).Text;
			}
			if (view is SearchView) {
				return ((SearchView)view).Query;
			}
			LogError(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(126874) + view);
			return "";
		}

		public static Annotation.StyledTextView CreateViewContext(ActivityBase activity) {
			return new Annotation.StyledTextView(activity);
		}

		/// <summary>
		/// Inflates the layout chosen for the Critical alert level against the content container
		/// with attachToRoot false, so the caller must add it; the as cast gives null if the root
		/// is not a LinkLabel, and the LocationActivity cast throws for other activity types.
		/// </summary>
		public static LinkLabel InflateLinkLabel(ActivityBase activity) {
			return activity.LayoutInflater.Inflate(	PrimaryNuggetLabel.ResourceFromLabelDisplayType(AlertLevel.Critical) ,	((LocationActivity)activity).ContentContainer, false) as LinkLabel;
		}

		/// <summary>
		/// Closes with Result.Canceled; the one-argument FinishActivity below closes with
		/// Result.Ok.
		/// </summary>
		public static void FinishCanceled(LocationActivity activity) {
			ViewHelpers.FinishActivity(activity, Result.Canceled);
		}

		public static void FinishActivity(LocationActivity activity) {
			ViewHelpers.FinishActivity(activity, Result.Ok);
		}

		/// <summary>
		/// Stores the activity's preferences as the application callback, lets an IRefreshable
		/// activity refresh, then sets the result before Finish so the calling activity receives
		/// it. The keyboard is hidden and garbage collection requested only after Finish.
		/// </summary>
		public static void FinishActivity(LocationActivity activity, Result result) {
			ConfiguredApplication.Instance.Callback = activity.Preferences;
			IRefreshable e = activity as IRefreshable;
			if (e != null) {
				e.Refresh();
			}
			activity.SetResult(result);
			activity.Finish();
			View h = activity.CurrentFocus;
			// Without a focused view a new View is created only so its WindowToken can be passed
			// to HideSoftInputFromWindow.
			if (h == null) {
				h = new View(activity);
			}
			((InputMethodManager) activity.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(h.WindowToken, HideSoftInputFlags.None);
			nornedex.General.Forms.ConfiguredApplication.CollectGarbage();
		}

		/// <summary>
		/// A BitmapDrawable that already holds a bitmap returns that bitmap object itself. Anything
		/// else is drawn onto a new ARGB_8888 bitmap of its intrinsic size; drawables reporting no
		/// positive size, such as plain colors, which report -1, get a 1x1 bitmap. Example: a 48x32
		/// drawable gives a 48x32 bitmap.
		/// </summary>
		public static Bitmap DrawableToBitmap(Android.Graphics.Drawables.Drawable drawable) {
			Bitmap e = null;
			Canvas h;
			if (drawable is Android.Graphics.Drawables.BitmapDrawable) {
				var v = ((Android.Graphics.Drawables.BitmapDrawable) drawable);
				if (v.Bitmap != null) {
					return v.Bitmap;
				}
			}
			if (drawable.IntrinsicWidth <= 0 || drawable.IntrinsicHeight <= 0) {
				e = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888);
			} else {
				e = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888); 
			}
			h = new Canvas(e);
			// Bounds must be set before Draw, because a drawable with empty bounds paints nothing;
			// matching the canvas size makes it fill the bitmap, here 0,0 to 48,32.
			drawable.SetBounds(0, 0, h.Width, h.Height);
			drawable.Draw(h);
			return e;
		}

		/// <summary>
		/// usePanel false builds a RadioGroup, true a ContextViewHost, both from the owner form's
		/// context. Only ToggleMode.Off sets horizontal orientation, full width, wrapped height and
		/// a 10-pixel bottom margin; other modes keep whatever orientation and layout parameters
		/// the new view starts with.
		/// </summary>
		public static LinearLayout CreateOrientedLayout(ConfigurableNode node, ToggleMode mode, bool usePanel) {
			LinearLayout e = null;
			if (! usePanel) {
				e = new RadioGroup(node.OwnerForm.Context);
			} else {
				e = new ContextViewHost(node.OwnerForm.Context);
			}
			if (mode == ToggleMode.Off) {
				e.Orientation = Android.Widget.Orientation.Horizontal;
				e.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
				if (e.LayoutParameters is LinearLayout.LayoutParams) {
					((LinearLayout.LayoutParams)e.LayoutParameters).BottomMargin = 10;
				}
			}
			return e;
		}

		/// <summary>
		/// Same keyboard hiding as the end of FinishActivity, using the focused view or a new View
		/// for the window token.
		/// </summary>
		internal static void HideKeyboard(Activity activity) {
			View e = activity.CurrentFocus;
			if (e == null) {
				e = new View(activity);
			}
			((InputMethodManager)activity.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(e.WindowToken, HideSoftInputFlags.None); //hide the soft keyboard if visible
		}

		public static ContextViewHost CreateRadioLayout(ConfigurableNode node) {
			return new ContextViewHost(node.OwnerForm.Context);
		}

		/// <summary>
		/// The orientation string is lowercased and compared with two decoded names; a value
		/// matching neither leaves the LinearLayout default, which is horizontal. Padding is 5
		/// pixels on every side.
		/// </summary>
		public static LinearLayout CreateLinearLayout(LocationActivity activity, string orientation) {
			LinearLayout e = new LinearLayout(activity);
			e.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			string h = orientation.ToLower();
			if (h == StringDecoder.DecodeString(126960)) {
				e.Orientation = Orientation.Vertical;
			} else if (h == StringDecoder.DecodeString(126977)) {
				e.Orientation = Orientation.Horizontal;
			}
			e.SetPadding(5, 5, 5, 5);
			return e;
		}

		/// <summary>
		/// Defaults to vertical.
		/// </summary>
		public static LinearLayout CreateLinearLayout(ConfigurableNode node) {
			return ViewHelpers.CreateLinearLayout(node, Orientation.Vertical);
		}

		/// <summary>
		/// Uses node.Activity as context, whereas CreateOrientedLayout and CreateRadioLayout use
		/// the owner form's context.
		/// </summary>
		public static LinearLayout CreateLinearLayout(ConfigurableNode node, Orientation orientation) {
			LinearLayout e = new LinearLayout(node.Activity) { LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent), Orientation = orientation };
			e.SetPadding(5, 5, 5, 5);
			return e;
		}

		public static PrimaryNuggetLabel CreatePrimaryLabel(ActivityBase activity, string text, AlertLevel level) {
			var e = new PrimaryNuggetLabel(activity, text, level);
			// InitText receives the same text already given to the constructor.
			e.InitText(text);
			return e;
		}

		/// <summary>
		/// Inflates an unattached row, records its id and sets the label. When the row has a combo
		/// box and imageSetId is not -1, the combo is hidden and two TabPageItems are built for two
		/// decoded option names, each given that name's case-insensitive index in the image set's
		/// entries; a selectedValue equal to one name enables that item. With -1 the combo is
		/// instead filled with the same two names and selected by selectedValue. The image click
		/// handler is attached whenever the image view exists.
		/// </summary>
		public static AnnotationCheckListEntry CreateCheckListEntry(LocationActivity activity, string text, int checkListEntryId, EventHandler imageClick, string selectedValue, int imageSetId, EventHandler modeChanged) {
			var e = activity.LayoutInflater.Inflate(Resource.Layout.popup_annotationchecklistentry, activity.ContentContainer, false) as AnnotationCheckListEntry;
			e.CheckListEntryId = checkListEntryId;
			TextView h = e.FindViewById(Resource.Id.entry_label) as TextView;
			if (h != null) {
				ViewHelpers.SetViewText(h, text);
			}
			ImageView v = e.FindViewById(Resource.Id.entry_imageview) as ImageView;
			ComboBox w = e.FindViewById(Resource.Id.entry_combobox) as ComboBox; 
			if (w != null) {
				if (imageSetId != -1) {
					ViewHelpers.SetViewVisible(w, false);
					EntryList d = ConfiguredApplication.Instance.Store.GetEntries(imageSetId);
					var yesItem = new TabPageItem(activity, e, v, StringDecoder.DecodeString(119913), ConfigEntry.IndexOfNameIgnoreCase(d, StringDecoder.DecodeString(119913)), modeChanged);
					var noItem = new TabPageItem(activity, e, v, StringDecoder.DecodeString(119920), ConfigEntry.IndexOfNameIgnoreCase(d, StringDecoder.DecodeString(119920)), modeChanged);
					e.ImageModeYes = yesItem;
					e.ImageModeNo = noItem;
					// Width 0 lets the weights decide: with WeightSum 1 the label gets 0.7 and
					// each image 0.15, so a 400-pixel row splits into 280, 60 and 60.
					h.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.7f);
					yesItem.Handle.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.15f);
					noItem.Handle.LayoutParameters = new LinearLayout.LayoutParams(0, LinearLayout.LayoutParams.WrapContent, 0.15f);
					((ImageView)yesItem.Handle).SetScaleType(ImageView.ScaleType.FitStart);
					((ImageView)noItem.Handle).SetScaleType(ImageView.ScaleType.FitStart);
					((LinearLayout)e).WeightSum = 1;
					if (string.IsNullOrEmpty(selectedValue) == false) {
						if (selectedValue == StringDecoder.DecodeString(119913)) {
							yesItem.IsEnabled = true;
						}
						if (selectedValue == StringDecoder.DecodeString(119920)) {
							noItem.IsEnabled = true;
						}
					}
				} else {
					ViewHelpers.ClearItems(w);
					ViewHelpers.AddItem(w, StringDecoder.DecodeString(119913));
					ViewHelpers.AddItem(w, StringDecoder.DecodeString(119920));
					ViewHelpers.ConfigureComboBox(w, DrawFlags.Expanded);
					if (string.IsNullOrEmpty(selectedValue) == false) {
						w.SelectedIndex = w.Items.IndexOf(selectedValue);
					}
				}
			}
			if (v != null) {
				v.Click += imageClick;
			}
			return e;
		}

		/// <summary>
		/// Inflates an unattached damage row and records its annotation id; the label view is found
		/// by a numeric resource id. With hideValue true the value view keeps its inflated text,
		/// and the LocationActivity cast throws for other activity types.
		/// </summary>
		public static AnnotationDamageEntry CreateDamageEntry(ActivityBase activity, string label, string value, int annotationId, bool hideValue) {
			var e = activity.LayoutInflater.Inflate(Resource.Layout.popup_annotationdamageentry, ((LocationActivity)activity).ContentContainer, false) as AnnotationDamageEntry;
			e.AnnotationId = annotationId;
			TextView h = e.FindViewById(2131230791) as TextView;
			if (h != null) {
				ViewHelpers.SetViewText(h, label);
			}
			if (hideValue == false) {
				TextView v = e.FindViewById(Resource.Id.entry_value) as TextView;
				if (v != null) {
					ViewHelpers.SetViewText(v, value);
				}
			}
			return e;
		}

	}
}
