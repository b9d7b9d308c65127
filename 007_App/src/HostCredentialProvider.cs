/*
 * Supplies one fixed network credential, built from two decoded payload strings, whatever host,
 * port and authentication type are asked for.
 */
using UtilitiesMD;
using System.Diagnostics.CodeAnalysis;
using System.Net;



namespace App
{
	public class HostCredentialProvider :
		ICredentialsByHost
	{
		public HostCredentialProvider()
		{
		}

		public NetworkCredential GetCredential(string host, int port, string authType)
		{
			return new NetworkCredential(StringDecoder.DecodeString(1), StringDecoder.DecodeString(42));
		}
	}
}
