/*
 * Holds a list-based item filter and a pair of hour/minute display switches. ItemFilter keeps an
 * enabled flag, an optional TabNode source and a list of strings, and IsAllowed answers from the
 * list alone. DisplayFlags simply carries two booleans.
 */
namespace App {
    using System;
    using System.Collections.Generic;
    using Android.Content;
    using nornedex.General;
    using nornedex.General.Forms;

    public class ItemFilter
    {
        bool isEnabled;
        TabNode source;
        List<string> items;

        /// <summary>
        /// The list reference is stored as given, so later changes to that list change what
        /// IsAllowed answers; the source stays null.
        /// </summary>
        public ItemFilter(List<string> itemList)
        {
            this.isEnabled = true;
            this.items = itemList;
        }

        /// <summary>
        /// The item list stays null here, so IsAllowed returns true for every item.
        /// </summary>
        public ItemFilter(bool enabled)
        {
            this.isEnabled = enabled;
        }

        public ItemFilter(TabNode sourceNode, List<string> itemList)
        {
            this.isEnabled = true;
            this.source = sourceNode;
            this.items = itemList;
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
            }
        }

        public TabNode Source
        {
            get
            {
                return source;
            }

            set
            {
                source = value;
            }
        }

        public List<string> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;
            }
        }

        /// <summary>
        /// The list acts as an exclusion list: with items ["a"], "a" gives false and "b" gives
        /// true, and a null list allows everything. IndexOf compares strings with default equality,
        /// which is case-sensitive.
        /// </summary>
        public bool IsAllowed(string item)
        {
            if (items == null || items.IndexOf(item) == -1)
                return true;
            
            return false;
        }
    }

    public struct DisplayFlags
    {
        public bool ShowHours;
        public bool ShowMinutes;

        public DisplayFlags(bool showHours, bool showMinutes)
        {
            ShowHours = showHours;
            ShowMinutes = showMinutes;
        }
    }
}
