/*
 * Runs a reminder timer in an Android service. Each tick checks the number of pending items in the
 * application store and, once a configured delay since a stored start time has passed, posts a
 * notification showing that count. The timing values and reminder texts come from one element of
 * the configuration document, which is read again on every tick. The same service also acts as a
 * location listener. A client that binds through BindingConnection receives a ServiceBinder, which
 * starts location updates that the service passes on through its four events.
 */
using App;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using System;
using System.Xml;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Locations;
using Android.Nfc;
using Android.Provider;
using App.Configuration;

namespace App
{
    [Service(Exported = true)]
    public class ReminderService : Android.App.Service, ILocationListener
    {
        /// <summary>
        /// Holds the binder most recently returned by OnBind; each bind replaces it with a new
        /// ServiceBinder.
        /// </summary>
        private IBinder binder;
        /// <summary>
        /// Created once and rescheduled at the end of most ticks, so its period can change from one
        /// tick to the next.
        /// </summary>
        private System.Threading.Timer reminderTimer;
        /// <summary>
        /// Fixed at 2, so each reminder replaces the earlier notification instead of adding another
        /// one.
        /// </summary>
        private int notificationId;

        public ReminderService()
        {
            // Empty handlers let the listener callbacks raise these events without a null check
            // when no client has subscribed.
            LocationChanged = delegate { };
            ProviderDisabled = delegate { };
            ProviderEnabled = delegate { };
            StatusChanged = delegate { };
            notificationId = 2;
        }
        public event EventHandler<LocationChangedEventArgs> LocationChanged;
        public event EventHandler<ProviderDisabledEventArgs> ProviderDisabled;
        public event EventHandler<ProviderEnabledEventArgs> ProviderEnabled;
        public event EventHandler<StatusChangedEventArgs> StatusChanged;
        public override void OnCreate()
        {
            base.OnCreate();

            // OnCreate runs whether the service is started or bound, so the reminder timer runs in
            // either case.
            StartReminderTimer();
        }

        void StartReminderTimer()
        {
            // The null check stops a second timer from being created; if the configuration element
            // is missing, no timer exists and no reminders are posted.
            if (this.reminderTimer == null)
            {
                var seDevice = ConfiguredApplication.Instance.ConfigDocument.Root.SelectSingleNode(StringDecoder.DecodeString(108937)) as System.Xml.XmlElement;
                if (seDevice != null)
                {
                    this.reminderTimer = new System.Threading.Timer(new System.Threading.TimerCallback(OnReminderTimer));


                    int dueTime = XmlHelper.GetIntAttribute(seDevice, StringDecoder.DecodeString(108972), 60);

                    int interval = XmlHelper.GetIntAttribute(seDevice, StringDecoder.DecodeString(109005), 60);

                    // The attributes are in seconds and the timer takes milliseconds; with both
                    // defaults the first tick comes after 60000 ms and the rest every 60000 ms.
                    this.reminderTimer.Change(dueTime * 1000, interval * 1000);
                }
            }
        }

        void OnReminderTimer(object state)
        {
            // Timer callbacks run on a thread-pool thread, and the configuration is looked up
            // again here so each tick uses the values present at that moment.
            var seDevice = ConfiguredApplication.Instance.ConfigDocument.Root.SelectSingleNode(StringDecoder.DecodeString(108937)) as System.Xml.XmlElement;
            if (seDevice != null)
            {
                int pendingCount = ConfiguredApplication.Instance.Store.GetPendingCount();

                int interval = XmlHelper.GetIntAttribute(seDevice, StringDecoder.DecodeString(109005), 60);

                // With nothing pending, the tick only restores the normal interval, which also
                // undoes a longer interval set after an earlier notification.
                if (pendingCount == 0)
                {
                    this.reminderTimer.Change(interval * 1000, interval * 1000);
                    return;
                }

                string SecondsAsDateTimeInternal = ConfiguredApplication.Instance.Store.GetValue(ConfiguredApplication.AppName);

                // The first tick that sees pending items only records the current time as the
                // start of the reminder delays; the timer keeps its earlier period, so the next
                // tick measures against that stored time.
                if (string.IsNullOrEmpty(SecondsAsDateTimeInternal))
                {
                    ConfiguredApplication.Instance.Store.SetValue(ConfiguredApplication.AppName, TimeHelper.formatDateTimeExacterCanon(System.DateTime.Now));

                    return;
                }
                DateTime storedTime = Misc.ParseDate(SecondsAsDateTimeInternal);

                string title = ConfiguredApplication.Instance.LocalizedTitle
                 + StringDecoder.DecodeString(8908)
                + XmlHelper.ReadAttribute(seDevice, StringDecoder.DecodeString(109030), StringDecoder.DecodeString(109051));


                XmlNodeList reminders = seDevice.SelectNodes(StringDecoder.DecodeString(109076));

                // Walks the reminder elements from last to first and acts only on the first one
                // whose delay has passed. Example: with elements of 3600 and 86400 seconds in that
                // order and a stored time two hours old, 86400 is checked first and is not due,
                // then 3600 is due and posts the notification.
                for (int i = 0; i < reminders.Count; i++)
                {
                    var index = reminders.Count - 1 - i;
                    var reminder = reminders[index] as XmlElement;
                    int seconds = XmlHelper.GetIntAttribute(reminder, StringDecoder.DecodeString(109087), -1);

                    if (seconds > 0)
                    {

                        if (
                            storedTime.AddSeconds(seconds) < System.DateTime.Now
                            )
                        {
                            string template = XmlHelper.ReadAttribute(reminder, StringDecoder.DecodeString(109102), "");
                            // An empty text ends the search without a notification, so the normal
                            // interval is kept.
                            if (string.IsNullOrEmpty(template))
                                break;
                            // The template gets the pending count as argument 0, so "{0} open"
                            // with 5 pending becomes "5 open".
                            var message = string.Format(template, pendingCount);

                            try
                            {
                                var notMgr = this.GetSystemService(StringDecoder.DecodeString(109125)) as NotificationManager;
                                if (notMgr != null)
                                {
                                    var xmyNotication = new Notification(2131099771, title);

                                    // All defaults turns on the platform's sound, vibration and
                                    // lights; AutoCancel removes the notification when the user
                                    // taps it.
                                    xmyNotication.Defaults |= Android.App.NotificationDefaults.All;

                                    xmyNotication.Flags |= Android.App.NotificationFlags.AutoCancel;

                                    // An empty Intent with request code 0 gives the notification a
                                    // content intent that names no component.
                                    var pendingIntent = PendingIntent.GetActivity(this, 0, new Intent(), 0);

                                    xmyNotication.ContentIntent = pendingIntent;

                                    xmyNotication.SetLatestEventInfo(this, title, message, pendingIntent);

                                    notMgr.Notify(this.notificationId, xmyNotication);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while posting is only logged, so the tick still goes
                                // on to pick the interval and reschedule.
                                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(109150) + ex.ToString());
                            }

                            // After a notification, the next check waits for this separate
                            // interval, 600 seconds by default.
                            interval = XmlHelper.GetIntAttribute(seDevice, StringDecoder.DecodeString(109199), 600);
                            break;
                        }
                    }
                }

                // Also reached when no reminder was due, in which case the normal interval read
                // above is used.
                this.reminderTimer.Change(interval * 1000, interval * 1000);
            }
        }
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Sticky asks Android to recreate the service after it is killed, and the timer then
            // starts again through OnCreate.
            return StartCommandResult.Sticky;
        }
        public override IBinder OnBind(Intent intent)
        {
            // The binder carries a reference to this service so a client in the same process can
            // call it directly.
            this.binder = new ServiceBinder(this);
            return this.binder;
        }
        /// <summary>
        /// Builds a Criteria with no accuracy or power requirement. It is called once a client
        /// connects.
        /// It then listens to the best provider that meets the criteria; the provider's fixes and
        /// status reach the clients through the events.
        /// </summary>
        public void ConfigureCriteria()
        {
            Criteria xc = new Criteria();
            xc.Accuracy = Accuracy.NoRequirement;
            xc.PowerRequirement = Power.NoRequirement;
            LocationManager manager = (LocationManager)GetSystemService(LocationService);
            // Zero minimum time and distance ask for every update the provider delivers, and
            // passing true limits the choice to enabled providers.
            manager.RequestLocationUpdates(manager.GetBestProvider(xc, true), 0, 0, this);
        }

        public void OnLocationChanged(Location location)
        {
            // Passes the platform callback on to the subscribers of the matching event; the other
            // three listener methods work the same way.
            LocationChanged(this, new LocationChangedEventArgs(location));
        }

        public void OnProviderDisabled(string provider)
        {
            ProviderDisabled(this, new ProviderDisabledEventArgs(provider));
        }

        public void OnProviderEnabled(string provider)
        {
            ProviderEnabled(this, new ProviderEnabledEventArgs(provider));
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            StatusChanged(this, new StatusChangedEventArgs(provider, status, extras));
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
    public class ServiceBinder : Android.OS.Binder
    {
        /// <summary>
        /// Set once by the constructor and exposed to the connection through BoundService.
        /// </summary>
        protected ReminderService Service;
        private bool isBound;
        public ServiceBinder(ReminderService service)
        {
            this.Service = service;
        }
        public ReminderService BoundService
        {
            get
            {
                return Service;
            }
        }
        /// <summary>
        /// Set by BindingConnection when the connection comes up or goes down; the binder itself
        /// never changes it.
        /// </summary>
        public bool IsBound
        {
            get
            {
                return isBound;
            }
            set
            {
                isBound = value;
            }
        }
    }

    /// <summary>
    /// Client side of a binding to ReminderService. A non-null binder given to the constructor is
    /// kept; otherwise the field stays null until the service connects.
    /// </summary>
    public class BindingConnection : Java.Lang.Object, IServiceConnection
    {
        protected ServiceBinder ServiceBinder;
        public BindingConnection(ServiceBinder serviceBinder)
        {
            Connected = delegate { };
            if (serviceBinder != null)
            {
                this.ServiceBinder = serviceBinder;
            }
        }

        public event EventHandler<ServiceConnectedEventArgs> Connected;
        public ServiceBinder Binder
        {
            get
            {
                return ServiceBinder;
            }
            set
            {
                ServiceBinder = value;
            }
        }
        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // The cast succeeds only when the service runs in the client's process; otherwise
            // nothing happens and location updates are not started.
            var boundBinder = service as ServiceBinder;
            if (boundBinder != null)
            {
                ServiceBinder = boundBinder;
                ServiceBinder.IsBound = true;
                // Connected is raised before location updates are requested, so handlers can
                // subscribe to the service's location events before the first fix arrives.
                Connected(this, new ServiceConnectedEventArgs { Binder = service });
                boundBinder.BoundService.ConfigureCriteria();
            }
        }
        public void OnServiceDisconnected(ComponentName name)
        {
            this.ServiceBinder.IsBound = false;
        }
    }
}
