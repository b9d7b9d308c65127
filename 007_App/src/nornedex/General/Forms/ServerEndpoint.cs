namespace nornedex.General.Forms
{
    /// <summary>
    /// The sync server's address as the configuration gives it (ConfiguredApplication.Endpoint).
    /// Written from that caller.
    /// </summary>
    public class ServerEndpoint
    {
        public string Address { get; protected set; }
    }
}
