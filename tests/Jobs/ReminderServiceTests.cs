using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using App;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// The reminder service as the app object binds it (from a task, with the app's context): the service is
    /// created, then its connection is made on the UI thread; the client then hears each fix the service receives.
    /// </summary>
    public class ReminderServiceTests
    {
        static readonly List<string> steps = new List<string>();
        static Thread uiThread;

        /// <summary>The service without its reminder timer, whose configuration is read through hidden strings.</summary>
        class UntimedReminderService : ReminderService
        {
            public override void OnCreate() => steps.Add(Thread.CurrentThread == uiThread ? "created on the UI thread" : "created elsewhere");
        }

        [Fact]
        public void BoundClientIsConnectedOnTheUiThreadAfterTheServiceIsCreatedAndHearsItsFixes()
        {
            ActivityHost host = new ActivityHost();
            host.Launch(typeof(Activity));
            uiThread = Thread.CurrentThread;
            BindingConnection connection = new BindingConnection(null);
            Location heard = null;
            connection.Connected += (sender, e) =>
            {
                steps.Add(Thread.CurrentThread == uiThread ? "connected on the UI thread" : "connected elsewhere");
                ((ServiceBinder)e.Binder).BoundService.LocationChanged += (s, args) => heard = args.Location;
            };
            Task.Run(() => Application.Context.BindService(new Intent(Application.Context, typeof(UntimedReminderService)), connection, Bind.AutoCreate));
            host.Loop();

            Assert.Equal(new[] { "created on the UI thread", "connected on the UI thread" }, steps);
            Location fix = new Location("gps") { Latitude = 52.37, Longitude = 4.89 };
            ((LocationManager)connection.Binder.BoundService.GetSystemService(Context.LocationService)).SetTestProviderLocation("gps", fix);
            Assert.Same(fix, heard);
        }
    }
}
