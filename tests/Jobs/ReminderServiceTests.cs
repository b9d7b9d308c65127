using Android.Content;
using Android.Locations;
using App;
using Xunit;

namespace Tests.Jobs
{
    /// <summary>
    /// The reminder service as the app object binds it: once its connection is made, the service
    /// listens to the best location provider and hands each fix to the clients of its events.
    /// </summary>
    public class ReminderServiceTests
    {
        [Fact]
        public void BoundClientHearsTheFixTheServiceReceives()
        {
            ReminderService service = new ReminderService();
            BindingConnection connection = new BindingConnection(null);
            Location heard = null;
            connection.Connected += (sender, e) => ((ServiceBinder)e.Binder).BoundService.LocationChanged += (s, args) => heard = args.Location;
            connection.OnServiceConnected(null, service.OnBind(null));

            Location fix = new Location("gps") { Latitude = 52.37, Longitude = 4.89 };
            ((LocationManager)service.GetSystemService(Context.LocationService)).SetTestProviderLocation("gps", fix);

            Assert.Same(fix, heard);
        }
    }
}
