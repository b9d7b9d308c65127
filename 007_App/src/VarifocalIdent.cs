using System;
using System.Collections;
using System.Collections.Generic;
using Storage;

namespace App
   {
   /// <summary>
   /// Persist stores the item through the configured application and, in most subclasses, records
   /// the returned Guid in Identifier2.
   /// </summary>
   public abstract class ItemBase
      {
      protected ContextInfo owner;
      string key;
      string label;
      Guid identifier;
      Hashtable attributes;
      Dictionary<string,string> options;
      public abstract void Persist();
      public abstract void Restore( int index, Guid id );
      public ContextInfo Owner
         {
         set { owner = value; }
         get { return owner; }
         }

      public string Key
         {
         get { return key; }
         set { key = value; }
         }

      public string Label
         {
         get { return label; }
         set { label = value; }
         }

      public Guid Identifier2
         {
         get { return identifier; }
         set { identifier = value; }
         }

      /// <summary>
      /// Created on first read, so callers always get a table they can add to.
      /// </summary>
      public Hashtable Attributes
         {
         get
            {
            if ( attributes == null )
               attributes = new Hashtable();
            return attributes;
            }
         set { attributes = value; }
         }

      public Dictionary<string, string> Options
         {
         get { return options; }
         set { options = value; }
         }
      }

   public class IndexedItem : ItemBase
      {
      /// <summary>
      /// -1 is the value before an index is assigned, and it is passed to the store unchanged.
      /// </summary>
      int index  = -1;

      public int Index
         {
         set { index = value; }
         get { return index; }
         }
      public override void Persist()
         {
         this.Identifier2 = nornedex.General.Forms.ConfiguredApplication.Instance.CreateNuggetFromIndex( index, Key, Attributes, Options );
         }
      public override void Restore( int storedIndex, Guid id )
         {
         nornedex.General.Forms.ConfiguredApplication.Instance.RestoreNuggetFromIndex( storedIndex, id, Key, Attributes, Options );
         }
      }
   public class LinkedItem :ItemBase
      {
      /// <summary>
      /// -1 is the value before a position is assigned.
      /// </summary>
      int position = -1;

      public int Position
         {
         set { position = value; }
         get { return position; }
         }
      public override void Persist()
         {
         this.Identifier2 = nornedex.General.Forms.ConfiguredApplication.Instance.ResolveGuid( position, owner );
         }
      public override void Restore( int index, Guid id )
         {
         }
      }
   public class SourceItem :ItemBase
      {
      int rank;
      public int Rank
         {
         set { rank = value; }
         get { return rank; }
         }
      public override void Persist()
         {
         this.Identifier2 = nornedex.General.Forms.ConfiguredApplication.Instance.CreateNuggetFromSource( Key, rank, Label, Owner, Attributes );
         }
      public override void Restore( int index, Guid id )
         {
         }
 
      }

   public class ConditionalItem : ItemBase
      {
      /// <summary>
      /// This Guid is separate from Identifier2: it is only an input to Persist, while Identifier2
      /// holds the result.
      /// </summary>
      Guid identifier;
      int number = -1;

      public int Number
         {
         set { number = value; }
         get { return number; }
         }
      public Guid Identifier
         {
         set { identifier = value; }
         get { return identifier; }
         }
      public override void Persist()
         {
         // A number other than -1 takes precedence. Only when the number is still unset is the
         // conditional created from Identifier.
         if( number != -1 )
            this.Identifier2 = nornedex.General.Forms.ConfiguredApplication.Instance.CreateConditionalNugget( number, Key, Label, Owner, Attributes );
         else
            this.Identifier2 = nornedex.General.Forms.ConfiguredApplication.Instance.CreateConditionalNugget( identifier, Key, Label, Owner, Attributes );
         }
      public override void Restore( int index, Guid id )
         {
         }
      }



   /// <summary>
   /// Pairs a display mode with an item Guid, so the same item can key separate entries per mode.
   /// </summary>
   public struct ValueKey
      {
      public DisplayMode Format;
      public Guid Key;
      public ValueKey( DisplayMode format, Guid key )
         {
         Format = format;
         Key = key;
         }
      }
   }
