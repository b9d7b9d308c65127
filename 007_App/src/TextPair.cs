

/*
 * Holds a mutable name and value pair of strings, both starting empty.
 */
namespace App
{
	public class TextPair
	{

        private string name;

        private string valueText;

		public TextPair()
		{
            // Reset puts both fields back to empty strings, so a new pair reads "" rather than
            // null until a setter assigns otherwise.
            Reset();
		}
		
		public void Reset()
		{
            name = "";
            valueText = "";					
		}

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }


        public string Value
        {
            get
            {
                return valueText;
            }
            set
            {
                valueText = value;
            }
        }
	}

}
