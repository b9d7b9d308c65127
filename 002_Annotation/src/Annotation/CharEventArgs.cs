/*
 * Event data for a character event, carrying a Handled flag that starts false and stays so until a
 * receiver sets it.
 */
using System;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Annotation
{
	public class CharEventArgs : EventArgs
	{
		private bool handled;

		public char Character
		{
			get
			{
				return'A';
				}
			}

		public bool Handled
		{
			get
			{
				return this.handled;
				}
			set
			{
				this.handled = value;
				}
			}

		public CharEventArgs( ) 
		{
		}
	}
}
