/*
 * Event arguments that carry an Android binder through a settable property.
 */
namespace App
{
	using System;

	public class ServiceConnectedEventArgs : System.EventArgs
	{

		private global::Android.OS.IBinder binder;

		public ServiceConnectedEventArgs() : base() { }

		public global::Android.OS.IBinder Binder
		{
			get
			{
				return binder;
			}
			set
			{
				binder = value;
			}
		}
	}
}
