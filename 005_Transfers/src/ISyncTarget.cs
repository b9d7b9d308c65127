using Mono.Data.Sqlite;

namespace Transfers
{
	/// <summary>
	/// Provides an interface for data containers
	/// </summary>
	public interface ISyncTarget
	{
		/// <summary>
		/// Applies the specified statement and parameters.  It is assumed
		/// that the container will have a means of creating its own database
		/// connection and can therefore retrieve it as needed.
		/// </summary>
		/// <param name="flag">The option flag.</param>
		/// <param name="statement">The statement to execute.</param>
		/// <param name="parameters">The statement parameters.</param>
		void
		ApplyParameters(bool flag, string statement,
			SqliteParameterCollection parameters);

		/// <summary>
		/// Handles the specified message.
		/// </summary>
		/// <param name="message">The message to handle.</param>
		void
		HandleEvent(Storage.SqliteStore message);
	}
}
