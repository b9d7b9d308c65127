using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Android.App;
using Transfers;
using Xunit;

namespace Tests.Transfers
{
    /// <summary>
    /// The sync service as the app drives it: a TransferController built as
    /// ConfiguredApplication.BeginSession builds it (no target, the two mutexes, the settings, a
    /// signal, -1 for the limit; the store does not open here, its name being a hidden string),
    /// whose worker exchanges each job with the stand-in sync server on loopback, reporting to a
    /// screen.
    /// </summary>
    public class TransferControllerTests : IDisposable
    {
        readonly List<ColumnKind> seen = new List<ColumnKind>();
        readonly List<bool> outcomes = new List<bool>();
        readonly AutoResetEvent ended = new AutoResetEvent(false);
        readonly Activity screen = new Activity();
        readonly Stubs.SyncServer server = new Stubs.SyncServer(FreePort(), "tech", "secret");
        TransferController controller;

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        TransferController Start(string primary, string secondary, string password = "secret")
        {
            XmlDocument settings = new XmlDocument();
            settings.LoadXml("<settings />");
            controller = new TransferController(primary, secondary, null, null, false, null, null, new Mutex(), new Mutex(), settings.DocumentElement, new AutoResetEvent(false),
                null, (sender, e) => { lock (outcomes) outcomes.Add(e.Succeeded); }, "tech", password, null, "1.0", null, null, null, null, null, -1);
            return controller;
        }

        void Record(string message, UiCallbackDispatcher job)
        {
            lock (seen) seen.Add(job.Status);
            if (job.IsCompleted) ended.Set();
        }

        static UiCallbackDispatcher Finish(UiCallbackDispatcher job)
        {
            Assert.True(job.CompletionEvent.WaitOne(20000), "the job did not end");
            return job;
        }

        public void Dispose()
        {
            controller?.Stop();
            server.Dispose();
        }

        [Fact]
        public void JobWithNoNewDataRunsThroughItsStatusesToExited()
        {
            Start(server.Endpoint, null);
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind1, screen, Record));

            Assert.Equal(ColumnKind.Exited, job.Status);
            Assert.Equal(new[] { ColumnKind.Loaded, ColumnKind.Exited }, seen);
            Assert.Equal(0, job.Kind.TotalOutcomes);
            Assert.Equal(new[] { true }, outcomes);
            Assert.True(controller.IsRunning);
        }

        [Fact]
        public void JobForOtherTablesLeavesTheServersRowsAlone()
        {
            server.Publish("Parts", DateTime.Now, "1", "<row />");
            Start(server.Endpoint, null);
            Navigator.Export(controller, screen, Record, "Orders", 7, 0);

            Assert.True(ended.WaitOne(20000), "the job did not end");
            Assert.Equal(new[] { ColumnKind.Loaded, ColumnKind.Exited }, seen);
        }

        [Fact]
        public void QueuedDocumentIsPostedAndTheServersReplyReachesTheHandler()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<visit site='North' />");
            string reply = null;
            Start(server.Endpoint, null);
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind8, screen, (message, sent) => { if (sent.Status == ColumnKind.Exited) reply = message; },
                -1, false, document.DocumentElement, (string)null, -1, -1));

            Assert.Equal(ColumnKind.Exited, job.Status);
            Assert.Equal("<stored id=\"1\"><visit site=\"North\" /></stored>", reply);
        }

        [Fact]
        public void RequestItemsAsksOnlyForTheListedIds()
        {
            server.Publish("Orders", DateTime.Now, "5", "<row id='5' />");
            Start(server.Endpoint, null);
            Navigator.Export(controller, screen, Record, new Collection<string> { "Orders" }, new Collection<int> { 7 }, 0);

            Assert.True(ended.WaitOne(20000), "the job did not end");
            Assert.Equal(new[] { ColumnKind.Loaded, ColumnKind.Exited }, seen);
        }

        /// <summary>
        /// The listed id is served; its rows go to the command set of the same entity name, bound
        /// by the XmlParameterBinder made from the settings. Their section and entity names,
        /// statements and row attributes are hidden strings of 005, so the job ends as the binder
        /// is made (XmlParameterBinder.cs:18), before any row value is set by its declared type.
        /// </summary>
        [Fact]
        public void RowsOfAListedItemEndAtTheHiddenNames()
        {
            server.Publish("Orders", DateTime.Now, "5", "<row id='5' />");
            Start(server.Endpoint, null);
            Navigator.Export(controller, screen, Record, "Orders", 5, 0);

            Assert.True(ended.WaitOne(20000), "the job did not end");
            Assert.Equal(new[] { ColumnKind.Loaded, ColumnKind.GeneralError }, seen);
        }

        [Fact]
        public void ActivationIsRefusedByTheLicenceServer()
        {
            Start(server.Endpoint, null);
            Navigator.RequestActivation(controller, screen, Record);

            Assert.True(ended.WaitOne(20000), "the job did not end");
            Assert.Equal(new[] { ColumnKind.Started, ColumnKind.Connecting, ColumnKind.AccessDeniedError }, seen);
        }

        [Fact]
        public void UnreachablePrimaryFallsBackToSecondary()
        {
            Start("http://127.0.0.1:" + FreePort() + "/sync/", server.Endpoint);
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind1, screen, Record));

            Assert.Equal(ColumnKind.Exited, job.Status);
        }

        [Fact]
        public void NoReachableEndpointFailsWithConnectionError()
        {
            Start("http://127.0.0.1:" + FreePort() + "/sync/", "http://127.0.0.1:" + FreePort() + "/sync/");
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind1, screen, Record));

            Assert.Equal(ColumnKind.ConnectionError, job.Status);
            Assert.True(job.IsFailed);
            Assert.Equal(new[] { false }, outcomes);
        }

        [Fact]
        public void RefusedCredentialsAreAccessDeniedAndNotRetriedOnSecondary()
        {
            Start(server.Endpoint, "http://127.0.0.1:" + FreePort() + "/sync/", "wrong");
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind1, screen, Record));

            Assert.Equal(ColumnKind.AccessDeniedError, job.Status);
            Assert.True(job.IsPending);
        }

        [Fact]
        public void ServerErrorIsUnknownServerError()
        {
            Start(server.Endpoint.Replace("/sync/", "/other/"), null);
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind1, screen, Record));

            Assert.Equal(ColumnKind.UnknownServerError, job.Status);
        }

        [Fact]
        public void RemovedWaitingJobEndsDeletedWithoutRunning()
        {
            Start(server.Endpoint, null);
            UiCallbackDispatcher job = controller.Enqueue(TransferKind.Kind7, screen, Record, "Orders", 3, 30);
            Assert.Equal(ColumnKind.Created, job.Status);

            controller.Remove(job);

            Assert.Equal(new[] { ColumnKind.Deleted }, seen);
            Assert.True(job.IsCancelled);
        }

        [Fact]
        public void JobDueLaterWaitsForItsTime()
        {
            Start(server.Endpoint, null);
            DateTime queued = DateTime.Now;
            UiCallbackDispatcher job = Finish(controller.Enqueue(TransferKind.Kind7, screen, Record, "Orders", 3, 1));

            Assert.Equal(ColumnKind.Exited, job.Status);
            Assert.True(DateTime.Now - queued >= TimeSpan.FromSeconds(0.9));
        }

        [Fact]
        public void CompletedHandlerHearsOnlyTheEndOfEachJobUntilRemoved()
        {
            Start(server.Endpoint, null);
            Activity other = new Activity();
            controller.SetCompletedHandler(Record, other);
            Finish(controller.Enqueue(TransferKind.Kind1, screen, (message, job) => throw new InvalidOperationException()));
            Assert.Equal(new[] { ColumnKind.Exited }, seen);

            controller.RemoveCompletedHandler(Record);
            Finish(controller.Enqueue(TransferKind.Kind2, screen, (message, job) => { }));

            Assert.Single(seen);
        }

        [Fact]
        public void PausedScreenIsDetachedFromItsJobs()
        {
            Start(server.Endpoint, null);
            UiCallbackDispatcher job = controller.Enqueue(TransferKind.Kind7, screen, Record, "Orders", 3, 30);

            controller.SetActivity(screen);

            Assert.False(job.HasActivity);
        }

        [Fact]
        public void StartStatusNeverReachesTheScreens()
        {
            UiCallbackDispatcher job = new UiCallbackDispatcher(TransferKind.Kind1, screen, Record, -1, false, null, "Orders", -1, 0);

            job.Dispatch("queued", ColumnKind.Start, true);
            job.Dispatch("done", ColumnKind.Exited, true);

            Assert.Single(seen);
        }

        [Fact]
        public void StopEndsTheWorkerAndLeavesLaterJobsUnrun()
        {
            Start(server.Endpoint, null);
            Finish(controller.Enqueue(TransferKind.Kind1, screen, Record));

            controller.Stop();
            UiCallbackDispatcher late = controller.Enqueue(TransferKind.Kind1, screen, Record);

            Assert.False(controller.IsRunning);
            Assert.False(late.CompletionEvent.WaitOne(500));
            Assert.Equal(ColumnKind.Created, late.Status);
        }
    }
}
