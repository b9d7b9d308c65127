/*
 * Holds one named charge entry with a percent and a decimal amount, from which ComputeShare works
 * out the integer share.
 */
namespace App
{
    public class ChargeDetail
    {
        private string name;
        private int percent;
        private decimal amount;
        public ChargeDetail(string detailName, int detailPercent, decimal detailAmount)
        {
            name = detailName;
            percent = detailPercent;
            amount = detailAmount;
        }
        public decimal Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }
        public int Percent
        {
            get
            {
                return percent;
            }
            set
            {
                percent = value;
            }
        }
        /// <summary>
        /// The cast truncates toward zero: amount 199.99 and percent 15 give 29.9985, which becomes
        /// 29. A result outside the int range makes the decimal-to-int conversion throw an
        /// OverflowException.
        /// </summary>
        public int ComputeShare()
        {
            return (int)(amount / 100m * percent);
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
    }
}
