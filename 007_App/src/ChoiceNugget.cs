/*
 * Shows a scored checklist question as a radio group and keeps its chosen value, score, follow-up
 * lists and comment box in step. A choice comes in three ways: a radio click (OnRadioChecked), XML
 * loading (SetValue) or Validate. Each runs roughly the same sequence: background colour,
 * follow-up collections, score, menu. The score is written to SavedValue, and changes to it, to
 * Points and to the checked counts of the two follow-up lists are reported to the PageLayout that
 * owns the parent FormSection. BuildXml writes the state back, and CreateReport checks that a Fail
 * or Partial answer has the detail it needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Android.Views;
using Android.Widget;
using nornedex.Android.UI;
using nornedex.General.Forms;
using Storage;

namespace App
{
	public class ChoiceNugget : RadioGroupPreference, IReportSource, IValidatable
	{
		public ChoiceNugget(ControlNode node, System.Xml.XmlElement element) :
			base(node, element, ToggleMode.Off)
		{
			// The base title is captured before any score text is appended, so UpdateTitle and
			// CreateError can rebuild from it each time.
			this.baseTitle = ViewHelpers.GetViewText(this.PrefixView);
			this.RefreshLayout();
			// The boolean attribute decides what is passed to AddItems as its second argument: -1
			// when it is set, NotApplicableId otherwise.
			int num = this.GetBoolAttribute(StringDecoder.DecodeString(132547), false) ? -1 : ChoiceNugget.NotApplicableId;
			this.AddItems(ChoiceNugget.ChoiceEntries, num);
			this.RefreshLayout();
			// The handler is attached after the items exist, so building the list raises no click
			// updates.
			this.itemList.Clicked = new EventHandler(this.OnRadioChecked);
			this.UpdateCollections();
			((TextView)this.PrefixView).Text = this.baseTitle + StringDecoder.DecodeString(132562) + this.Points.ToString();
			// Not forced, so when the value goes from -1 to -1 nothing is written and no change is
			// reported; this call mainly rewrites the title.
			this.UpdateScore(false, false);
			this.infoLabel = ViewHelpers.CreateSecondaryLabel(this, AlertLevel.Info);
			// The info label is created up front but starts hidden.
			ViewHelpers.SetViewVisible(this.infoLabel, false);
		}

		private static int EntryListId = 100;

		private static int NotApplicableId = 387;

		private static int FailId = 385;

		private static int PartialId = 386;

		private static int PassId = 384;

		/// <summary>
		/// Read once from the configured store when the type is first used, and shared by every
		/// instance.
		/// </summary>
		private static readonly EntryList ChoiceEntries = ConfiguredApplication.Instance.Store.GetEntries(ChoiceNugget.EntryListId);

		private TextBoxItem partialItems;

		private AnnotationCell annotations;

		private TextBox commentBox;

		private string baseTitle;

		/// <summary>
		/// Backing value for Points; changes go through the setter so the page layout is notified.
		/// </summary>
		private int points;

		/// <summary>
		/// Baseline checked counts, used by NotifyCountsChanged to report deltas rather than
		/// totals.
		/// </summary>
		private int annotationCount;

		private int partialItemCount;

		private SecondaryNuggetLabel infoLabel;

		public SecondaryNuggetLabel InfoLabel =>
			this.infoLabel;

		/// <summary>
		/// Reacts only when the clicked item differs from the current RequestedValue. It then runs
		/// the full update with force and rebind, so the page is always told and the view redrawn.
		/// </summary>
		protected void OnRadioChecked(object sender, EventArgs e)
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(131177));
			RadioButton radioButton = (RadioButton)sender;
			int num = this.IndexOfView(radioButton);
			if (num != this.RequestedValue)
			{
				this.RequestedValue = num;
				this.UpdateBackground();
				this.UpdateCollections();
				this.UpdateScore(true, true);
				this.UpdateMenu();
			}
		}

		private object GetViewTag(View view)
		{
			if (this.tags != null)
			{
				// Looks up the item id stored as a tag on each radio button; returns null when no
				// tag table exists.
				return this.tags[view];
			}
			return null;
		}

		private int ItemListId =>
			this.GetIntAttribute(StringDecoder.DecodeString(131232), -1);

		private int AnnotationListId =>
			this.GetIntAttribute(StringDecoder.DecodeString(131251), -1);

		private void ClearCollection(ViewItemCollection collection)
		{
			if (collection != null)
			{
				// Empties the collection but keeps the object, so UpdateCollections sees Count ==
				// 0 and builds a fresh one the next time it is needed.
				collection.ClearAll();
			}
		}

		/// <summary>
		/// Checks the first radio whose tag equals RequestedValue and stops. With -1 or an unknown
		/// id, no button is changed.
		/// </summary>
		private void CheckRequestedItem()
		{
			IEnumerator enumerator = this.itemList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RadioButton radioButton = (RadioButton)enumerator.Current;
					if ((int)this.GetViewTag(radioButton) == this.RequestedValue)
					{
						radioButton.Checked = true;
						return;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Loading order matters. UpdateCollections must create the follow-up lists before their
		/// XML is loaded into them. SetComment must come after UpdateCollections, because that call
		/// removes any comment box.
		/// </summary>
		public override void SetValue(XmlElement element)
		{
			string attribute = element.GetAttribute(StringDecoder.DecodeString(3100));
			ViewHelpers.LogInfo(StringDecoder.DecodeString(101445) + attribute);
			this.RequestedValue = -1;
			// An empty attribute leaves the value at -1 (nothing chosen). Convert.ToInt32 throws
			// FormatException on non-numeric text.
			if (attribute != "")
			{
				this.RequestedValue = Convert.ToInt32(attribute);
			}
			this.CheckRequestedItem();
			this.UpdateBackground();
			this.UpdateCollections();
			if (this.annotations != null)
			{
				this.annotations.LoadFromXml(element.SelectNodes(StringDecoder.DecodeString(131272)));
			}
			if (this.partialItems != null)
			{
				this.partialItems.LoadFromXml(element.SelectNodes(StringDecoder.DecodeString(131289)));
			}
			this.SetComment(element.GetAttribute(StringDecoder.DecodeString(131306)));
			this.UpdateScore(false, false);
			this.UpdateMenu();
			// Resets the count baselines to the loaded state without notifying, so later deltas
			// reflect only user edits.
			this.CountChecked();
		}

		/// <summary>
		/// Counts the checked editors in each present list. A missing list leaves its count at 0.
		/// </summary>
		private void CountChecked()
		{
			this.partialItemCount = 0;
			this.annotationCount = 0;
			if (this.annotations != null)
			{
				using (IEnumerator<ValueEditor2> enumerator = this.annotations.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						if (enumerator.Current.IsChecked)
						{
							this.annotationCount++;
						}
					}
				}
			}
			if (this.partialItems != null)
			{
				using (IEnumerator<ValueEditor2> enumerator2 = this.partialItems.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						if (enumerator2.Current.IsChecked)
						{
							this.partialItemCount++;
						}
					}
				}
			}
		}

		private void SetComment(string text)
		{
			this.SetComment(text, false);
		}

		/// <summary>
		/// A non-empty text, or force, creates a fresh comment box. Otherwise any existing box is
		/// detached and dropped.
		/// </summary>
		private void SetComment(string text, bool force)
		{
			if ((!string.IsNullOrEmpty(text)) | force)
			{
				this.commentBox = ViewHelpers.InflateTextBox(this.OwnerForm.Host);
				((TextView)this.commentBox).Text = text;
				ViewHelpers.SetSize((View)this.commentBox, 2 * App.Layout.ColumnWidth, this.commentBox.Height * 3);
				ViewHelpers.ApplyMinLines(this.commentBox, -1);
			}
			else if (this.commentBox != null)
			{
				ViewHelpers.RemoveFromParent(this.commentBox);
				this.commentBox = null;
			}
		}

		/// <summary>
		/// Returns the tag of the first checked radio as text, or null when none is checked.
		/// </summary>
		public override string GetValue()
		{
			IEnumerator enumerator = this.itemList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					RadioButton radioButton = (RadioButton)enumerator.Current;
					if (radioButton.Checked)
					{
						return this.GetViewTag(radioButton).ToString();
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Adds Points to the base element. The comment is written only when its box exists and
		/// holds text, and each follow-up list is written only if present.
		/// </summary>
		public override XmlElement BuildXml(XmlDocument document)
		{
			XmlElement xmlElement = base.BuildXml(document);
			xmlElement.SetAttribute(StringDecoder.DecodeString(131333), this.Points.ToString());
			if (this.commentBox != null)
			{
				string text = ViewHelpers.GetViewText(this.commentBox);
				if (!string.IsNullOrEmpty(text))
				{
					xmlElement.SetAttribute(StringDecoder.DecodeString(131306), text);
				}
			}
			if (this.annotations != null)
			{
				this.annotations.SaveToXml(document, xmlElement, StringDecoder.DecodeString(131272));
			}
			if (this.partialItems != null)
			{
				this.partialItems.SaveToXml(document, xmlElement, StringDecoder.DecodeString(131289));
			}
			return xmlElement;
		}

		/// <summary>
		/// Writes SavedValue only when it differs or force is set, and returns whether it wrote.
		/// The page layout is not notified when the old value was -1 (unset), unless forced, so a
		/// first score is not reported as a change.
		/// </summary>
		private bool SetSavedValue(int value, bool force)
		{
			if (!(this.SavedValue == value) | force)
			{
				int oldValue = this.SavedValue;
				this.SavedValue = value;
				PageLayout pageLayout = (PageLayout)((FormSection)this.parent).Parent;
				if (!(oldValue == -1) | force)
				{
					pageLayout.NotifyChanged(this, oldValue, this.points);
				}
				return true;
			}
			return false;
		}

		private int Index =>
			this.SavedValue;

		private int MaxPoints =>
			this.GetIntAttribute(StringDecoder.DecodeString(67932), 0);

		/// <summary>
		/// Rebuilds the prefix text from baseTitle. With nothing chosen it appends Points. With a
		/// chosen value other than NotApplicableId it appends SavedValue and Points, e.g. 3 and 5
		/// with a separator between. With NotApplicableId it appends a fixed suffix.
		/// </summary>
		private void UpdateTitle(bool rebind)
		{
			((TextView)this.PrefixView).Text = this.baseTitle + StringDecoder.DecodeString(5396);
			if (this.RequestedValue == -1)
			{
				TextView textView = (TextView)this.PrefixView;
				textView.Text = textView.Text + StringDecoder.DecodeString(131350) + this.Points.ToString();
			}
			else if (this.RequestedValue != ChoiceNugget.NotApplicableId)
			{
				TextView textView2 = (TextView)this.PrefixView;
				textView2.Text = textView2.Text + this.SavedValue.ToString() + StringDecoder.DecodeString(3961) + this.Points.ToString();
			}
			else
			{
				((TextView)this.PrefixView).Text += StringDecoder.DecodeString(4827);
			}
			if (rebind)
			{
				this.Rebind(this);
			}
		}

		public int Points
		{
			get
			{
				return this.points;
			}
			set
			{
				// Notifies only on a real change, passing the current SavedValue together with the
				// previous points.
				if (this.points != value)
				{
					int oldPoints = this.points;
					this.points = value;
					((PageLayout)((FormSection)this.parent).Parent).NotifyChanged(this, this.SavedValue, oldPoints);
				}
			}
		}

		/// <summary>
		/// Any comment box is always discarded first. PartialId keeps only the partial-item list,
		/// FailId keeps both lists, and every other value clears both. A list is rebuilt only when
		/// it is missing or empty, so checked entries survive a repeated choice.
		/// </summary>
		private void UpdateCollections()
		{
			ViewHelpers.LogInfo(StringDecoder.DecodeString(131355) + this.RequestedValue);
			if (this.commentBox != null)
			{
				ViewHelpers.RemoveFromParent(this.commentBox);
				this.commentBox = null;
			}
			if (this.RequestedValue == ChoiceNugget.PartialId)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(131418));
				this.ClearCollection(this.annotations);
				if (this.partialItems == null || this.partialItems.Count == 0)
				{
					this.partialItems = new TextBoxItem(this.ItemListId, true, this.EditableItems, new EventHandler(this.OnItemsCheckedChanged), this);
					this.partialItems.Changed += new EventHandler(this.OnCollectionChanged);
				}
			}
			else if (this.RequestedValue == ChoiceNugget.FailId)
			{
				ViewHelpers.LogInfo(StringDecoder.DecodeString(131453));
				if (this.partialItems == null || this.partialItems.Count == 0)
				{
					this.partialItems = new TextBoxItem(this.ItemListId, true, this.EditableItems, new EventHandler(this.OnItemsCheckedChanged), this);
					this.partialItems.Changed += new EventHandler(this.OnCollectionChanged);
				}
				if (this.annotations == null || this.annotations.Count == 0)
				{
					this.annotations = new AnnotationCell(this.AnnotationListId, true, this);
					this.annotations.Changed += new EventHandler(this.OnCollectionChanged);
				}
			}
			else
			{
				this.ClearCollection(this.annotations);
				this.ClearCollection(this.partialItems);
			}
			// Points is the maximum for every choice except NotApplicableId, which scores 0.
			this.Points = ((this.RequestedValue != ChoiceNugget.NotApplicableId) ? this.MaxPoints : 0);
			this.NotifyCountsChanged();
		}

		/// <summary>
		/// Derives the score from the choice. PassId gives MaxPoints. NotApplicableId and FailId
		/// give 0. PartialId gives MaxPoints minus the checked partial items, floored at 0: with
		/// MaxPoints 5, two checked gives 3 and seven checked gives 0. -1 stays -1, and any other
		/// value scores 0.
		/// </summary>
		private bool UpdateScore(bool force, bool rebind)
		{
			int num = 0;
			if (this.RequestedValue == ChoiceNugget.PassId)
			{
				num = this.MaxPoints;
			}
			else if (this.RequestedValue == ChoiceNugget.NotApplicableId || this.RequestedValue == ChoiceNugget.FailId)
			{
				num = 0;
			}
			else if (this.RequestedValue == ChoiceNugget.PartialId)
			{
				num = this.MaxPoints;
				if (num > 0 && this.partialItems != null)
				{
					num -= this.partialItems.CheckedCount;
					if (num < 0)
					{
						num = 0;
					}
				}
			}
			else if (this.RequestedValue == -1)
			{
				num = -1;
			}
			bool flag = this.SetSavedValue(num, force);
			this.UpdateTitle(rebind);
			return flag;
		}

		/// <summary>
		/// Reports only changes since the last baseline, flagging false for partial items and true
		/// for annotations, then stores the new counts as the baseline.
		/// </summary>
		public void NotifyCountsChanged()
		{
			PageLayout pageLayout = (PageLayout)((FormSection)this.parent).Parent;
			if (this.partialItems != null)
			{
				int checkedCount = this.partialItems.CheckedCount;
				if (checkedCount != this.partialItemCount)
				{
					pageLayout.NotifyChanged(this, this.partialItemCount, checkedCount, false);
				}
				this.partialItemCount = checkedCount;
			}
			if (this.annotations != null)
			{
				int checkedCount = this.annotations.CheckedCount;
				if (checkedCount != this.annotationCount)
				{
					pageLayout.NotifyChanged(this, this.annotationCount, checkedCount, true);
				}
				this.annotationCount = checkedCount;
			}
		}

		/// <summary>
		/// The menu entry exists only while PassId is chosen. It is added once if absent and
		/// removed otherwise, so repeated calls never duplicate it.
		/// </summary>
		private void UpdateMenu()
		{
			ViewHolder viewHolder = ViewHelpers.ResolveResult(this.PrefixView);
			if (viewHolder != null)
			{
				int num = viewHolder.IndexOfItem(StringDecoder.DecodeString(131488));
				if (this.RequestedValue == ChoiceNugget.PassId)
				{
					if (num == -1)
					{
						viewHolder.AddItem(StringDecoder.DecodeString(131488), new EventHandler(this.OnAddCommentClicked));
					}
				}
				else if (num != -1)
				{
					viewHolder.Items.RemoveAt(num);
				}
			}
		}

		/// <summary>
		/// Forces an empty comment box, redraws so it is laid out, focuses it, and disables the
		/// menu item so a second box cannot be requested.
		/// </summary>
		private void OnAddCommentClicked(object sender, EventArgs e)
		{
			this.SetComment("", true);
			this.Rebind(this);
			this.commentBox.Focus();
			((MenuItem)sender).Enabled = false;
		}

		private void OnCollectionChanged(object sender, EventArgs e)
		{
			this.Rebind(this);
		}

		private void OnItemsCheckedChanged(object sender, EventArgs e)
		{
			this.UpdateScore(false, true);
		}

		private static Android.Graphics.Color MakeColor(int alpha, float lightness)
		{
			return new Android.Graphics.Color(Convert.ToInt32(lightness * 255f), Convert.ToInt32(lightness * 255f), Convert.ToInt32(lightness * 255f), alpha);
		}

		private static Android.Graphics.Color MakeColor(int alpha, int red, int green, int blue)
		{
			return new Android.Graphics.Color(red, green, blue, alpha);
		}

		/// <summary>
		/// HSL to RGB. Out-of-range inputs fall back to midpoints. num and num2 are the largest and
		/// smallest channel values, num4 is the middle channel interpolated within the 60-degree
		/// sector num3, and the switch picks the channel order for that sector. Example: hue 120,
		/// saturation 1, lightness 0.5 gives num 1, num2 0 and sector 2; hue becomes 0, so num4 is
		/// 0, and the result is (0,255,0).
		/// </summary>
		public static Android.Graphics.Color AdjustColor(int alpha, float hue, float saturation, float lightness)
		{
			if (0 > alpha || 255 < alpha)
			{
				alpha = 127;
			}
			if (0f > hue || 360f < hue)
			{
				hue = 180f;
			}
			if (0f > saturation || 1f < saturation)
			{
				saturation = 0.5f;
			}
			if (0f > lightness || 1f < lightness)
			{
				lightness = 0.5f;
			}
			if (0f == saturation)
			{
				return ChoiceNugget.MakeColor(alpha, lightness);
			}
			float num;
			float num2;
			if (0.5 < lightness)
			{
				num = lightness - lightness * saturation + saturation;
				num2 = lightness + lightness * saturation - saturation;
			}
			else
			{
				num = lightness + lightness * saturation;
				num2 = lightness - lightness * saturation;
			}
			int num3 = (int)Math.Floor((double)(hue / 60f));
			// Hues of 300 or more are shifted negative so sector 5 interpolates correctly. For
			// 330: hue/60 is -0.5, the sector is odd, num4 = num2 + 0.5(num-num2), giving
			// (255,0,128).
			if (300f <= hue)
			{
				hue -= 360f;
			}
			hue /= 60f;
			hue -= 2f * (float)Math.Floor((double)(((num3 + 1) % 6f) / 2f));
			float num4;
			if (num3 % 2 == 0)
			{
				num4 = hue * (num - num2) + num2;
			}
			else
			{
				num4 = num2 - hue * (num - num2);
			}
			int num5 = Convert.ToInt32(num * 255f);
			int num6 = Convert.ToInt32(num4 * 255f);
			int num7 = Convert.ToInt32(num2 * 255f);
			switch (num3)
			{
			case 1:
				return ChoiceNugget.MakeColor(alpha, num6, num5, num7);
			case 2:
				return ChoiceNugget.MakeColor(alpha, num7, num5, num6);
			case 3:
				return ChoiceNugget.MakeColor(alpha, num7, num6, num5);
			case 4:
				return ChoiceNugget.MakeColor(alpha, num6, num7, num5);
			case 5:
				return ChoiceNugget.MakeColor(alpha, num5, num7, num6);
			default:
				return ChoiceNugget.MakeColor(alpha, num5, num6, num7);
			}
		}

		/// <summary>
		/// Keeps hue, saturation and alpha but fixes lightness at 0.9. Pure green becomes num 1 and
		/// num2 0.8, that is (204,255,204).
		/// </summary>
		private Android.Graphics.Color Lighten(Android.Graphics.Color color)
		{
			float lightness = 0.9f;
			float saturation = color.GetSaturation();
			float hue = color.GetHue();
			return ChoiceNugget.AdjustColor(color.A, hue, saturation, lightness);
		}

		private void UpdateBackground()
		{
			Android.Graphics.Color color = ViewHelpers.GetAccentColorFromHost(this.Context);
			if (this.RequestedValue == ChoiceNugget.PassId)
			{
				color = this.Lighten(Android.Graphics.Color.Green);
			}
			else if (this.RequestedValue == ChoiceNugget.PartialId)
			{
				color = this.Lighten(Android.Graphics.Color.Orange);
			}
			else if (this.RequestedValue == ChoiceNugget.FailId)
			{
				color = this.Lighten(Android.Graphics.Color.Red);
			}
			// Choices other than PassId, PartialId and FailId keep the host accent colour.
			ViewHelpers.SetBackgroundColorIfEmpty(this.MainView, color);
		}

		private bool EditableItems
		{
			get
			{
				return this.GetBoolAttribute(StringDecoder.DecodeString(131517), false);
			}
		}

		/// <summary>
		/// Fail needs at least one checked annotation, and Partial needs at least one checked
		/// partial item. Those then go through CheckAnnotations, and every other choice returns
		/// null.
		/// </summary>
		public TextPair CreateReport()
		{
			TextPair result = null;
			if (this.RequestedValue == ChoiceNugget.FailId)
			{
				if (this.annotations == null || this.annotations.CheckedCount == 0)
				{
					return this.CreateError(StringDecoder.DecodeString(131554));
				}
				result = this.CheckAnnotations(this.annotations);
			}
			else if (this.RequestedValue == ChoiceNugget.PartialId)
			{
				if (this.partialItems == null || this.partialItems.CheckedCount == 0)
				{
					return this.CreateError(StringDecoder.DecodeString(131774));
				}
				result = this.CheckAnnotations(this.partialItems);
			}
			return result;
		}

		/// <summary>
		/// The per-item checks run only when the configuration flag is set. The first checked
		/// editor that lacks secondary text, has no selected item or has an empty child value
		/// returns an error; null means no error.
		/// </summary>
		private TextPair CheckAnnotations(ViewItemCollection collection)
		{
			if (((XmlDocumentActivity)this.Activity).HandlerContext.Configuration.IsFlagSet(StringDecoder.DecodeString(131059)))
			{
				using (IEnumerator<ValueEditor2> enumerator = collection.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ValueEditor2 editor = enumerator.Current;
						if (editor.IsChecked)
						{
							if (!editor.HasSecondaryText)
							{
								return this.CreateError(StringDecoder.DecodeString(131994));
							}
							if (editor.SelectedItemId == -1)
							{
								return this.CreateError(StringDecoder.DecodeString(132200));
							}
							if (editor.ChildViews != null && editor.ChildViews.Count > 0)
							{
								using (Dictionary<string, View>.Enumerator enumerator2 = editor.ChildViews.GetEnumerator())
								{
									while (enumerator2.MoveNext())
									{
										KeyValuePair<string, View> keyValuePair = enumerator2.Current;
										string text = editor.GetViewValue(keyValuePair.Value);
										if (string.IsNullOrEmpty(text) || text == StringDecoder.DecodeString(2701))
										{
											return this.CreateError(StringDecoder.DecodeString(132422));
										}
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Appends a separator and baseTitle so the message names the question. An empty message
		/// gives null.
		/// </summary>
		private TextPair CreateError(string message)
		{
			if (!string.IsNullOrEmpty(message))
			{
				TextPair result = new TextPair
				{
					Name = message
				};
				TextPair report = result;
				report.Name = report.Name + StringDecoder.DecodeString(59) + this.baseTitle;
				return result;
			}
			return null;
		}

		public override void LayoutItem(int left, int width)
		{
			this.itemList.ArrangeControls(width, 3);
			int num = this.itemList.LastBottom + App.Layout.Spacing;
			// When a comment box is present, it is placed under the radio list and the method
			// returns early, so the follow-up lists are not laid out.
			if (this.commentBox != null)
			{
				ViewHelpers.ConfigureTab((View)this.commentBox, this.MainView);
				ViewHelpers.SetPosition((View)this.commentBox, 0, num);
				ViewHelpers.SetSize((View)this.commentBox, width - 2 * App.Layout.Margin, this.commentBox.Height);
				return;
			}
			if (this.annotations != null)
			{
				// Each ApplyView returns the next vertical position, which stacks the partial
				// items below the annotations.
				num = this.annotations.ApplyView(this.MainView, num, width);
			}
			if (this.partialItems != null)
			{
				num = this.partialItems.ApplyView(this.MainView, num, width);
			}
		}

		/// <summary>
		/// Forces the PassId choice through the same sequence as a click. The score is forced, so
		/// SetSavedValue always writes and reports, and this always returns true.
		/// </summary>
		public bool Validate()
		{
			this.RequestedValue = ChoiceNugget.PassId;
			this.CheckRequestedItem();
			this.UpdateBackground();
			this.UpdateCollections();
			this.UpdateMenu();
			return this.UpdateScore(true, false);
		}
	}
}
