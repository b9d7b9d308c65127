/*
 * Measures text for layout as a TextSize. Instances use a TextView's Paint for the width and take
 * the height from a view. The static TextView overloads measure against that same TextView, and
 * views of any other type give 0 by 0. The Canvas overload instead builds a Paint from a style and
 * returns the tight pixel bounds of the glyphs.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;

namespace App
   {
   public class TextMeasurer
      {
      public TextMeasurer( TextView textView )
         {
         textPaint = textView.Paint;
         }

      public TextSize Measure( string text, View view )
         {
         // Null text still reports the view's height, so callers get a usable row height with zero
         // width.
         if ( text == null )
            return new TextSize( 0, view.Height );
         // MeasureText gives the advance width only. The height comes from the view's laid-out
         // Height, which is 0 before layout has run.
         float width = textPaint.MeasureText( text );

         return new TextSize( width, view.Height );
         }

      Paint textPaint;

      public static TextSize Measure( View view, TextView textView, string text )
         {
         TextMeasurer measurer = new TextMeasurer( textView );
         return measurer.Measure( text, textView );
         }
      public static TextSize Measure( Android.App.Activity activity, TextView textView, string text )
         {
         TextMeasurer measurer = new TextMeasurer( textView );
         return measurer.Measure( text, textView );
         }
      public static TextSize Measure( Android.App.Activity activity, View view, string text )
         {
         if ( view is TextView )
            return Measure( activity, (TextView)view, text );
         return new TextSize( 0, 0 );
         }

      internal static TextSize Measure( Canvas canvas, string text, StyleValue style )
         {
         Paint textPaint = ViewHelpers.CreateTextPaint( style );

         Rect bounds = new Rect();
         // Bounds are the ink extent of the glyphs, so they can be narrower than the MeasureText
         // advance and shorter than a line height.
         textPaint.GetTextBounds( text, 0, text.Length, bounds );

         return new TextSize( bounds.Width(), bounds.Height() );
         }

      internal static TextMeasurer Create( TextView textView )
         {
         return new TextMeasurer( textView );
         }

      internal static TextMeasurer Create( View view )
         {
         // A fresh TextView on the same context is used, so measurement follows that new view's
         // default paint, not any text styling on the given view.
         TextView tv = new TextView( view.Context );

         return new TextMeasurer( tv );
         }
      }
   }
