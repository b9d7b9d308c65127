/*
 * Calls a handler only when a direct child of a group gains focus, not when it loses it.
 */
using System;
using Android.Views;

namespace App
   {
   public partial class ViewHelpers
      {
      public static void AddFocusGainedHandler( ViewGroup group, EventHandler<View.FocusChangeEventArgs> handler )
         {
         // Only children present now are covered; nested descendants and later-added children get
         // no handler.
         int count = group.ChildCount;
         for ( int i = 0; i < count; i++ )
            {
            View child = group.GetChildAt( i );
            child.FocusChange += ( sender, e ) =>
              {
              if ( e.HasFocus )
                 handler( sender, e );

              };
            }
         }
      }
   }
