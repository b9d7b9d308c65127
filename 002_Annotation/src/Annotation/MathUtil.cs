/*
 * Supplies integer base-2 logarithms of floats by scanning powers of two, plus clamping for int,
 * float and long values.
 */
using Android.Content;
using Android.Database;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace Annotation {
  public class MathUtil {
    public MathUtil() {
    }

    /// <summary>
    /// Returns the smallest n with 2^n &gt;= value, or 31 if no shift up to 1&lt;&lt;30 reaches it;
    /// for example, 5 gives 3, 4 gives 2, and any value &lt;= 1 gives 0.
    /// </summary>
    public static int CeilLog2 (float value) {
      int num;
      for (num = 0; num < 31; num++) {
        if (1 << num >= value) {
          break;
        }
      }
      return num;
    }

    /// <summary>
    /// Finds the smallest n with 2^n &gt; value and subtracts one; for example, 5 and 4 both give
    /// 2, values below 1 give -1, and huge values give 30.
    /// </summary>
    public static int FloorLog2 (float value) {
      int num;
      for (num = 0; num < 31; num++) {
        if (1 << num > value) {
          break;
        }
      }
      return num - 1;
    }

    public static int Clamp (int value, int min, int max) {
      if (value > max) {
        return max;
      }
      else
        if (value < min) {
          return min;
        }
      return value;
    }

    public static float Clamp (float value, float min, float max) {
      if (value > max) {
        return max;
      }
      else
        if (value < min) {
          return min;
        }
      return value;
    }

    public static long Clamp (long value, long min, long max) {
      if (value > max) {
        return max;
      }
      else
        if (value < min) {
          return min;
        }
      return value;
    }
  }
}
