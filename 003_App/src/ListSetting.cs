/*
 * Holds text that formattedGetter returns for one key parsed from a colon-separated definition.
 * Refresh overwrites inputText with the getter's result for that key, the min/max range and the
 * remainder. SetInputText only sets the text until the next Refresh.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	public class ListSetting : PercentageCalculatorBase
	{
		private string inputText;
		private string key;
		private FormattedGetter formattedGetter;
		protected int minValue;
		protected int maxValue;
		protected string remainder;
		private IResultDocument context;
		public ListSetting(IResultDocument document, FormattedGetter formattedGetter, string definition, int minValue, int maxValue)
			: base()
		{
			this.context = document;
			this.formattedGetter = formattedGetter;
			this.minValue = minValue;
			this.maxValue = maxValue;
			// For "a:b:c:d", the key is "b" and the remainder is "c" and "d" joined by a resource
			// separator. With no colon, both stay null. An empty third part omits the separator
			// before the fourth.
			string[] array = definition.Split(':');
			this.remainder = null;
			if (array.Length > 1)
			{
				this.key = array[1];
				this.remainder = "";
				for (int i = 2; i < array.Length; i++)
				{
					if (!string.IsNullOrEmpty(this.remainder))
					{
						this.remainder += ResourceStrings.ReadString(476);
					}
					this.remainder += array[i];
				}
			}
		}
		/// <summary>
		/// Returns a new one-item collection on every call; the item is null when the definition
		/// had no colon.
		/// </summary>
		public override Collection<string> GetOptions()
		{
			Collection<string> collection = new Collection<string>();
			collection.Add(this.key);
			return collection;
		}
		public override void SetInputText(string text)
		{
			this.inputText = text;
		}
		public void Refresh()
		{
			this.inputText = this.formattedGetter.Invoke(this.context, this.key, this.minValue, this.maxValue, this.remainder);
		}
		public override string GetInputText()
		{
			return this.inputText;
		}
		public override bool IsEnabled()
		{
			return false;
		}
	}
}
