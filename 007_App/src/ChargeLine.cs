/*
 * Holds every detail recorded for one charge id. It keeps a running percent total and flags that
 * record whether any exempt or fixed-amount detail was added. The details collection is created
 * lazily by the first Add call, and no method ever clears the flags or the total.
 */
using System.Collections.ObjectModel;

namespace App
{
    public class ChargeLine
    {
        private int id;
        private int total;
        private Collection<ChargeDetail> details;
        private bool isExempt;
        private bool hasFixedAmount;
        /// <summary>
        /// -1 means no cap. It stays -1 when the line is built with the single-argument
        /// constructor.
        /// </summary>
        private int cap = -1;
        public ChargeLine(int lineId)
        {
            id = lineId;
        }
        public ChargeLine(int lineId, int lineCap)
        {
            id = lineId;
            cap = lineCap;
        }

        /// <summary>
        /// Returns null until a detail of any kind has been added.
        /// </summary>
        public Collection<ChargeDetail> Details
        {
            get
            {
                return details;
            }
        }
        public int Total
        {
            get
            {
                return total;
            }
        }
        public int Cap
        {
            get
            {
                return cap;
            }
        }
        public bool IsExempt
        {
            get
            {
                return isExempt;
            }
        }
        public bool HasFixedAmount
        {
            get
            {
                return hasFixedAmount;
            }
        }
        public int Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Only these regular details add to the total, so percents of 20 and 5 give a Total of 25.
        /// </summary>
        public void AddDetail(string name, int percent, decimal amount)
        {
            if (details == null)
            {
                details = new Collection<ChargeDetail>();
            }
            details.Add(new ChargeDetail(name, percent, amount));
            total += percent;
        }
        public void AddExemptDetail(string name)
        {
            if (details == null)
            {
                details = new Collection<ChargeDetail>();
            }
            // An exempt entry records zero percent and zero amount and leaves the total unchanged.
            details.Add(new ChargeDetail(name, 0, decimal.Zero));
            isExempt = true;
        }
        public void AddFixedDetail(string name, decimal fixedAmount)
        {
            if (details == null)
            {
                details = new Collection<ChargeDetail>();
            }
            // Records the line's cap as the detail's percent, which is -1 on an uncapped line, and
            // leaves the total unchanged.
            details.Add(new ChargeDetail(name, cap, fixedAmount));
            hasFixedAmount = true;
        }
    }
}
