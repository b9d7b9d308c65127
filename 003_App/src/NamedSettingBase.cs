/*
 * Gives subclasses two name lists: names, filled from parsed expressions, and cachedNames, a
 * fallback built on demand.
 */
using System.Collections.ObjectModel;

namespace App
{
	public abstract class NamedSettingBase : PercentageCalculatorBase
	{
		protected Collection<string> cachedNames;
		protected Collection<string> names;
		protected NamedSettingBase()
			: base()
		{
		}
	}
}
