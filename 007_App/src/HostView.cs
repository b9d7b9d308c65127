/*
 * An abstract text view on top of StyledTextView that the nugget labels derive from; each subclass
 * supplies RestoreText to put its own text back. The three-argument constructor uses defStyle to
 * choose the font size, the weight and the color. SetMeasuredSize fits either side to the measured
 * text when -1 is passed, adding Layout.DefaultPadding. AnimateToHeight goes through TryApplySize
 * and changes the style weight only while that call reports failure.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Text;
using Android.Views;
using Android.OS;
using Annotation;

namespace App
{
	public abstract class HostView : Annotation.StyledTextView
	{
		private bool isHighlighted;
		
		/// <summary>
		/// Implemented by PrimaryNuggetLabel and SecondaryNuggetLabel, which keep their restore
		/// text in different ways.
		/// </summary>
		protected abstract void RestoreText();
		
		public HostView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public HostView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			// Only 0, 1, 3 and 4 are handled; any other defStyle leaves the styling set by the
			// base constructor unchanged.
			switch (defStyle)
			{
			case 0:
				SetTextSize(ComplexUnitType.Sp, 14f);
				SetTextColor(Resources.GetColor(2130968633));
				break;
			case 1:
				SetTextSize(ComplexUnitType.Sp, 18f);
				SetTypeface(Typeface.DefaultBold, TypefaceStyle.Bold);
				SetTextColor(Resources.GetColor(2130968633));
				break;
			case 3:
				SetTextSize(ComplexUnitType.Sp, 20f);
				SetTypeface(Typeface.DefaultBold, TypefaceStyle.Bold);
				SetTextColor(Resources.GetColor(2130968633));
				break;
			case 4:
				SetTextSize(ComplexUnitType.Sp, 16f);
				SetTypeface(Typeface.DefaultBold, TypefaceStyle.Bold);
				// This case alone uses a fixed black instead of the color resource.
				SetTextColor(Color.Black);
				break;
			}
		}

		public HostView(Context context)
			: base(context)
		{
			// This constructor calls ViewHelpers.ResetView rather than running the style switch.
			ViewHelpers.ResetView(this);
		}

		private static void LogInfo(string message)
		{
			Log.Info(StringDecoder.DecodeString(160039), message);
		}

		/// <summary>
		/// Whether the text was changed by the user; set back after the code sets the text itself.
		/// </summary>
		public bool IsModified { get; set; }

		public bool IsHighlighted
		{
			get
			{
				return isHighlighted;
			}
			set
			{
				isHighlighted = value;
			}
		}

		/// <summary>
		/// Read again on each access, so a change to Layout.DefaultPadding takes effect at the next
		/// SetMeasuredSize.
		/// </summary>
		private int ExtraPadding => App.Layout.DefaultPadding;

		public void SetMeasuredSize(int width, int height)
		{
			int measuredWidth = width;
			int measuredHeight = height;
			// Measures the text the view shows right now, so the text should be set before this
			// call.
			FloatSize metrics = Annotation.TextMeasurer.MeasureTextView(ViewHelpers.PassView(this), this, ViewHelpers.GetViewText(this));
			// -1 means fit to the text: text measuring 100.4 wide with padding 32 gives (int)132.4
			// = 132; any other value is used as given.
			if (measuredWidth == -1)
			{
				measuredWidth = (int)(metrics.Width + ExtraPadding);
			}
			if (measuredHeight == -1)
			{
				measuredHeight = (int)(metrics.Height + ExtraPadding);
			}
			ViewHelpers.SetSize(this, measuredWidth, measuredHeight);
		}

		private bool TryApplySize(int size, bool animate, int step)
		{
			if (this != null)
			{
				// Sets the width to size and keeps the current Height.
				ViewHelpers.SetSize(this, size, Height);
			}
			else
			{
				throw new ApplicationException(StringDecoder.DecodeString(160060));
			}
			return true;
		}

		public void AnimateToHeight(int size)
		{
			// Uses animate false and step 20 by default.
			AnimateToHeight(size, false, 20);
		}

		public void AnimateToHeight(int size, bool animate, int step)
		{
			// Each time TryApplySize returns false, the style weight is lowered by 1 and the size
			// is tried again.
			while (!TryApplySize(size, animate, step))
			{
				Annotation.ItemInfo style = ViewHelpers.GetStyleValue(this);
				ViewHelpers.ApplyStyle(this, style.Label, style.Weight - 1f, style.Style);
			}
		}

		private bool IsSeparator(char character)
		{
			// A linear search of Layout.SeparatorChars; true for any character the array contains.
			if (Array.IndexOf(App.Layout.SeparatorChars, character) != -1)
			{
				return true;
			}
			return false;
		}
	}
}
