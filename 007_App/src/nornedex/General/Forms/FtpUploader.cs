using System;
using System.IO;
using System.Net;

namespace nornedex.General.Forms
{
    /// <summary>
    /// Sends a file to an FTP server through System.Net's FtpWebRequest. The remote path is the
    /// file's address on the server; one without a scheme is taken relative to the login's server.
    /// </summary>
    public class FtpUploader
    {
        public void Upload(FtpLogin login, string remotePath, string sourceFile)
        {
            Uri address;
            if (!Uri.TryCreate(remotePath, UriKind.Absolute, out address))
            {
                address = new Uri(new Uri(login.Server.Contains("://") ? login.Server : "ftp://" + login.Server), remotePath);
            }
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(login.UserName, login.Password);
            byte[] content = File.ReadAllBytes(sourceFile);
            request.ContentLength = content.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(content, 0, content.Length);
            }
            using (WebResponse response = request.GetResponse())
            {
            }
        }
    }
}
