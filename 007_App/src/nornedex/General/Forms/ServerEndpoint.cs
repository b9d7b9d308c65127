namespace nornedex.General.Forms
{
    /// <summary>
    /// The sync server endpoint the configuration names (ConfiguredApplication.Endpoint, which
    /// nothing reads). Written from that caller.
    /// </summary>
    public class ServerEndpoint
    {
    }
}
