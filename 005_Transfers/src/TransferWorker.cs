using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

using Android.App;
using Android.Content.Res;
using nornedex.General.DataTransfer;

namespace Transfers
{
	/// <summary>
	/// The sync engine that TransferController runs on its own thread. It takes the queued jobs one
	/// at a time and posts each to the primary endpoint, or to the secondary one when the primary
	/// cannot be reached, with what the job carries: its kind, the names and ids it asks for and
	/// its element. The server answers with the entities that hold rows for the device, and with
	/// its reply to what was posted; for each entity, the matching command set asks for the rows
	/// after its resume key, applies them with RunXmlTransfer and keeps the new key. A job's status
	/// goes Created (queued), Loaded (taken up), Updated (rows being applied) and Exited (done), or
	/// Deleted when it is removed or the worker stops, or the error it ended with; a licence job
	/// (a kind no Navigator verb uses) goes Started, Connecting and Connected instead of Loaded.
	/// Each change reaches the job's screens.
	/// </summary>
	public class TransferWorker
	{
		Storage.SqliteStore replyMessage;
		ArrayList tables;
		ISyncTarget target;
		XmlElement settings;
		Mutex dataMutex;
		Mutex configMutex;
		AutoResetEvent signal;
		TransferEventHandler transferHandler;
		SyncProgressHandler progressHandler;
		String userName;
		String password;
		String deviceId;
		String version;
		Resources resources;
		Int32 limit;

		readonly List<UiCallbackDispatcher> queue = new List<UiCallbackDispatcher>();
		readonly HttpRequestHolder holder = new HttpRequestHolder();
		EntityTransactionStore store;
		UiCallbackDispatcher current;
		SyncUpdateHandler secondaryHandler;
		Activity secondaryActivity;
		volatile bool running;
		volatile bool stopping;

		/// <summary>
		/// The reply store receives the rows and the resume keys; the request store stays with the
		/// controller. The signal wakes the worker when a job is queued or Stop is called, and
		/// firstMutex and secondMutex are held while a batch is written. Without a target, the rows
		/// are bound by an XmlParameterBinder made from settings. tables holds the numbers of the
		/// numbered page and record sets; limit is the most rows the server sends in one batch.
		/// </summary>
		public TransferWorker(String primaryEndpoint, String secondaryEndpoint, Storage.SqliteStore requestMessage, Storage.SqliteStore replyMessage, Boolean flag, ArrayList tables, ISyncTarget target, Mutex firstMutex, Mutex secondMutex, XmlElement settings, AutoResetEvent signal, TransferEventHandler transferHandler, SyncProgressHandler progressHandler, String userName, String password, String deviceId, String version, Resources resources, String dataPath, String logPath, XmlElement firstElement, XmlElement secondElement, Int32 limit)
		{
			PrimaryEndpoint = primaryEndpoint;
			SecondaryEndpoint = secondaryEndpoint;
			this.replyMessage = replyMessage;
			this.tables = tables;
			this.target = target;
			this.settings = settings;
			dataMutex = firstMutex;
			configMutex = secondMutex;
			this.signal = signal;
			this.transferHandler = transferHandler;
			this.progressHandler = progressHandler;
			this.userName = userName;
			this.password = password;
			this.deviceId = deviceId;
			this.version = version;
			this.resources = resources;
			this.limit = limit;
		}

		public String PrimaryEndpoint { get; set; }

		public String SecondaryEndpoint { get; set; }

		/// <summary>
		/// True from the start of Run until Stop has ended it.
		/// </summary>
		public Boolean IsRunning
		{
			get
			{
				return running;
			}
		}

		/// <summary>
		/// The job being run, else the next one waiting; null when there is none.
		/// </summary>
		public UiCallbackDispatcher Result
		{
			get
			{
				lock (queue)
				{
					if (current != null || queue.Count == 0) return current;
					return queue[0];
				}
			}
		}

		public String GetString(Int32 resId)
		{
			return resources.GetString(resId);
		}

		/// <summary>
		/// Runs the first queued job that is due, else sleeps until the next one is due or a job is
		/// queued; a job whose ExpiresAt lies ahead waits in the queue until then.
		/// </summary>
		public void Run()
		{
			running = true;
			while (!stopping)
			{
				UiCallbackDispatcher job = null;
				TimeSpan wait = Timeout.InfiniteTimeSpan;
				lock (queue)
				{
					foreach (UiCallbackDispatcher waiting in queue)
					{
						TimeSpan due = waiting.ExpiresAt - DateTime.Now;
						if (due <= TimeSpan.Zero)
						{
							job = waiting;
							break;
						}
						if (wait == Timeout.InfiniteTimeSpan || due < wait) wait = due;
					}
					if (job != null)
					{
						queue.Remove(job);
						job.Status = IsLicence(job.Host) ? ColumnKind.Started : ColumnKind.Loaded;
						job.AttachSecondary(secondaryHandler, secondaryActivity);
						current = job;
					}
				}
				if (job == null)
				{
					signal.WaitOne(wait);
					continue;
				}
				job.Dispatch(String.Empty, false);
				Process(job);
				lock (queue)
				{
					current = null;
				}
			}
			running = false;
		}

		public void SetCredentials(String userName, String password)
		{
			this.userName = userName;
			this.password = password;
		}

		public UiCallbackDispatcher Enqueue(TransferKind kind)
		{
			return Add(new UiCallbackDispatcher(kind));
		}

		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler, Int32 index, Boolean force, XmlElement parameters, String tableName, Int32 recordId, Int32 count)
		{
			return Add(new UiCallbackDispatcher(kind, owner, handler, index, force, parameters, tableName, recordId, count));
		}

		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler, Int32 index, Boolean force, XmlElement parameters, Collection<String> tableNames, Collection<Int32> recordIds, Int32 count)
		{
			return Add(new UiCallbackDispatcher(kind, owner, handler, index, force, parameters, tableNames, recordIds, count));
		}

		UiCallbackDispatcher Add(UiCallbackDispatcher job)
		{
			job.Status = ColumnKind.Created;
			lock (queue)
			{
				queue.Add(job);
			}
			signal.Set();
			return job;
		}

		/// <summary>
		/// Cancels the job. One still waiting ends as Deleted at once, which its screens hear of
		/// unless silent is set; the running one has its request aborted and ends as Deleted on the
		/// worker's thread.
		/// </summary>
		public void Remove(UiCallbackDispatcher job, Boolean silent)
		{
			bool waiting;
			lock (queue)
			{
				waiting = queue.Remove(job);
				job.IsCancelled = true;
				if (waiting) job.Status = ColumnKind.Deleted;
			}
			if (waiting)
			{
				if (!silent) job.Dispatch(String.Empty, true);
				job.CompletionEvent?.Set();
			}
			else if (job == current)
			{
				Abort();
			}
		}

		/// <summary>
		/// Ends Run after the job in hand, whose request is aborted; jobs still queued stay unrun.
		/// </summary>
		public void Stop()
		{
			stopping = true;
			Abort();
			signal.Set();
		}

		void Abort()
		{
			HttpWebRequest request = holder.Request;
			if (request != null) request.Abort();
		}

		/// <summary>
		/// Disposes the resume-key commands and lets go of the store; the thread is left running.
		/// </summary>
		public void Release()
		{
			if (store != null) store.Dispose();
			store = null;
			replyMessage = null;
		}

		public void AttachSecondary(SyncUpdateHandler handler, Activity owner)
		{
			lock (queue)
			{
				secondaryHandler = handler;
				secondaryActivity = owner;
				if (current != null) current.AttachSecondary(handler, owner);
			}
		}

		/// <summary>
		/// Detaches the given screen from every job that reports to it, e.g. when it is paused.
		/// </summary>
		public void SetActivity(Activity owner)
		{
			lock (queue)
			{
				List<UiCallbackDispatcher> jobs = new List<UiCallbackDispatcher>(queue);
				if (current != null) jobs.Add(current);
				foreach (UiCallbackDispatcher job in jobs)
				{
					if (job.Activity == owner) job.AttachActivity(null, null);
				}
			}
		}

		/// <summary>
		/// The job ends with the server's reply to what it posted when there is one, else with the
		/// statistics report.
		/// </summary>
		void Process(UiCallbackDispatcher job)
		{
			job.Kind = new TransferStatistics();
			ColumnKind status = ColumnKind.Exited;
			string message;
			List<TransferCommandBase> sets = null;
			bool licence = IsLicence(job.Host);
			try
			{
				if (licence) Report(job, ColumnKind.Connecting);
				XmlDocument reply = Exchange(BuildRequest(job, null));
				if (licence) Report(job, ColumnKind.Connected);
				foreach (XmlElement entity in reply.DocumentElement.SelectNodes("entity"))
				{
					if (sets == null) sets = BuildSets();
					string name = entity.GetAttribute("name");
					TransferCommandBase set = sets.Find(delegate(TransferCommandBase s) { return s.Parameters.EntityName == name; });
					if (set != null && !job.IsCancelled) Receive(job, set);
				}
				if (job.IsCancelled) status = ColumnKind.Deleted;
				XmlNode answer = reply.DocumentElement.SelectSingleNode("reply");
				message = answer != null ? answer.InnerXml : job.Kind.BuildReport(resources);
			}
			catch (Exception e)
			{
				status = StatusOf(e, job);
				message = e.Message;
			}
			finally
			{
				if (sets != null)
				{
					foreach (TransferCommandBase set in sets) set.DisposeCommands();
				}
			}
			job.Kind.MarkEnded();
			job.Status = status;
			job.Dispatch(message, true);
			if (progressHandler != null) progressHandler(this, new TransferStatusEventArgs(status == ColumnKind.Exited));
			job.CompletionEvent?.Set();
		}

		void Report(UiCallbackDispatcher job, ColumnKind status)
		{
			job.Status = status;
			job.Dispatch(String.Empty, false);
		}

		/// <summary>
		/// The kinds that no Navigator verb uses ask the licence server: an activation (Kind0,
		/// Navigator.RequestActivation and an unlicensed device's ConfigurableActivity), a renewal
		/// (Kind3) and a licensed device's check (Kind4).
		/// </summary>
		static bool IsLicence(TransferKind kind)
		{
			return kind == TransferKind.Kind0 || kind == TransferKind.Kind3 || kind == TransferKind.Kind4;
		}

		/// <summary>
		/// A job that names ids asks for those rows only, so its rows do not move the resume key.
		/// </summary>
		static bool AsksForItems(UiCallbackDispatcher job)
		{
			foreach (KeyValuePair<String, Int32> name in Names(job))
			{
				if (name.Value >= 0) return true;
			}
			return false;
		}

		/// <summary>
		/// The single-name form's name with the record id it keeps (RetryCount), and each of the
		/// names with the id at its place in Ids; -1 asks for the whole entity.
		/// </summary>
		static List<KeyValuePair<String, Int32>> Names(UiCallbackDispatcher job)
		{
			List<KeyValuePair<String, Int32>> names = new List<KeyValuePair<String, Int32>>();
			if (job.Key != null) names.Add(new KeyValuePair<String, Int32>(job.Key, job.RetryCount));
			for (int i = 0; job.Names != null && i < job.Names.Count; i++)
			{
				names.Add(new KeyValuePair<String, Int32>(job.Names[i], job.Ids != null && i < job.Ids.Count ? job.Ids[i] : -1));
			}
			return names;
		}

		ColumnKind StatusOf(Exception e, UiCallbackDispatcher job)
		{
			if (job.IsCancelled || stopping) return ColumnKind.Deleted;
			if (e is XmlException) return ColumnKind.ProtocolError;
			WebException failure = e as WebException;
			if (failure == null) return ColumnKind.GeneralError;
			if (failure.Status == WebExceptionStatus.Timeout) return ColumnKind.ServerNotRespondingError;
			HttpWebResponse response = failure.Response as HttpWebResponse;
			if (response == null) return ColumnKind.ConnectionError;
			if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden) return ColumnKind.AccessDeniedError;
			return ColumnKind.UnknownServerError;
		}

		/// <summary>
		/// Asks for the set's rows after its resume key, batch after batch while the server says
		/// more are waiting, applying each under the data mutex and keeping the key of its last row.
		/// </summary>
		void Receive(UiCallbackDispatcher job, TransferCommandBase set)
		{
			set.PublishParameters();
			bool items = AsksForItems(job);
			bool more = true;
			while (more && !job.IsCancelled)
			{
				XmlElement batch = (XmlElement)Exchange(BuildRequest(job, set.Parameters)).DocumentElement.SelectSingleNode("entity");
				string date = batch.GetAttribute("date");
				more = batch.GetAttribute("more") == "true";
				if (!batch.HasChildNodes)
				{
					if (date.Length > 0 && !items) set.SetLastTransactionDate(date);
					break;
				}
				XmlDocument rows = new XmlDocument();
				rows.AppendChild(rows.ImportNode(batch, true));
				job.Status = ColumnKind.Updated;
				dataMutex.WaitOne();
				configMutex.WaitOne();
				try
				{
					string key = set.RunXmlTransfer(rows, delegate(string text) { job.Dispatch(text, false); });
					if (!items) set.SetLastTransaction(date, key, !more);
				}
				finally
				{
					configMutex.ReleaseMutex();
					dataMutex.ReleaseMutex();
				}
			}
			job.Kind.Merge(set.Progress);
		}

		/// <summary>
		/// Every set is built anew for each job, so its counters are the job's own.
		/// </summary>
		List<TransferCommandBase> BuildSets()
		{
			if (store == null) store = new EntityTransactionStore(replyMessage, this);
			if (target == null) target = new XmlParameterBinder(settings);
			Sqlite2.CommandFactory.Store = replyMessage;
			List<TransferCommandBase> sets = new List<TransferCommandBase>();
			sets.Add(new ExtendedStatementSet(store));
			sets.Add(new FilteredCommandSet(store, target));
			sets.Add(new FormattedStatementSet(store));
			sets.Add(new IndexedStatementSet(store));
			sets.Add(new ItemCommandSetV1(store));
			sets.Add(new ItemCommandSetV2(store));
			sets.Add(new LegacyStatementSet(store));
			sets.Add(new LimitedCommandSet(store, target));
			sets.Add(new MinimalCommandSet(store));
			sets.Add(new PageCommandSet(store, target));
			sets.Add(new PrimaryCommandSet(store));
			sets.Add(new PrimaryStatementSet(store, target));
			sets.Add(new QueryCommandSet(store));
			sets.Add(new ReadCommandSet(store));
			sets.Add(new SecondaryCommandSet(store));
			sets.Add(new SimpleCommandSet(store, target));
			sets.Add(new TertiaryCommandSet(store));
			sets.Add(new UpdateCommandSet(store));
			sets.Add(new WriteCommandSet(store));
			sets.Add(new PrimaryCommandSet2(store));
			sets.Add(new AlternateCommandSet(store));
			sets.Add(new ReducedCommandSet(store));
			if (tables != null)
			{
				foreach (object table in tables)
				{
					sets.Add(new NumberedPageQuery(store, Convert.ToInt32(table)));
					sets.Add(new NumberedRecordQuery(store, Convert.ToInt32(table)));
				}
			}
			if (transferHandler != null)
			{
				foreach (TransferCommandBase set in sets)
				{
					set.RowInserted += transferHandler;
					set.RowUpdated += transferHandler;
					set.RowPending += transferHandler;
					set.RowDeleted += transferHandler;
				}
			}
			return sets;
		}

		/// <summary>
		/// The job, the device's credentials and the names the job asks for, each with its id if
		/// it has one; with parameters, also the entity and its resume key, else the job's element,
		/// for the server to take, and the server lists the entities that hold rows (only the
		/// job's names and ids, if any).
		/// </summary>
		XmlDocument BuildRequest(UiCallbackDispatcher job, DataTransferParameters parameters)
		{
			XmlDocument request = new XmlDocument();
			XmlElement root = (XmlElement)request.AppendChild(request.CreateElement("transfer"));
			root.SetAttribute("kind", job.Host.ToString());
			root.SetAttribute("user", userName);
			root.SetAttribute("password", password);
			root.SetAttribute("device", deviceId);
			root.SetAttribute("version", version);
			root.SetAttribute("limit", limit.ToString());
			foreach (KeyValuePair<String, Int32> name in Names(job))
			{
				XmlElement asked = (XmlElement)root.AppendChild(request.CreateElement("name"));
				asked.InnerText = name.Key;
				if (name.Value >= 0) asked.SetAttribute("id", name.Value.ToString());
			}
			if (parameters == null && job.ConfigElement != null)
			{
				root.AppendChild(request.CreateElement("document")).AppendChild(request.ImportNode(job.ConfigElement, true));
			}
			if (parameters != null)
			{
				XmlElement entity = (XmlElement)root.AppendChild(request.CreateElement("entity"));
				entity.SetAttribute("name", parameters.EntityName);
				entity.SetAttribute("date", parameters.LastTransactionDate.ToString("o"));
				entity.SetAttribute("id", parameters.LastId.ToString());
				entity.SetAttribute("guid", parameters.LastGuid.ToString());
			}
			return request;
		}

		/// <summary>
		/// Only an endpoint that cannot be reached sends the request on to the secondary one; a
		/// server that answered, even with an error, has spoken for both.
		/// </summary>
		XmlDocument Exchange(XmlDocument request)
		{
			try
			{
				return Post(PrimaryEndpoint, request);
			}
			catch (WebException e)
			{
				if (e.Response != null || stopping || String.IsNullOrEmpty(SecondaryEndpoint)) throw;
				return Post(SecondaryEndpoint, request);
			}
		}

		XmlDocument Post(String endpoint, XmlDocument request)
		{
			HttpWebRequest web = (HttpWebRequest)WebRequest.Create(endpoint);
			web.Method = "POST";
			web.ContentType = "text/xml; charset=utf-8";
			holder.ResetRequest(web);
			try
			{
				using (Stream body = web.GetRequestStream())
				{
					request.Save(body);
				}
				using (WebResponse response = web.GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					XmlDocument reply = new XmlDocument();
					reply.Load(stream);
					return reply;
				}
			}
			finally
			{
				holder.ClearRequest();
			}
		}
	}
}
