/*
 * Runs a TransferWorker on its own thread, which the constructor starts before it returns, and
 * forwards enqueue, removal, endpoint, credential, handler and activity calls to that worker. The
 * controller keeps only the request store and the last completed handler with its owner. Every
 * other setting goes straight to the worker. To shut down, call Stop, which signals the worker and
 * then blocks until its thread leaves Run. Release drops the request and the worker's resources
 * but does not stop the thread.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Threading;
using System.Xml;

using Android.App;
using Android.Content.Res;

namespace Transfers
{
	public  class TransferController
    {
		/// <summary>
		/// Assigned only in the constructor, so the null checks below matter only if construction
		/// failed.
		/// </summary>
		TransferWorker worker;
		
		Thread workerThread;
		
		/// <summary>
		/// Returned by Request and set to null by Release.
		/// </summary>
		Storage.SqliteStore request;
		/// <summary>
		/// These hold the last values passed to AttachSecondary. RemoveCompletedHandler compares
		/// against completedHandler.
		/// </summary>
		SyncUpdateHandler completedHandler;
		Activity activity;
		
		/// <summary>
		/// Only requestMessage is kept here. All the other arguments pass unchanged to the worker,
		/// whose Run starts on a new thread at once.
		/// </summary>
		public TransferController (String primaryEndpoint, String secondaryEndpoint, Storage.SqliteStore requestMessage, Storage.SqliteStore replyMessage, Boolean flag, ArrayList tables, ISyncTarget target, Mutex firstMutex, Mutex secondMutex, XmlElement settings, AutoResetEvent signal, TransferEventHandler transferHandler, SyncProgressHandler progressHandler, String userName, String password, String deviceId, String version, Resources resources, String dataPath, String logPath, XmlElement firstElement, XmlElement secondElement, Int32 limit)
        {
request = requestMessage;
worker = new TransferWorker (primaryEndpoint, secondaryEndpoint, requestMessage, replyMessage, flag, tables, target, firstMutex, secondMutex, settings, signal, transferHandler, progressHandler, userName, password, deviceId, version, resources, dataPath, logPath, firstElement, secondElement, limit);
workerThread = new Thread(new ThreadStart(worker.Run));
			workerThread.Start();
		}
		
		public Storage.SqliteStore Request { 
			get
			{
				return request;
			}
		}
		
		public Boolean IsRunning { 
			get
			{
if (worker == null) return false; 
 return worker.IsRunning;
			}
		}
		
		public UiCallbackDispatcher Result { 
			get
			{
if (worker == null) return null; 
 return worker.Result;
			}
		}
		
		public UiCallbackDispatcher Enqueue(TransferKind kind)
        {
			return worker.Enqueue(kind);
		}
		/// <summary>
		/// Falls through with index -1, force false, no parameters, no table name, and record id
		/// and count both -1.
		/// </summary>
		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler)
        {
			return Enqueue(kind, owner, handler, -1, false, (XmlElement)null, (String)null, -1, -1);
		}
		/// <summary>
		/// Keeps the given table, record and count, and fills index -1, force false and null
		/// parameters.
		/// </summary>
		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler, String tableName, Int32 recordId, Int32 count)
        {
			return Enqueue(kind, owner, handler, -1, false, null, tableName, recordId, count);
		}
		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler, Collection<String> tableNames, Collection<Int32> recordIds, Int32 count)
        {
			return Enqueue(kind, owner, handler, -1, false, null, tableNames, recordIds, count);
		}
		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler, Int32 index, Boolean force, XmlElement parameters, String tableName, Int32 recordId, Int32 count)
        {
			return worker.Enqueue(kind, owner, handler, index, force, parameters, tableName, recordId, count);
		}
		public UiCallbackDispatcher Enqueue(TransferKind kind, Activity owner, SyncUpdateHandler handler, Int32 index, Boolean force, XmlElement parameters, Collection<String> tableNames, Collection<Int32> recordIds, Int32 count)
        {
			return worker.Enqueue(kind, owner, handler, index, force, parameters, tableNames, recordIds, count);
		}
		
		/// <summary>
		/// Always passes false as the worker's second Remove argument.
		/// </summary>
		public void Remove(UiCallbackDispatcher dispatcher)
        {
			worker.Remove(dispatcher, false);
		}
		
		/// <summary>
		/// Both endpoints are replaced together. Passing one of them unchanged keeps it.
		/// </summary>
		public void SetEndpoints(String primaryEndpoint, String secondaryEndpoint)
        {
			worker.PrimaryEndpoint = primaryEndpoint;
			worker.SecondaryEndpoint = secondaryEndpoint;
		}
		
		/// <summary>
		/// Stops the worker first so it can end cleanly, then waits for its thread to leave Run.
		/// </summary>
		public void Stop()
        {
if (worker != null)
 worker.Stop();

// Join has no timeout, so this call blocks for as long as Run keeps going after Stop.
if (workerThread != null)
 workerThread.Join();
		}
		/// <summary>
		/// The request is cleared before the worker releases. The worker thread is not stopped or
		/// joined here.
		/// </summary>
		public void Release()
        {
			request = null;
if (worker != null)
 worker.Release();
		}
		
		/// <summary>
		/// Clears the handler and owner, here and in the worker, only when the given delegate
		/// equals the stored one. Any other handler, or no stored handler, leaves everything as it
		/// is.
		/// </summary>
		public void RemoveCompletedHandler(SyncUpdateHandler handler)
        {
if (completedHandler != null) { if (completedHandler == handler) { AttachSecondary(null, null); } }
		}
		
		public void SetCompletedHandler(SyncUpdateHandler handler, Activity owner)
        {
			AttachSecondary(handler, owner);
		}
		
		/// <summary>
		/// The handler and owner are stored locally before they are forwarded, so
		/// RemoveCompletedHandler can later match against them.
		/// </summary>
		void AttachSecondary(SyncUpdateHandler handler, Activity owner)
        {
completedHandler = handler; 
activity = owner;

if (worker != null)
 worker.AttachSecondary(handler, owner);
		}
		
		/// <summary>
		/// The user and password the worker sends with the jobs it posts from now on.
		/// </summary>
		public void SetCredentials(String userName, String password)
		{
			worker.SetCredentials(userName, password);
		}

		/// <summary>
		/// Unlike AttachSecondary, the owner goes only to the worker and is not stored here.
		/// </summary>
		public void SetActivity(Activity owner)
        {
if (worker != null)
 worker.SetActivity(owner);
		}
	}
}
