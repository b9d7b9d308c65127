/*
 * A DatePicker with its own minimum, maximum and format fields, and a Value property that converts
 * between DateTime and the picker's zero-based month. MinDate, MaxDate and CustomFormat only store
 * values here; nothing passes them to the base picker.
 */
using System;

using Android.Content;
using Android.App;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Views.InputMethods;
using Android.Views;
using Android;
using nornedex.Android.UI;


namespace nornedex.Android.UI
{

	public class DateTimePicker : DatePicker
	{

		private DateTime m_minDate;
		private DateTime m_maxDate;
		private string m_customFormat;

		public DateTimePicker(Context context, DateTime minDate, DateTime maxDate) : base(context)
		{
			m_minDate = minDate;
			m_maxDate = maxDate;
		}

		/// <summary>
		/// A picker inflated from XML leaves both limits at the DateTime default value.
		/// </summary>
		public DateTimePicker(Context context, IAttributeSet atts) : base(context, atts)
		{
		}

		public DateTime MaxDate 
		{
			get
			{
				return this.m_maxDate;
			}
			set
			{
				this.m_maxDate = value;
			}
		}

		public DateTime MinDate 
		{
			get
			{
				return this.m_minDate;
			}
			set
			{
				this.m_minDate = value;
			}
		}

		public DateTime Value
		{
			get
			{
				// Adds one to the base month, so a picker Month of 11 becomes DateTime month 12.
				// The time of day is always midnight.
				return new DateTime(this.Year, this.Month + 1, this.DayOfMonth);
			}
			set
			{
				// Any time of day in value is dropped, because only the year, month and day reach
				// the picker.
				this.UpdateDate(value.Year, (value.Month - 1), value.Day); // Android Month is 0 based whereas DateTime is 1 based
			}
		}

		public string CustomFormat
		{
			get
			{
				return this.m_customFormat;
			}
			set
			{
				this.m_customFormat = value;
			}
		}

	}


}
