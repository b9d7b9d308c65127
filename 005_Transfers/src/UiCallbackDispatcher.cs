/*
 * Carries the context of one sync request between a background transfer and the Android UI: the
 * host, the activities and callbacks to notify, status, priority, config element, expiry, and
 * either a key with a retry count or lists of names and ids. Dispatch posts a message to the
 * primary callback on its activity's UI thread and, when asked, to a secondary callback on a
 * second activity. Callback errors are swallowed and scheduling errors are logged. The status
 * properties group ColumnKind values into failed, pending and completed, and CancelWait
 * unregisters any wait handle stored on the object.
 */
namespace Transfers
{
	using System.Threading;
	using System;
	using System.Xml;
	using System.Collections.ObjectModel;
	using Android.App;

	public class UiCallbackDispatcher
	{
		/// <summary>
		/// Sets only the host: no activity, callback or completion event exists, so Dispatch sends
		/// nothing, CompletionEvent is null and ExpiresAt keeps its construction time.
		/// </summary>
		public UiCallbackDispatcher(TransferKind host) {
			this.host = host;
		} // constructor

        public UiCallbackDispatcher(TransferKind host, Android.App.Activity activity, SyncUpdateHandler successCallback, int priority
            , bool showErrors, XmlElement configElement, string key, int retryCount, int timeoutSeconds) {
            this.host = host;
            this.activity = activity;
            this.successCallback = successCallback;
            this.priority = priority;
            this.showErrors = showErrors;
            this.configElement = configElement;
            // Starts unsignalled; as an AutoResetEvent it releases one waiter per Set.
            completionEvent = new AutoResetEvent(false);
            this.key = key;
            this.retryCount = retryCount;
            // Expiry is local time plus the timeout, so 30 gives a moment 30 seconds after this
            // constructor ran.
            expiresAt = System.DateTime.Now.AddSeconds(timeoutSeconds);
        } // constructor

        /// <summary>
        /// Batch form of the keyed constructor: key and retry count stay at their defaults of null
        /// and 0.
        /// </summary>
        public UiCallbackDispatcher(TransferKind host, Android.App.Activity activity, SyncUpdateHandler successCallback, int priority
            , bool showErrors, XmlElement configElement, Collection<string> names, Collection<int> ids, int timeoutSeconds) {
            this.host = host;
            this.activity = activity;
            this.successCallback = successCallback;
            this.priority = priority;
            this.showErrors = showErrors;
            this.configElement = configElement;
            completionEvent = new AutoResetEvent(false);
            this.names = names;
            this.ids = ids;
            expiresAt = System.DateTime.Now.AddSeconds(timeoutSeconds);
        } // constructor

        public void CancelWait() {
            if (waitHandle != null) {
                // Unregister(null) stops the pooled wait without signalling another handle; the
                // field is not cleared, so WaitHandle still returns the old registration.
                waitHandle.Unregister(null);
            }
        } // CancelWait

        public System.Threading.RegisteredWaitHandle WaitHandle {
            get {
                return waitHandle;
            }
            set {
                waitHandle = value;
            }
        } // WaitHandle

        public TransferKind Host {
            get {
                return host;
            }
            set {
                host = value;
            }
        } // Host

        public SyncUpdateHandler SuccessCallback {
            get {
                return successCallback;
            }
            set {
                successCallback = value;
            }
        } // SuccessCallback

        public Activity Activity {
            get {
                return activity;
            }
            set {
                activity = value;
            }
        } // Activity

        public Android.App.Activity SecondaryActivity {
            get {
                return secondaryActivity;
            }
            set {
                secondaryActivity = value;
            }
        } // SecondaryActivity

        public AutoResetEvent CompletionEvent {
            get {
                return completionEvent;
            }
        } // CompletionEvent

		public ColumnKind Status {
			get {
				return status;
			}
			set {
				status = value;
			}
		} // Status

		public TransferStatistics Kind {
			get {
				return kind;
			}
			set {
				kind = value;
			}
		} // Kind

		public bool HasValidStatus {
			get {
				return TypeCodeChecks.IsTextLikeType(status);
			}
		} // HasValidStatus

		public bool IsFailed {
			get {
				return status == ColumnKind.ConnectionError || status == ColumnKind.GeneralError;
			}
		} // IsFailed

		public bool IsPending {
			get {
                // Server-side errors and access denial are grouped here, apart from the connection
                // and general errors that IsFailed reports.
                return status == ColumnKind.ServerNotRespondingError || status == ColumnKind.ProtocolError || status == ColumnKind.UnknownServerError || status == ColumnKind.AccessDeniedError;
			}
		} // IsPending

		/// <summary>
		/// True once the job has ended: it ran out, was removed, or failed.
		/// </summary>
		public bool IsCompleted {
			// Pending statuses count as completed too, so a job still waiting on the server reads
			// as ended.
			get {
				return status == ColumnKind.Exited || status == ColumnKind.Deleted || IsFailed || IsPending;
			}
		} // IsCompleted

		/// <summary>
		/// Set by a handler that has dealt with this update, so the others it reaches skip it.
		/// </summary>
		public bool Processed { get; set; }

		public System.DateTime ExpiresAt {
			get {
				return expiresAt;
			}
			set {
				expiresAt = value;
			}
		} // ExpiresAt

		public bool HasActivity {
			get {
				return activity != null;
			}
		} // HasActivity

        public void Dispatch(string message, bool includeSecondary) {
            Dispatch(message, status, includeSecondary); 
        } // Dispatch

		public void Dispatch(string message, ColumnKind currentStatus, bool includeSecondary) {
            try {
                // The Start status produces no notification, not even for the secondary activity.
                if (currentStatus != ColumnKind.Start) {
                    if (activity != null && successCallback != null) {
                        // RunOnUiThread queues the call for the activity's UI thread, so the
                        // callback may run after Dispatch returns and sees this object's state at
                        // that time.
                        activity.RunOnUiThread(() =>
                            {
                                try
                                {
                                    successCallback(message, this);
                                }
                                catch (Exception) { }
                            } );
                    }
                    // The secondary callback can only be set through AttachSecondary, while the
                    // SecondaryActivity setter changes just the activity.
                    if (includeSecondary && secondaryActivity != null && secondaryCallback != null) {
                        secondaryActivity.RunOnUiThread( () =>
                            {
                                try
                                {
                                    secondaryCallback(message, this);
                                }
                                catch (Exception)
                                {
                                }
                            });
                    }
                }
            } catch (Exception ex) {
                // Only errors raised while scheduling the UI calls reach this log, because errors
                // inside the callbacks are already swallowed.
                nornedex.General.Utilities.Misc.WriteLog(StringTable.ReadString(737), StringTable.ReadString(750) + ex.ToString());
            }
        } // Dispatch

        /// <summary>
        /// Replaces activity and callback as a pair; Dispatch needs both to be non-null, so passing
        /// null for either stops primary notifications.
        /// </summary>
        public void AttachActivity(Android.App.Activity newActivity, SyncUpdateHandler newCallback) {
            activity = newActivity;
            successCallback = newCallback;
        } // AttachActivity

        public int Priority {
            get {
                return priority;
            }
            set {
                priority = value;
            }
        } // Priority

        public bool ShowErrors {
            get {
                return showErrors;
            }
            set {
                showErrors = value;
            }
        } // ShowErrors

        public System.Xml.XmlElement ConfigElement {
            get {
                return configElement;
            }
            set {
                configElement = value;
            }
        } // ConfigElement

        public string Key {
            get {
                return key;
            }
            set {
                key = value;
            }
        } // Key

        public int RetryCount {
            get {
                return retryCount;
            }
            set {
                retryCount = value;
            }
        } // RetryCount

        public Collection<string> Names {
            get {
                return names;
            }
            set {
                names = value;
            }
        } // Names

        public Collection<int> Ids {
            get {
                return ids;
            }
            set {
                ids = value;
            }
        } // Ids

        /// <summary>
        /// A plain flag that nothing in this class reads.
        /// </summary>
        public bool IsCancelled {
            get {
                return isCancelled;
            }
            set {
                isCancelled = value;
            }
        } // IsCancelled

        internal void AttachSecondary(Transfers.SyncUpdateHandler callback, Android.App.Activity secondary ) {
		    secondaryCallback = callback;
		    secondaryActivity = secondary;
		} // AttachSecondary

        private TransferKind host;
        private System.Threading.RegisteredWaitHandle waitHandle;
        private SyncUpdateHandler successCallback;
        private SyncUpdateHandler secondaryCallback;
        private Android.App.Activity activity;
        private Android.App.Activity secondaryActivity;
        private System.Threading.AutoResetEvent completionEvent;
        private ColumnKind status;
        private TransferStatistics kind;
        private bool showErrors = false;
        private System.Xml.XmlElement configElement;
        private string key;
        private int retryCount;
        private Collection<string>  names;
        private Collection<int> ids;
        private bool isCancelled = false;
        /// <summary>
        /// Defaults to the construction time, and priority defaults to -1; only the full
        /// constructors overwrite them.
        /// </summary>
        System.DateTime expiresAt = DateTime.Now;
        int priority = -1;

	} // class UiCallbackDispatcher

} // namespace Transfers
