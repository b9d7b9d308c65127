using System.Collections.Generic;
using System.Net;

namespace App
{
    /// <summary>
    /// Holds the user names and passwords that settings give for their targets; a null target
    /// stands for the default.
    /// </summary>
    public static class PermissionChecker
    {
        private static Dictionary<string, NetworkCredential> credentials = new Dictionary<string, NetworkCredential>();

        public static void Register(NetworkCredential credential, string target)
        {
            credentials[target ?? ""] = credential;
        }
    }
}
