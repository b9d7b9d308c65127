namespace nornedex.General.Forms
{
    /// <summary>
    /// The FTP server and account that ConfiguredApplication.SendFileEmail sends a file with.
    /// Written from that caller.
    /// </summary>
    public class FtpLogin
    {
        public FtpLogin(string server, string userName, string password)
        {
            Server = server;
            UserName = userName;
            Password = password;
        }

        public string Server { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }
    }
}
