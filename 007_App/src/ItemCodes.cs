/*
 * Six item codes held as public static fields, each with an equality predicate. ChargeCollection
 * uses codes one, two and four to seed its capped lines. Because the fields are public and not
 * read-only, each predicate compares against the field's current value rather than a constant.
 */
namespace App
{
    public class ItemCodes
    {
        public static int ItemCodeOne = 330165;
        public static int ItemCodeTwo = 330166;
        public static int ItemCodeThree = 330167;
        public static int ItemCodeFour = 330168;
        public static int ItemCodeFive = 330169;
        public static int ItemCodeSix = 330170;
        public static bool IsItemCodeOne(int code)
        {
            return code == ItemCodeOne;
        }

        public static bool IsItemCodeTwo(int code)
        {
            return code == ItemCodeTwo;
        }

        public static bool IsItemCodeThree(int code)
        {
            return code == ItemCodeThree;
        }

        public static bool IsItemCodeFour(int code)
        {
            return code == ItemCodeFour;
        }

        public static bool IsItemCodeFive(int code)
        {
            return code == ItemCodeFive;
        }

        public static bool IsItemCodeSix(int code)
        {
            return code == ItemCodeSix;
        }
    }
}
