/*
 * Two settings editors built on CallbackEditor, each set up from a control node and an XML
 * element. Each constructor reads two attributes into a NetworkCredential, attaches a named
 * handler with it, binds a FileLocation as its source and calls ConfigureLayout last. The folder
 * editor points its location at a file under the storage path derived from the application's data
 * directory, registers ItemSelectedHandler for that source and keeps two option attributes. The
 * text editor binds a location built around the receiving folder name.
 */
using System;
using System.IO;
using System.Xml;

using nornedex.General.Forms;
using nornedex.General.Utilities;

namespace App
{
  public class FolderSettingEditor : CallbackEditor
  {
    private string firstOption;
    private string secondOption;

    public FolderSettingEditor( ControlNode node, XmlElement xe ) :
      base( node, xe )
    {
      // Both attributes fall back to an empty string when absent, so a credential object is always
      // built, possibly with empty user name and password.
      System.Net.NetworkCredential credentials = new System.Net.NetworkCredential( ReadAttribute( StringDecoder.DecodeString( 2259 ), "" ),
                                                 ReadAttribute( StringDecoder.DecodeString( 2290 ), "" ) );
      AttachHandler( StringDecoder.DecodeString( 130799 ), credentials );
      // The path is the storage path, the platform directory separator and a file name joined in
      // that order, so it uses '/' on Unix and '\' on Windows.
      boundSource = new FileLocation(null, "",
                                      ConfiguredApplication.Instance.GetResourceString( 2131427526 ),
                                      string.Concat( Misc.GetStoragePath( ConfiguredApplication.Instance.DataDirectory ),
                                                     Path.DirectorySeparatorChar.ToString(),
                                                     StringDecoder.DecodeString( 130820 ) ) );
      BindSource( StringDecoder.DecodeString( 130843 ), boundSource, new EventHandler( ItemSelectedHandler ) );
      // Each option also defaults to an empty string when its attribute is missing.
      firstOption = ReadAttribute( StringDecoder.DecodeString( 130872 ), "" );
      secondOption = ReadAttribute( StringDecoder.DecodeString( 130895 ), "" );
      // Layout is configured only after the handler and source are bound.
      ConfigureLayout();
    }

    private void ItemSelectedHandler( object sender, EventArgs e )
    {
    }
  }

  public class TextSettingEditor : CallbackEditor
  {
    public TextSettingEditor( ControlNode node, XmlElement xe ) :
      base( node, xe )
    {
      System.Net.NetworkCredential credentials = new System.Net.NetworkCredential( ReadAttribute( StringDecoder.DecodeString( 2259 ), "" ),
                                                 ReadAttribute( StringDecoder.DecodeString( 2290 ), "" ) );
      AttachHandler( StringDecoder.DecodeString( 130918 ), credentials );
      string name = ItemNames.GetReceivingFolder();
      FileLocation location = new FileLocation( ConfiguredApplication.Instance.GetResourceString( 2131427504 ),
                                                name,
                                                ConfiguredApplication.Instance.GetResourceString( 2131427522 ) );
      BindSource( StringDecoder.DecodeString( 95838 ), location );
      ConfigureLayout();
    }
  }
}
