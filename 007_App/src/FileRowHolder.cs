/*
 * Holds the name, icon, size and date views of one inflated row, so they are looked up once and
 * then filled by either bind method. Bind fills the name and icon for a row without details and
 * hides the size, the date and the date's parent. BindWithDetails fills all four and shows those
 * same three views, so one holder can switch between both forms.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App
{
	public class FileRowHolder : Java.Lang.Object
	{
		public FileRowHolder(TextView textView, ImageView imageView, TextView sizeView, TextView dateView)
		{
			TextView = textView;
			ImageView = imageView;
			SizeView = sizeView;
			DateView = dateView;
		}
		private ImageView m_imageView;
		public ImageView ImageView { get { return m_imageView; } private set { m_imageView = value; } }
		private TextView m_textView;
		public TextView TextView { get { return m_textView; } private set { m_textView = value; } }
		private TextView m_sizeView;
		public TextView SizeView { get { return m_sizeView; } private set { m_sizeView = value; } }
		private TextView m_dateView;
		public TextView DateView { get { return m_dateView; } private set { m_dateView = value; } }
		public void Bind(string name, int iconResourceId)
		{
			TextView.Text = name;
			ImageView.SetImageResource(iconResourceId);
			ViewHelpers.SetViewVisible(SizeView, false);
			ViewHelpers.SetViewVisible(DateView, false);
			// Hiding the date's parent hides its whole container, not just the text; the cast
			// requires that parent to be a View.
			ViewHelpers.SetViewVisible((View)DateView.Parent, false);
		}
		public void BindWithDetails(string name, int iconResourceId, string sizeText, string dateText)
		{
			TextView.Text = name;
			ImageView.SetImageResource(iconResourceId);
			SizeView.Text = sizeText;
			DateView.Text = dateText;
			ViewHelpers.SetViewVisible(SizeView, true);
			ViewHelpers.SetViewVisible(DateView, true);
			ViewHelpers.SetViewVisible((View)DateView.Parent, true);
		}
	}
}
