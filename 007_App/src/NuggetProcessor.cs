/*
 * Converts an element's value to a string and hands it to the ResultWriter under the element's Tag
 * attribute. Text and bulk-text element types are first passed through the configured
 * application's store translation, and flag types become a bit string. Reset and AddSeparator do
 * nothing.
 */
using System;
using System.Xml;

namespace App
   {
   public class NuggetProcessor : IAttributeWriter
      {
      ResultWriter writer;

      public NuggetProcessor( ResultWriter resultWriter )
         {
         writer = resultWriter;
         }


      [Obsolete( "Change this to call GetStringResultForNamedNugget - it's not obsolete though, just needs rationalising" )]
      public void WriteValue( XmlNode node, bool flag, string attributeName, object value )
         {
         XmlElement nd = (XmlElement)node;
         string typename = nd.Name;
         string content = "";
         // An XmlElement value contributes its Value attribute; any other non-null value uses
         // ToString, and null stays an empty string.
         if ( value is XmlElement )
            content = ((XmlElement)value).GetAttribute( "Value" );
         else if ( value != null )
            content = value.ToString();

         // Empty content skips conversion but is still written, so the tag is set to an empty
         // string rather than left untouched.
         if ( !string.IsNullOrEmpty( content ) )
            {
            if ( typename == "DorviTra.RxLib.Core.TextNugget" || typename == "DorviTra.RxLib.Core.BulkTextNugget" )
               content = nornedex.General.Forms.ConfiguredApplication.Instance.Store.Translate( content );
            else if ( typename == "DorviTra.RxLib.Core.FlagNugget" )
               content = nornedex.General.Utilities.Misc.ToBitString( nornedex.General.Utilities.Misc.ToBool( content ) ); //Needs to be 0 or 1 not true or false
            }
         writer.SetValue( nd.GetAttribute( "Tag" ), content );
         }
      public void Reset()
         {
         }
      // Each value goes to its own tag, so nothing stands between repeated values.
      public void AddSeparator()
         {
         }
      }
   }
