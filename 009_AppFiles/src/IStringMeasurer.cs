/*
 * Declares a contract that maps a task description string to an integer measure.
 */
using System;

namespace App.Files
{
	public interface IStringMeasurer
	{
		Int32 Measure(String taskDescription);
	}
}
