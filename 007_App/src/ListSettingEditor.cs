/*
 * A list setting editor whose main view is a ComboBoxRow. The constructor takes a list id from the
 * XML (-1 when missing), initialises the row and its combo for that list, and for lists -15 and -3
 * installs a factory that builds a SQLite command on demand. Values enter through SetValue and
 * leave through the combo's string result. Amount turns the current choice into a number for
 * IAmountHolder callers.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

using Mono.Data.Sqlite;

using nornedex.General.Forms;
using Storage;
using Annotation;

namespace App
{
  public class ListSettingEditor : PickerFieldBase, IComboHost, IIndexed, IAmountHolder
  {
    public ListSettingEditor( ControlNode node, XmlElement xe ) :
      base( node, xe, ViewHelpers.CreateVerticalLayout( node ), true )
    {
      int listId = GetIntAttribute( StringDecoder.DecodeString( 96558 ), -1 );
      Controller.Initialize( this, true, null, listId, DrawFlags.None );
      Controller.ComboEditor.InitGeneral( this, listId );
      ComboBoxWithButtons binding = Controller.Binding;
      if (binding != null)
      {
        // Only these two list ids get a command factory; for any other id the binding's Factory is
        // left untouched.
        if ((listId == -15) || (listId == -3))
          binding.Factory = new CommandFactory( CreateCommand );
      }
    }

    /// <summary>
    /// Picks the id the command filters on: the handler context's source id for list -15, or an id
    /// parsed from the activity's string for list -3. If the activity is not an
    /// XmlDocumentActivity, or the list is neither of these, id stays -1 and null is returned. A
    /// null binding also returns null.
    /// </summary>
    private SqliteCommand CreateCommand()
    {
      ComboBoxWithButtons binding = Controller.Binding;
      if (binding != null)
      {
        int id = -1;
        if ((Activity is XmlDocumentActivity) && (binding.ComboBox.ListIdInUse == -15))
          id = ((XmlDocumentActivity)Activity).HandlerContext.Context.SourceId;
        else if ((Activity is XmlDocumentActivity) && (binding.ComboBox.ListIdInUse == -3))
          int.TryParse( Activity.ReadString( StringDecoder.DecodeString( 75099 ) ), out id );

        // The current user's location ids are passed along with the id to the config store's
        // command.
        Collection<int> locationIds = ConfiguredApplication.Instance.GetLocationIds( Application.CurrentUser.UserId );
        if (id >= 0)
          return Application.Store.ConfigStore.CreateInCommand( id, locationIds );
      }
      return null;
    }

    public override void SetValue( string value )
    {
      // The second argument is true only when the attribute, or its default when missing, equals
      // the compared string.
      Controller.SetResult( value,
                            ReadAttribute( StringDecoder.DecodeString( 92910 ), StringDecoder.DecodeString( 67916 ) ) == StringDecoder.DecodeString( 2359 ) );
    }

    public void Reset()
    {
      PopulateOptions( this );
    }

    public ComboBoxEx GetComboBox()
    {
      return Controller.ComboEditor;
    }

    public ComboBoxRow Controller
    {
      get { return (ComboBoxRow)MainView; }
    }

    public override string GetValue()
    {
      return Controller.ComboEditor.GetStringResult();
    }

    public override void LayoutItem( int offset, int width )
    {
      // A margin is taken off each side: width 300 with a margin of 8 gives 284.
      Controller.SetLayoutWidth( width - 2 * App.Layout.Margin );
      arrangeCaptionedWidget( offset, PrefixView, MainView, width, true );
    }

    internal void Rebind()
    {
      Rebind(this);
    }

    public override XmlElement BuildXml( XmlDocument doc )
    {
      XmlElement element = base.BuildXml( doc );
      // The extra attribute is added only when this attribute starts with the given prefix;
      // otherwise the base element is returned unchanged.
      if (element.GetAttribute( StringDecoder.DecodeString( 3100 ), "" ).StartsWith( StringDecoder.DecodeString( 69831 ) ))
        element.SetAttribute( StringDecoder.DecodeString( 96518 ), StringDecoder.DecodeString( 2359 ) );
      return element;
    }

    public override void OnBindComplete()
    {
      // Nested content is reloaded before the base completion runs.
      if (Controller != null)
        Controller.ReloadNested();
      base.OnBindComplete();
    }

    /// <summary>
    /// Returns the selected index when there is one, e.g. a Score of 3 gives 3. Otherwise it looks
    /// up the stored text for the current value and parses it as a decimal. An empty value or text
    /// that does not parse gives -1.
    /// </summary>
    public decimal Amount
    {
      get
      {
        if (Index != -1)
          return new decimal( Index );
        string value = GetValue();
        if (!string.IsNullOrEmpty( value ))
        {
          string text = Application.Store.GetValue( value );
          decimal amount;
          if (ViewHelpers.TryParseDecimal( text, out amount, null ))
            return amount;
        }
        return decimal.MinusOne;
      }
    }

    public int Index
    {
      // The index is the combo's Score, and -1 is read as meaning no index.
      get { return GetComboBox().Score; }
    }
  }
}
