/*
 * Recognises four fixed kind codes by plain equality. AnnotationDefinition uses these checks on
 * its kind code to choose between scaled, divided and fixed text output. The codes are private and
 * only read here.
 */
namespace App
{
    public class ExtraCodes
    {
        private static int extraCodeOne = 330171;
        private static int extraCodeTwo = 330172;
        private static int extraCodeThree = 330173;
        private static int extraCodeFour = 330174;
        public static bool IsExtraCodeOne(int code)
        {
            return code == extraCodeOne;
        }

        public static bool IsExtraCodeTwo(int code)
        {
            return code == extraCodeTwo;
        }

        public static bool IsExtraCodeThree(int code)
        {
            return code == extraCodeThree;
        }

        public static bool IsExtraCodeFour(int code)
        {
            return code == extraCodeFour;
        }
    }
}
