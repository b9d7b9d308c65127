/*
 * Declares a callback type that takes the text to write and returns nothing.
 */
using System;

namespace App.Files
{
	public delegate void LogWriteHandler(String textToWrite);
}
