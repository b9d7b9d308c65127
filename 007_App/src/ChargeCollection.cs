/*
 * Groups charge lines by id. The constructor seeds three capped lines, for item codes one, two and
 * four. Each Add method finds the line with the given id or creates it, then hands the entry to
 * that line.
 */
using System.Collections.ObjectModel;

namespace App
{
    public class ChargeCollection : Collection<ChargeLine>
    {
        private int limit;

        public ChargeCollection(int capOne, int capTwo, int capFour, int limitValue)
        {
            Add(new ChargeLine(ItemCodes.ItemCodeOne, capOne));
            Add(new ChargeLine(ItemCodes.ItemCodeTwo, capTwo));
            Add(new ChargeLine(ItemCodes.ItemCodeFour, capFour));
            limit = limitValue;
        }
        public int Limit
        {
            get
            {
                return limit;
            }
        }

        /// <summary>
        /// A linear search that returns the first line with a matching id, or -1 if there is none.
        /// </summary>
        private int IndexOfId(int id)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Items[i].Id == id)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// A line created here uses the single-argument constructor, so its cap is -1, unlike the
        /// three seeded lines. After the add, the second search is sure to find the new line
        /// because no earlier line had this id. For example, an id of ItemCodeOne goes to the
        /// seeded line, while an id of 999 creates a new uncapped line.
        /// </summary>
        public void AddDetail(int id, string name, int percent, decimal amount)
        {
            int num = IndexOfId(id);
            if (num == -1)
            {
                Items.Add(new ChargeLine(id));
                num = IndexOfId(id);
            }
            Items[num].AddDetail(name, percent, amount);
        }
        public void AddExemption(int id, string name)
        {
            int num = IndexOfId(id);
            if (num == -1)
            {
                Items.Add(new ChargeLine(id));
                num = IndexOfId(id);
            }
            Items[num].AddExemptDetail(name);
        }
        public void AddFixedAmount(int id, string name, decimal fixedAmount)
        {
            int num = IndexOfId(id);
            if (num == -1)
            {
                Items.Add(new ChargeLine(id));
                num = IndexOfId(id);
            }
            Items[num].AddFixedDetail(name, fixedAmount);
        }
    }
}
