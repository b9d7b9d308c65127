/*
 * Declares a callback type that takes one message string and returns nothing.
 */
using System;

namespace App.Files
{
	public delegate void UpdateMessageHandler(String updateMessage);
}
