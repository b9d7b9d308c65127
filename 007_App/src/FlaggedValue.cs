/*
 * Holds a mutable on/off flag paired with a text label; both are set by the constructor and can be
 * changed afterwards.
 */
namespace App
{
    public class FlaggedValue
    {
        public FlaggedValue(bool enabled, string label)
		{
			this.enabled = enabled;
			this.label = label;
		}

		bool enabled;
        string label;

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public string Label
        {
            get { return label; }
            set { label = value; }
        }
    }
}
