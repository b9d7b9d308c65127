namespace nornedex.General.Forms
{
	/// <summary>
	/// Holds the empty handler that ConfiguredApplication's StateChanged event starts with, so
	/// raising it never meets a null delegate.
	/// </summary>
	internal sealed class HandlerCache
	{
		internal static readonly HandlerCache instance = new HandlerCache();

		internal void OnHandled(object sender, App.ServiceConnectedEventArgs e)
		{
		}
	}
}
