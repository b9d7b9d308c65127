/*
 * Builds a grid of tiles from a configuration XML element. RenderPage sets the column count and
 * the image and badge bitmap sets, then gets the page's nodes from BuildNodes. It rebuilds them
 * only when the page index changed, a rebuild is forced or nothing is cached. For each node it
 * loads an image, works out a badge count from the store or from a table tile's query, and reports
 * title, image position, subtitle and highlight to the adapter. BuildNodes rewrites the
 * configuration XML in place, adding generated tiles and marking, swapping or removing others.
 * RenderPage and BuildNodes both use browserType_ and newWebCopiesIndex to notice a page change.
 */
using Android.Graphics;
using Android.Widget;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Mono.Data.Sqlite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using App.Configuration;
using App.Files;
using Storage;
using Annotation;

namespace App
{
  /// <summary>
  /// A page-indexed tile grid over an XML element. Tiles are nodes of the element's document, and
  /// generated tiles are inserted into that same document, so later renders select them like
  /// configured ones.
  /// </summary>
  public class GalleryView : InputElement
  {
    /// <summary>
    /// The page index RenderPage was last asked to show. GetCurrentIndex returns it, and BuildNodes
    /// formats it into the XPath that selects the page's nodes and stamps it on generated table
    /// nodes.
    /// </summary>
    private int browserType_;

    /// <summary>
    /// Overwritten for every table tile RenderPage counts, and read by IsRowInFilter while that
    /// tile's rows are being counted, so the callback always sees the filter of the tile in
    /// progress.
    /// </summary>
    private IdFilter idFilter;

    /// <summary>
    /// Cached result of BuildNodes. RenderPage reuses it while the page index is unchanged and no
    /// rebuild is forced.
    /// </summary>
    private XmlNodeList webCopiesXmlNodes_;

    /// <summary>
    /// Level thresholds compared by AddEntryNodes, AddListNodes and AddRangeNodes. This one is also
    /// the default starting level for entry expansions in BuildNodes.
    /// </summary>
    private const int remoteTableLimit_ = 1000;
    private const int listedLimit_ = 5000;
    private const int limit_ = 10000;
    /// <summary>
    /// Derived thresholds: 5000 * 4 = 20000 here, then 10000 * 3 = 30000 and 10000 * 4 = 40000
    /// below, giving the ladder 1000, 5000, 10000, 20000, 30000, 40000.
    /// </summary>
    private const int limit_2 = listedLimit_ * 4;
    private const int limit_3 = limit_ * 3;
    private const int limit_4 = limit_ * 4;
    /// <summary>
    /// Child ids already expanded during one AddEntryNodes run. BuildNodes replaces it before each
    /// run, and an id found here is not recursed into again, so children that refer back to each
    /// other cannot recurse without end.
    /// </summary>
    private Collection<int> fetchedRemoteTables_;
    /// <summary>
    /// The page index shown before the current one. RenderPage copies browserType_ here before
    /// changing it, and BuildNodes sets it equal again when done; the initial -1 is overwritten by
    /// the constructor's first render.
    /// </summary>
    private int newWebCopiesIndex = -1;
    /// <summary>
    /// The click handler is bound only when one is given. Page 0 is then rendered; the node cache
    /// is still null at that point, so this first render always builds the nodes.
    /// </summary>
    public GalleryView(ControlNode context, XmlElement webClientXmlElement, EventHandler<AdapterView.ItemClickEventArgs> itemClickEventHandler)
     : base(context, webClientXmlElement)
    {
      if (itemClickEventHandler != null)
      {
        ViewHelpers.BindSelectableItemClick(view, new EventHandler<AdapterView.ItemClickEventArgs>(itemClickEventHandler));
      }
      RenderPage(0, false);
    }
    /// <summary>
    /// The display mode at which mode-dependent nodes in BuildNodes swap their kind element.
    /// </summary>
    const int magicNumber = 6;
    public int GetCurrentIndex()
    {
      return browserType_;
    }

    /// <summary>
    /// Reloads the page index from the store's counter and renders it. themeChanged is passed as
    /// forceRebuild, so a theme change rebuilds the nodes even when the index is unchanged.
    /// </summary>
    public void ResetIndex(bool themeChanged)
    {
      browserType_ = ConfiguredApplication.Instance.Store.GetCounter();
      RenderPage(browserType_, themeChanged);
    }

    /// <summary>
    /// Setting this replaces the cache RenderPage reuses, as long as the page index is unchanged
    /// and no rebuild is forced.
    /// </summary>
    public XmlNodeList Nodes
    {
      get { return webCopiesXmlNodes_; }
      set { webCopiesXmlNodes_ = value; }
    }

    public void RenderPage(int index, bool forceRebuild)
    {
      // The old index is saved before being overwritten, so the test below and the one at the
      // start of BuildNodes can tell that the page changed.
      newWebCopiesIndex = browserType_;
      browserType_ = index;
      XmlElement layoutElement = xmlElement.SelectSingleNode(StringDecoder.DecodeString(173016)) as XmlElement;
      // Column count comes from a per-page attribute, whose name is a fixed prefix followed by the
      // page index, so page 2 reads prefix+"2". It falls back to the layout's default attribute
      // and then to 1.
      int defaultColumns = XmlHelper.GetIntAttribute(layoutElement, StringDecoder.DecodeString(173045), 1);
      int columns = XmlHelper.GetIntAttribute(layoutElement, StringDecoder.DecodeString(173060) + browserType_.ToString(), defaultColumns);
      view.ConfigureColumns(parent.Context, columns);
      ViewHelpers.RefreshAdapter(view);

      // New image and badge sets are made on every render and given to the adapter before they are
      // filled below.
      BitmapSet images = new BitmapSet();
      BitmapSet badges = new BitmapSet();
      ViewHelpers.InitializeAdapter(view, images, parent.Context, badges);
      int imageSize = ViewHelpers.GetScreenDpiBucket(parent.Context);
      // Badges are 32 px square, or 48 px when the screen bucket reports 96.
      int badgeSize = 32;
      if (imageSize == 96)
      {
        badgeSize = 48;
      }
      images.Size = new Dimensions(imageSize, imageSize);
      badges.Size = new Dimensions(badgeSize, badgeSize);

      // The nodes are rebuilt on a page change, on a forced rebuild, or when nothing is cached
      // yet; otherwise the cached list is shown again.
      if (newWebCopiesIndex != browserType_ || forceRebuild || webCopiesXmlNodes_ == null)
      {
        webCopiesXmlNodes_ = BuildNodes(xmlElement, forceRebuild);
      }

      XmlNodeList nodeList = webCopiesXmlNodes_;
      // ArrayList.Add returns the new item's position. Names are added only together with a loaded
      // bitmap, so that position is the bitmap's index in images.Bitmaps.
      ArrayList imageNames = new ArrayList();
      for (int i = 0; i < nodeList.Count; i++)
      {
        XmlNode item = nodeList[i];
        XmlElement titleElement = item.SelectSingleNode(StringDecoder.DecodeString(5158)) as XmlElement;
        string title = XmlHelper.GetAttributeText(titleElement, StringDecoder.DecodeString(68316), titleElement.InnerText, ConfiguredApplication.Instance.AppSettingValue);
        string imageName = item.SelectSingleNode(StringDecoder.DecodeString(366)).InnerText;
        XmlElement subtitleElement = item.SelectSingleNode(StringDecoder.DecodeString(173077)) as XmlElement;
        bool highlighted = false;
        string subtitle = XmlHelper.GetAttributeText(subtitleElement, StringDecoder.DecodeString(68316), subtitleElement == null ? "" : subtitleElement.InnerText, ConfiguredApplication.Instance.AppSettingValue);
        // -1 tells the adapter the tile has no image. It stays so when the node's image name is
        // empty.
        int imageIndex = -1;
        Bitmap badge = null;
        if (imageName != "")
        {
          imageIndex = i;
          try
          {
            // Image file name is the node's image name followed by size, separator, size and
            // suffix. Each screen bucket therefore loads its own square asset, for example the 96
            // variant when imageSize is 96.
            Bitmap image = Application.LoadImage(Activity, imageName + StringDecoder.DecodeString(3782) + imageSize.ToString() + StringDecoder.DecodeString(102738) + imageSize.ToString() + StringDecoder.DecodeString(141154));
            if (image != null)
            {
              images.Bitmaps.Add(image);
              imageIndex = imageNames.Add(imageName);
              try
              {
                // The node's kind decides how the badge count is found. -1 means no count, and the
                // badge test below treats it as nothing to show.
                string kind = item.SelectSingleNode(StringDecoder.DecodeString(150308)).InnerText;
                int count = -1;
                if (kind == StringDecoder.DecodeString(150688))
                {
                  // One kind shows the store's pending count directly.
                  count = ConfiguredApplication.Instance.Store.GetPendingCount();
                }
                else if (kind == StringDecoder.DecodeString(124895))
                {
                  // Table tiles are counted from the database, but only when they carry at least
                  // one setting element.
                  XmlElement tableElement = (XmlElement)item;
                  XmlNodeList settings = item.SelectNodes(StringDecoder.DecodeString(150419));
                  if (settings.Count > 0)
                  {
                    Direction direction;
                    // ReadTileQuery reads the direction from the second setting and, for
                    // Ascending, builds a prepared command from the tile's query element;
                    // CreateQueryIntent calls it too, so the opened list matches this count.
                    SqliteCommand customCommand = ReadTileQuery(item, settings, out direction);
                    CacheMode parameterSet = KindParser.ParseKind(item as XmlElement);
                    bool includeArchived = XmlHelper.GetBoolAttribute(tableElement, StringDecoder.DecodeString(93499), false);

                    SqliteCommand countCommand = null;
                    ComboChangeHandler rowFilter = null;
                    // Each direction picks its count command. Ascending prefers the tile's own
                    // query over a generic search. Both and Random use the store's count command
                    // with the active-row test as the row filter.
                    switch (direction)
                    {
                      case Direction.None:
                        countCommand = ConfiguredApplication.Instance.Store.ConfigStore.CreateSelectByIdsCommand(null);
                        break;
                      case Direction.Ascending:
                        {
                          ParsedSource options = new ParsedSource(tableElement);
                          countCommand = customCommand ?? ConfiguredApplication.Instance.Store.ConfigStore.CreateSearchCommand(ConfiguredApplication.Instance.UserId, StringDecoder.DecodeString(156839), parameterSet, includeArchived, options);
                        }
                        break;
                      case Direction.Both:
                      case Direction.Random:
                        countCommand = ConfiguredApplication.Instance.Store.ConfigStore.CreateCountCommand();
                        rowFilter = new ComboChangeHandler(WorkOrderActivity.IsRowActive);
                        break;
                    }

                    // The tile's id filter becomes the row filter only when the direction did not
                    // already set one.
                    XmlNode filterNode = tableElement.SelectSingleNode(StringDecoder.DecodeString(138257));
                    idFilter = IdFilter.FromElement(tableElement, filterNode);
                    if (rowFilter == null && idFilter != null)
                    {
                      rowFilter = new ComboChangeHandler(IsRowInFilter);
                    }
                    // An explicit count attribute wins over any query. AddMenuNode and
                    // AddMenuNodesForIds write this attribute on menu tiles, so those tiles show
                    // their tallied count without touching the database.
                    if (tableElement.HasAttribute(StringDecoder.DecodeString(173098)))
                    {
                      count = XmlHelper.GetIntAttribute(tableElement, StringDecoder.DecodeString(173098), 0);
                    }
                    else if (countCommand != null)
                    {
                      count = ConfiguredApplication.Instance.Store.CountMatchingRows(countCommand, rowFilter);
                    }
                  }
                }

                string badgeImage = XmlHelper.GetNodeText(item, StringDecoder.DecodeString(173121));
                bool forceBadge = false;
                // One particular badge image forces a badge showing the pending count, even when
                // that count is zero.
                if (badgeImage == StringDecoder.DecodeString(173140))
                {
                  count = Application.Store.GetPendingCount();
                  forceBadge = true;
                }
                // A badge is drawn only for a positive count or a forced badge; a tile without a
                // recognised kind keeps -1 and gets none.
                if (count > 0 || forceBadge)
                {
                  if (string.IsNullOrEmpty(badgeImage))
                  {
                    // With no badge image named, a default one is used.
                    badgeImage = StringDecoder.DecodeString(173163);
                  }
                  // Text is black on the forced badge image and white on any other.
                  Color textColor = badgeImage == StringDecoder.DecodeString(173140) ? Color.Black : Color.White;
                  // The badge asset is copied into a mutable ARGB_8888 bitmap so the count can be
                  // drawn on it without changing the loaded asset.
                  badge = Application.LoadImage(Activity, badgeImage + StringDecoder.DecodeString(3782) + badgeSize.ToString() + StringDecoder.DecodeString(102738) + badgeSize.ToString() + StringDecoder.DecodeString(141154)).Copy(Bitmap.Config.Argb8888, true);
                  ImageViewFactory.DrawCenteredText(ViewHelpers.CreateCanvas(badge), textColor, view, count.ToString(), badgeSize, badgeSize, true, 5, 0f);
                }
                // The highlighted kind is the one CreateLeafNode writes, so generated leaf tiles
                // render highlighted.
                highlighted = kind == StringDecoder.DecodeString(151824);
              }
              catch (Exception exception)
              {
                // A failure while counting or drawing is logged with the tile's title. The image
                // stays in place, and the badge added below is null or whatever was built before
                // the failure.
                ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(173182) + exception.ToString() + StringDecoder.DecodeString(173253) + title);
              }
              // One badge entry, possibly null, is added for every loaded image, keeping
              // badges.Bitmaps index-aligned with images.Bitmaps.
              badges.Bitmaps.Add(badge);
            }
          }
          catch (Exception exception)
          {
            // A failure while loading the image is logged. The tile is still reported below with
            // the index it had before the load.
            ViewHelpers.LogInfo(StringDecoder.DecodeString(3232), StringDecoder.DecodeString(173278) + exception.ToString());
          }
        }
        // Every node is reported, with or without an image or badge.
        ViewHelpers.NotifyItemChanged(view, title, imageIndex, subtitle, highlighted);
      }
    }

    /// <summary>
    /// The direction a table tile's second setting names, and the command its query element
    /// describes when that direction is Ascending; null when it describes none.
    /// </summary>
    private SqliteCommand ReadTileQuery(XmlNode item, XmlNodeList settings, out Direction direction)
    {
      // Direction stays None, and the command null, when there are fewer than two settings or the
      // second holds none of the recognised values.
      direction = Direction.None;
      SqliteCommand customCommand = null;
      if (settings.Count > 1)
      {
        // Only the second setting is read. CreateTableNode writes the Ascending value there, so
        // generated table tiles always take this branch.
        if (settings[1].InnerText == StringDecoder.DecodeString(150438))
        {
          direction = Direction.Ascending;
          XmlNode queryNode = item.SelectSingleNode(StringDecoder.DecodeString(150459));
          if (queryNode != null)
          {
            string sql = XmlParser.GetSql((XmlElement)queryNode);
            SqliteStore dataAccess = ConfiguredApplication.Instance.Store.ConfigStore;
            customCommand = dataAccess.CreateCommand(sql);
            // The current user's id is bound before any parameters listed in the query element.
            dataAccess.AddInt32Parameter(customCommand, StringDecoder.DecodeString(78365), ConfiguredApplication.Instance.UserId);
            // Parameter names are a fixed prefix plus each element's name attribute. Only elements
            // of one type are bound, through Convert.ToInt32, which throws FormatException on a
            // non-numeric value.
            foreach (XmlNode parameterNode in queryNode.SelectNodes(StringDecoder.DecodeString(150488)))
            {
              XmlElement parameterElement = (XmlElement)parameterNode;
              string parameterType = parameterElement.GetAttribute(StringDecoder.DecodeString(7172));
              string parameterName = StringDecoder.DecodeString(75074) + parameterElement.GetAttribute(StringDecoder.DecodeString(73249));
              string parameterValue = parameterElement.GetAttribute(StringDecoder.DecodeString(7190));
              if (parameterType == StringDecoder.DecodeString(150501))
              {
                dataAccess.AddInt32Parameter(customCommand, parameterName, Convert.ToInt32(parameterValue));
              }
            }
            // The command is prepared once here and reused as the count command.
            customCommand.Prepare();
          }
        }
        else if (settings[1].InnerText == StringDecoder.DecodeString(150508) || settings[1].InnerText == StringDecoder.DecodeString(150541))
        {
          // Two different setting values both select Both.
          direction = Direction.Both;
        }
        else if (settings[1].InnerText == StringDecoder.DecodeString(150590))
        {
          direction = Direction.Random;
        }
      }
      return customCommand;
    }

    /// <summary>
    /// The list a table tile opens: the work-order screen over the rows RenderPage counts for the
    /// tile (its direction, query, parameter set, filter and include-archived flag, the tile as the
    /// query's options). Null for a tile of another kind.
    /// </summary>
    internal Android.Content.Intent CreateQueryIntent(Android.Content.Context context, string name, XmlElement tile)
    {
      // Returns null unless the tile's kind is the table kind and it has at least one setting,
      // which is the same test RenderPage applies before counting.
      XmlNodeList settings = tile.SelectNodes(StringDecoder.DecodeString(150419));
      if (tile.SelectSingleNode(StringDecoder.DecodeString(150308)).InnerText != StringDecoder.DecodeString(124895) || settings.Count == 0)
      {
        return null;
      }
      Direction direction;
      SqliteCommand command = ReadTileQuery(tile, settings, out direction);
      // The raw filter element is passed here, where RenderPage builds an IdFilter from the same
      // element for counting.
      return ViewHelpers.CreateQueryIntent(context, name, command, direction, tile.SelectSingleNode(StringDecoder.DecodeString(138257)) as XmlElement, null, KindParser.ParseKind(tile), null, null, XmlHelper.GetBoolAttribute(tile, StringDecoder.DecodeString(93499), false), tile);
    }

    internal bool HasRootNode()
    {
      // True when the element has a child at a fixed path.
      return xmlElement.SelectSingleNode(StringDecoder.DecodeString(173325)) != null;
    }

    /// <summary>
    /// Row-filter callback for CountMatchingRows. It reads each row's id column and tests it
    /// against the current tile's idFilter. With no filter it accepts every row.
    /// </summary>
    private bool IsRowInFilter(SqliteDataReader reader)
    {
      if (idFilter != null)
      {
        int rowId = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(66353)]);
        return idFilter.Matches(rowId);
      }
      return true;
    }

    public XmlNodeList BuildNodes(XmlElement root, bool forceRebuild)
    {
      // Generated nodes are cleared only when the page changed or a rebuild is forced. When called
      // from RenderPage, newWebCopiesIndex still holds the previous page here.
      if (browserType_ != newWebCopiesIndex || forceRebuild)
      {
        ClearGeneratedNodes(root);
      }
      // Read once and used for every mode-dependent node below.
      int displayMode = ConfiguredApplication.Instance.Store.GetDisplayMode();
      // The page index is formatted into the XPath that selects this page's nodes. The same path
      // is used again at the end to select them afresh.
      string selectPath = string.Format(StringDecoder.DecodeString(173475), browserType_);
      bool changed = false;
      XmlElement tableTemplate = null;

      // Only page 0 generates table tiles from the store's tables.
      if (browserType_ == 0)
      {
        // Earlier generated nodes are removed first, so a rebuild does not add a second copy of
        // each table tile.
        RemoveGeneratedNodes(root);
        List<int> tableIds = ConfiguredApplication.Instance.Store.GetAllIds();
        // Each table's priority defaults to 100000. Dictionary.Add throws on a repeated key, so
        // GetAllIds must return distinct ids.
        Dictionary<int, int> priorities = new Dictionary<int, int>();
        foreach (int tableId in tableIds)
        {
          priorities.Add(tableId, ConfiguredApplication.Instance.Store.ConfigStore.GetPageInt(tableId, StringDecoder.DecodeString(173639), 100000));
        }
        LookupComparer priorityComparer = new LookupComparer(tableIds, priorities);
        // The list is sorted, then reversed. CreateTableNode inserts each node directly after the
        // template, so the last one inserted sits first. For sorted order [a,b,c] the loop runs c,
        // b, a and leaves template, a, b, c.
        tableIds.Sort(priorityComparer);
        tableIds.Reverse();
        bool templateHandled = false;
        bool hasCaption = false;
        // The template comes from the first path, or from a second path when the first finds
        // nothing.
        tableTemplate = root.SelectSingleNode(StringDecoder.DecodeString(173674)) as XmlElement;
        if (tableTemplate == null)
        {
          tableTemplate = root.SelectSingleNode(StringDecoder.DecodeString(173775)) as XmlElement;
        }
        foreach (int tableId in tableIds)
        {
          string display = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(173862));
          // An empty display setting, or one equal to a particular value, is treated as the
          // default display.
          if (string.IsNullOrEmpty(display) || display == StringDecoder.DecodeString(2701))
          {
            display = StringDecoder.DecodeString(4830);
          }
          string caption = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(173885));
          string captionSource = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(173926));
          string captionDefault = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(173977));
          // hasCaption becomes true if any table has a caption, whatever its display.
          if (!string.IsNullOrEmpty(caption))
          {
            hasCaption = true;
          }
          // A default-display table with a caption copies its caption attributes onto the
          // template; each later captioned table overwrites them, so the last one wins. One
          // without a caption marks the template as handled.
          if (display == StringDecoder.DecodeString(4830) && tableTemplate != null)
          {
            if (!string.IsNullOrEmpty(caption))
            {
              tableTemplate.SetAttribute(StringDecoder.DecodeString(128135), caption);
              tableTemplate.SetAttribute(StringDecoder.DecodeString(174038), captionSource);
              tableTemplate.SetAttribute(StringDecoder.DecodeString(174073), captionDefault);
            }
            else
            {
              templateHandled = true;
            }
          }
          // Four display values produce tiles, and only for tables that have a name.
          if (display == StringDecoder.DecodeString(4833) || display == StringDecoder.DecodeString(106314) || display == StringDecoder.DecodeString(174118) || display == StringDecoder.DecodeString(154551))
          {
            // A table is locked when its setting equals one particular value. The flag is written
            // on each tile as text, which the locked branch below reads back.
            bool isLocked = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(174121)) == StringDecoder.DecodeString(2359);
            string tableName = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(113560));
            if (!string.IsNullOrEmpty(tableName))
            {
              string tableTitle = ConfiguredApplication.Instance.Store.GetTableSetting(tableId, StringDecoder.DecodeString(2305));
              // Two of the display values produce one tile, filtered by the template's filter
              // element when there is one; isPrimary is true for only one of the two.
              if (display == StringDecoder.DecodeString(4833) || display == StringDecoder.DecodeString(174118))
              {
                string filter = null;
                XmlElement filterElement = tableTemplate == null ? null : tableTemplate.SelectSingleNode(StringDecoder.DecodeString(174156)) as XmlElement;
                if (filterElement != null)
                {
                  filter = filterElement.InnerText;
                }
                CreateTableNode(tableTemplate, tableTitle, "", tableName, filter, browserType_, display == StringDecoder.DecodeString(4833), caption, captionSource, captionDefault, isLocked);
                changed = true;
              }
              if (display == StringDecoder.DecodeString(106314) || display == StringDecoder.DecodeString(154551))
              {
                // The other two display values produce a pair of tiles with two fixed filters.
                // isPrimary is true for only one of those two values.
                CreateTableNode(tableTemplate, tableTitle, "", tableName, StringDecoder.DecodeString(6342), browserType_, display == StringDecoder.DecodeString(106314), caption, captionSource, captionDefault, isLocked);
                CreateTableNode(tableTemplate, tableTitle, "", tableName, StringDecoder.DecodeString(174185), browserType_, display == StringDecoder.DecodeString(106314), caption, captionSource, captionDefault, isLocked);
                changed = true;
              }
            }
          }
          // The two paired displays always mark the template as handled, even for a table without
          // a name.
          if (display == StringDecoder.DecodeString(106314) || display == StringDecoder.DecodeString(154551))
          {
            templateHandled = true;
          }
        }
        // When no table handled the template and some table has a caption, the template gets the
        // marker attribute. Processed nodes throughout this method get the same marker, and
        // ClearGeneratedNodes removes it from one node.
        if (!templateHandled && hasCaption && tableTemplate != null)
        {
          tableTemplate.SetAttribute(StringDecoder.DecodeString(174196), StringDecoder.DecodeString(9280));
          changed = true;
        }
      }

      // Selected after the page-0 generation, so new table tiles on this page are included.
      XmlNodeList result = root.SelectNodes(selectPath);
      foreach (XmlElement node in result)
      {
        string nodeType = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174219), null);
        bool userOnly = XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(174228), false);
        bool modeDependent = XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(174247), false);
        string source = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(128135), null);

        // A node with a menu source is expanded unless it is itself a generated menu node;
        // CreateMenuNode sets that flag, so generated nodes are never expanded again.
        if (!string.IsNullOrEmpty(source) && !XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(174252), false))
        {
          List<string> keys = new List<string>();
          Dictionary<string, XmlElement> menuNodes = new Dictionary<string, XmlElement>();
          Collection<int> ids = GetMatchingIds(node);
          // Static menu items with non-empty text get nodes first; a static name repeated in the
          // list would make Dictionary.Add throw inside AddMenuNode.
          MenuItemList menuItems = ConfiguredApplication.Instance.Store.CreateMenu(source);
          if (menuItems != null)
          {
            foreach (MenuItem menuItem in menuItems)
            {
              if (!string.IsNullOrEmpty(menuItem.Text))
              {
                AddMenuNode(node, source, menuItem.Text, menuNodes, keys, -1, tableTemplate, menuItem.Key);
              }
            }
          }
          AddMenuNodesForIds(ids, node, tableTemplate, menuNodes, keys, source);
          // Keys are naturally sorted, then reversed, and each node is inserted directly after the
          // source node, so they end up in natural ascending order after it (the same trick as the
          // table sort).
          keys = NaturalSorter.SortNaturally(keys);
          keys.Reverse();
          foreach (string key in keys)
          {
            xmlElement.InsertAfter(menuNodes[key], node);
          }
          // The source node is marked once its generated nodes are in place.
          node.SetAttribute(StringDecoder.DecodeString(174196), StringDecoder.DecodeString(9280));
          changed = true;
        }
        else if (XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(174275), false))
        {
          // Locked tiles, whose flag comes from CreateTableNode, are marked when no row matches
          // them. GetMatchingIds returns an empty collection rather than null.
          Collection<int> ids = GetMatchingIds(node);
          if (ids == null || ids.Count == 0)
          {
            node.SetAttribute(StringDecoder.DecodeString(174196), StringDecoder.DecodeString(9280));
            changed = true;
          }
        }
        else if (nodeType == StringDecoder.DecodeString(174294))
        {
          // With no entry id (-1) nothing is generated, but the node is still marked below.
          int entryId = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(158156), -1);
          if (entryId != -1)
          {
            string label = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(92509), StringDecoder.DecodeString(174317));
            EntryList entries = ConfiguredApplication.Instance.Store.GetEntries(entryId);
            if (entries != null)
            {
              foreach (ConfigEntry entry in entries)
              {
                string childValue = Application.Store.GetItemValue(entry.Id, StringDecoder.DecodeString(168300));
                int childId = -1;
                // TryParse yields 0 for text that cannot be parsed, so such an entry takes the
                // file branch, the same as one with no child.
                int.TryParse(childValue, out childId);
                if (childId > 0)
                {
                  // CreateFolderNode writes this branch's type value on the new node, so the
                  // folder is expanded the same way once it is selected.
                  XmlElement folderNode = CreateFolderNode(node, entry.Name, entry.Name, childId, label);
                  xmlElement.InsertBefore(folderNode, node);
                }
                else
                {
                  Collection<FileEntry> files = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), entry.Id);
                  if (files != null)
                  {
                    foreach (FileEntry file in files)
                    {
                      // The stored file name gets a separator and the file id added, which keeps
                      // files with the same name apart, for example a name and id 42 gives name,
                      // separator, 42.
                      string fileName = Misc.BuildFileName(file.FileName, string.Concat(StringDecoder.DecodeString(3782), file.Id.ToString()));
                      string filePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, fileName);
                      XmlElement fileNode = CreateFileNode(node, entry.Name, file.FileName, filePath, label);
                      xmlElement.InsertBefore(fileNode, node);
                    }
                  }
                }
              }
            }
          }
          node.SetAttribute(StringDecoder.DecodeString(174196), StringDecoder.DecodeString(9280));
          changed = true;
        }
        else if (nodeType == StringDecoder.DecodeString(174338))
        {
          // A guard attribute is set before expanding, so later BuildNodes calls skip this node
          // until it is cleared.
          if (!XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(174369), false))
          {
            int entryId = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(158156), -1);
            // Expansion starts at level 1000, which sends entries without children to the
            // attachment branch of AddEntryNodes, below 5000.
            int level = remoteTableLimit_;
            node.SetAttribute(StringDecoder.DecodeString(174369), StringDecoder.DecodeString(9280));
            // Without an entry id, a named entry is looked up and may carry its own starting
            // level; an unnamed one uses the store's minimum id.
            if (entryId == -1)
            {
              string entryName = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174388), "");
              if (!string.IsNullOrEmpty(entryName))
              {
                entryId = ConfiguredApplication.Instance.Store.ConfigStore.GetCountByName(entryName);
                level = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(151595), level);
              }
              else
              {
                entryId = ConfiguredApplication.Instance.Store.GetMinId();
              }
            }
            // A positive id starts a fresh expansion with an empty set of visited ids. Otherwise
            // the node is removed from the document.
            if (entryId > 0)
            {
              fetchedRemoteTables_ = new Collection<int>();
              AddEntryNodes(node, entryId, level);
            }
            else
            {
              node.ParentNode.RemoveChild(node);
            }
            changed = true;
          }
        }
        else if (nodeType == StringDecoder.DecodeString(174405))
        {
          string titlePath = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174434), null);
          // For each matching id, its child files are listed, except those whose description
          // equals one fixed value.
          foreach (int id in GetMatchingIds(node))
          {
            CacheItem cacheItem = ConfiguredApplication.Instance.Store.ConfigStore.GetPageRecord(id);
            int fileNumber = 1;
            Collection<FileEntry> files = ConfiguredApplication.Instance.Store.ConfigStore.GetChildEntries(id);
            if (files != null)
            {
              foreach (FileEntry file in files)
              {
                if (file.Description != StringDecoder.DecodeString(74404))
                {
                  string fileTitle = null;
                  // The title is taken from the cached page document through the node's XPath.
                  // From the second file on, a bracketed number is appended, so the third included
                  // file gets title, open, 3, close.
                  if (cacheItem != null && cacheItem.Document != null && !string.IsNullOrEmpty(titlePath))
                  {
                    XmlNode titleNode = cacheItem.Document.SelectSingleNode(titlePath);
                    if (titleNode != null)
                    {
                      fileTitle = titleNode.Value;
                      if (fileNumber > 1)
                      {
                        fileTitle = string.Concat(fileTitle, StringDecoder.DecodeString(66374), fileNumber.ToString(), StringDecoder.DecodeString(66379));
                      }
                    }
                  }
                  // With no page title, the file's description is used.
                  if (string.IsNullOrEmpty(fileTitle))
                  {
                    fileTitle = file.Description;
                  }
                  string filePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, file.FileName);
                  string label = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(92509), StringDecoder.DecodeString(174317));
                  XmlElement fileNode = CreateFileNode(node, fileTitle, file.Description, filePath, label);
                  xmlElement.InsertBefore(fileNode, node);
                  // The counter advances only for files that were added, so skipped files leave no
                  // gaps in the numbering.
                  fileNumber++;
                }
              }
            }
          }
          node.SetAttribute(StringDecoder.DecodeString(174196), StringDecoder.DecodeString(9280));
          changed = true;
        }
        else if (nodeType == StringDecoder.DecodeString(174455))
        {
          // Same run-once guard as the entry branch.
          if (!XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(174369), false))
          {
            node.SetAttribute(StringDecoder.DecodeString(174369), StringDecoder.DecodeString(9280));
            bool includeAll = XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(147139), false);
            // An extra clause is formatted into the query unless the node asks for all rows.
            string query = string.Format(StringDecoder.DecodeString(174507), !includeAll ? StringDecoder.DecodeString(174608) : "");
            EntryList entries = ConfiguredApplication.Instance.Store.SearchPages(StringDecoder.DecodeString(174615), query);
            // The default level -1 is below every threshold. AddListNodes then adds no list nodes,
            // and AddRangeNodes adds only the target-0 range node.
            int level = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(151595), -1);
            AddListNodes(node, entries, level);
            changed = true;
          }
        }

        // User-only nodes are marked for any user other than the default one.
        if (userOnly && !ConfiguredApplication.Instance.IsDefaultUser)
        {
          node.SetAttribute(StringDecoder.DecodeString(174196), StringDecoder.DecodeString(9280));
          changed = true;
        }
        if (modeDependent)
        {
          // In the special display mode, a node with the marker child has its kind replaced by a
          // fixed kind, and the old kind is appended as a saved element.
          if (displayMode == magicNumber)
          {
            if (node.SelectSingleNode(StringDecoder.DecodeString(150669)) is XmlElement)
            {
              string kind = node.SelectSingleNode(StringDecoder.DecodeString(150308)).InnerText;
              node.RemoveChild(node.SelectSingleNode(StringDecoder.DecodeString(150308)));
              XmlHelper.AppendElement(node.OwnerDocument, node, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(150654));
              XmlHelper.AppendElement(node.OwnerDocument, node, StringDecoder.DecodeString(174682), kind);
            }
          }
          else if (node.SelectSingleNode(StringDecoder.DecodeString(150669)) is XmlElement)
          {
            XmlElement savedKind = node.SelectSingleNode(StringDecoder.DecodeString(174682)) as XmlElement;
            if (savedKind != null)
            {
              string kind = savedKind.InnerText;
              node.RemoveChild(node.SelectSingleNode(StringDecoder.DecodeString(150308)));
              XmlHelper.AppendElement(node.OwnerDocument, node, StringDecoder.DecodeString(150308), kind);
            }
          }
          else
          {
            // A mode-dependent node without the marker child is removed in every mode but the
            // special one.
            node.ParentNode.RemoveChild(node);
          }
        }
      }

      if (changed)
      {
        // Selecting again picks up inserted nodes and drops removed ones, which the first
        // selection would not reflect.
        result = root.SelectNodes(selectPath);
      }
      // Equal indices tell the next call on the same page not to clear generated nodes.
      newWebCopiesIndex = browserType_;
      return result;
    }

    /// <summary>
    /// Tallies per-id menu values. Each distinct text gets one node, and every occurrence adds one
    /// to that node's count attribute, which RenderPage shows as the badge count.
    /// </summary>
    private void AddMenuNodesForIds(Collection<int> ids, XmlElement node, XmlElement template, Dictionary<string, XmlElement> menuNodes, List<string> keys, string source)
    {
      foreach (int id in ids)
      {
        foreach (MenuItem menuItem in ConfiguredApplication.Instance.Store.ReadField(id, source))
        {
          // A null text is counted under the empty name.
          string name = menuItem.Text ?? "";
          if (!menuNodes.ContainsKey(name))
          {
            // One reserved name builds a catch-all node instead. Its title comes from a template
            // attribute with a fixed default, and it takes the template's settings.
            if (name == StringDecoder.DecodeString(174711))
            {
              XmlElement otherNode = CreateMenuNode(node, XmlHelper.ReadAttribute(template, StringDecoder.DecodeString(174728), StringDecoder.DecodeString(174753)), "", StringDecoder.DecodeString(68224), StringDecoder.DecodeString(68224), menuItem.Key);
              otherNode.SetAttribute(StringDecoder.DecodeString(154038), StringDecoder.DecodeString(9280));
              otherNode.SetAttribute(StringDecoder.DecodeString(154049), "");
              menuNodes.Add(StringDecoder.DecodeString(174711), otherNode);
              keys.Add(StringDecoder.DecodeString(174711));
              if (template != null)
              {
                XmlElement templateSettings = template.SelectSingleNode(StringDecoder.DecodeString(150419)) as XmlElement;
                if (templateSettings != null)
                {
                  XmlElement nodeSettings = otherNode.SelectSingleNode(StringDecoder.DecodeString(150419)) as XmlElement;
                  if (nodeSettings != null)
                  {
                    nodeSettings.InnerXml = templateSettings.InnerXml;
                  }
                }
              }
            }
            else
            {
              AddMenuNode(node, source, name, menuNodes, keys, id, template, menuItem.Key);
            }
          }
          // Runs for new and existing names alike, so the first occurrence is counted too.
          XmlElement menuNode = menuNodes[name];
          menuNode.SetAttribute(StringDecoder.DecodeString(173098), (XmlHelper.GetIntAttribute(menuNode, StringDecoder.DecodeString(173098), 0) + 1).ToString());
        }
      }
    }

    /// <summary>
    /// Builds one menu node and registers it under its name; menuNodes must not already hold that
    /// name, since Dictionary.Add throws on a repeated key.
    /// </summary>
    private void AddMenuNode(XmlElement node, string source, string name, Dictionary<string, XmlElement> menuNodes, List<string> keys, int id, XmlElement template, string key)
    {
      string captionSource = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174038), null);
      string title = name;
      // The title is derived from the name only when the source node has a caption source.
      if (!string.IsNullOrEmpty(captionSource))
      {
        if (source == StringDecoder.DecodeString(68092))
        {
          // For one exact source value, the first four characters of the name are dropped; names
          // shorter than that make Substring throw.
          title = name.Substring(4);
        }
        else if (source.StartsWith(StringDecoder.DecodeString(68303)))
        {
          XmlDocument document = ConfiguredApplication.Instance.Store.GetPageXmlById(id);
          if (document != null)
          {
            // Only the text after the first colon is used, as the field to read from the page
            // document for this id.
            string field = source.Split(':')[1];
            if (!string.IsNullOrEmpty(field))
            {
              title = XmlHelper.ReadAttribute(document.SelectSingleNode(StringDecoder.DecodeString(3107) + field) as XmlElement, StringDecoder.DecodeString(68316));
            }
          }
        }
        else if (source.StartsWith(StringDecoder.DecodeString(67965)) || source.StartsWith(StringDecoder.DecodeString(67984)) || source.StartsWith(StringDecoder.DecodeString(68003)))
        {
          title = name;
        }
        else if (source.StartsWith(StringDecoder.DecodeString(68045)))
        {
          // The title is the text after the first separator. IndexOf returns -1 when there is
          // none, so +1 starts at 0 and the whole name is kept.
          title = name.Substring(name.IndexOf(StringDecoder.DecodeString(3782)) + 1);
        }
        else
        {
          CacheItem cacheItem = ConfiguredApplication.Instance.Store.GetCacheItem(id);
          title = PageCache.ResolveText(captionSource, cacheItem.Document, id);
        }
      }
      bool usedDefault = false;
      if (string.IsNullOrEmpty(title))
      {
        // With no title, the node's default caption is used, and the template's settings are
        // copied onto the new node below.
        title = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174073), null);
        usedDefault = true;
      }
      XmlElement menuNode = CreateMenuNode(node, title, "", name, source, key);
      // The count starts from a fixed value. AddMenuNodesForIds then adds one for each occurrence.
      menuNode.SetAttribute(StringDecoder.DecodeString(173098), StringDecoder.DecodeString(4827));
      menuNodes.Add(name, menuNode);
      keys.Add(name);
      if (usedDefault && template != null)
      {
        XmlElement templateSettings = template.SelectSingleNode(StringDecoder.DecodeString(150419)) as XmlElement;
        if (templateSettings != null)
        {
          XmlElement nodeSettings = menuNode.SelectSingleNode(StringDecoder.DecodeString(150419)) as XmlElement;
          if (nodeSettings != null)
          {
            nodeSettings.InnerXml = templateSettings.InnerXml;
          }
        }
      }
    }

    /// <summary>
    /// Runs a search built from the node's kind, archived flag and options. Rows are filtered on
    /// their row id, but another column is collected. The filter comes from a table id attribute
    /// when present, otherwise from a filter element.
    /// </summary>
    private Collection<int> GetMatchingIds(XmlElement node)
    {
      Collection<int> ids = new Collection<int>();
      IdFilter filter = null;
      int tableId = XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(127797), -1);
      if (tableId != -1)
      {
        filter = new IdFilter(tableId, App.Files.SwitchState.Off);
      }
      else
      {
        XmlNode filterNode = node.SelectSingleNode(StringDecoder.DecodeString(138257));
        if (filterNode != null)
        {
          filter = new IdFilter(filterNode);
        }
      }
      ParsedSource options = new ParsedSource(node);
      // The using blocks dispose the command and reader even when reading throws.
      using (SqliteCommand command = ConfiguredApplication.Instance.Store.ConfigStore.CreateSearchCommand(ConfiguredApplication.Instance.UserId, StringDecoder.DecodeString(156839), KindParser.ParseKind(node), XmlHelper.GetBoolAttribute(node, StringDecoder.DecodeString(93499), false), options))
      {
        using (SqliteDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            int rowId = SqliteStore.ToInt32(reader[StringDecoder.DecodeString(66353)]);
            if (filter == null || filter.Matches(rowId))
            {
              ids.Add(SqliteStore.ToInt32(reader[StringDecoder.DecodeString(3934)]));
            }
          }
        }
      }
      return ids;
    }

    /// <summary>
    /// Removes nodes at two fixed paths, the ones page 0 generates again on each build.
    /// </summary>
    private void RemoveGeneratedNodes(XmlElement root)
    {
      RemoveNodes(root, StringDecoder.DecodeString(174770));
      RemoveNodes(root, StringDecoder.DecodeString(174833));
    }

    private void RemoveNodes(XmlElement root, string xpath)
    {
      XmlNodeList found = root.SelectNodes(xpath);
      // The path is evaluated again after each removal and the first match removed, until none are
      // left.
      while (found.Count > 0)
      {
        found[0].ParentNode.RemoveChild(found[0]);
        found = root.SelectNodes(xpath);
      }
    }

    /// <summary>
    /// Expands an entry's children into nodes inserted before node and returns how many child nodes
    /// were added, including nested ones, so the caller's levels can move past them.
    /// </summary>
    private int AddEntryNodes(XmlElement node, int entryId, int level)
    {
      int added = 0;
      // Labels are read with defaults, then copied onto every child node, so nested expansions
      // inherit them.
      string label = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174888), StringDecoder.DecodeString(174907));
      string itemLabel = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174932), StringDecoder.DecodeString(174317));
      string rangeLabel = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174951), StringDecoder.DecodeString(164631));
      EntryList entries = ConfiguredApplication.Instance.Store.GetEntries(entryId);
      if (entries != null)
      {
        foreach (ConfigEntry entry in entries)
        {
          string childValue = Application.Store.GetItemValue(entry.Id, StringDecoder.DecodeString(168300));
          int childId = -1;
          int.TryParse(childValue, out childId);
          // An entry whose child id equals its own id is skipped entirely.
          if (childId != entry.Id)
          {
            string entryTitle = Application.Store.GetItemValue(entry.Id, StringDecoder.DecodeString(147139));
            if (string.IsNullOrEmpty(entryTitle))
            {
              entryTitle = entry.Name;
            }
            // added is increased before use, so with level 1000 the first child targets 1001. The
            // recursion starts at level + added, and its count is added in turn.
            if (childId > 0)
            {
              added++;
              XmlElement childNode = CreateChildNode(node, entry.Name, entryTitle, childId, label, level, level + added);
              xmlElement.InsertBefore(childNode, node);
              childNode.SetAttribute(StringDecoder.DecodeString(174888), label);
              childNode.SetAttribute(StringDecoder.DecodeString(174932), itemLabel);
              childNode.SetAttribute(StringDecoder.DecodeString(174951), rangeLabel);
              // A child id is expanded only once per run, even when several entries point to it.
              if (fetchedRemoteTables_.IndexOf(childId) == -1)
              {
                fetchedRemoteTables_.Add(childId);
                added += AddEntryNodes(childNode, childId, level + added);
              }
            }
            // The level picks what each entry becomes: 20000 or more a detail node, 10000 or more
            // a leaf but only for entries without a child, 5000 or more an entry node, and below
            // 5000 one attachment node per file.
            if (level >= limit_2)
            {
              XmlElement detailNode = CreateDetailNode(node, entry.Name, entryTitle, entry.Id, StringDecoder.DecodeString(174970), level);
              xmlElement.InsertBefore(detailNode, node);
            }
            else if (level >= limit_)
            {
              if (childId <= 0)
              {
                XmlElement leafNode = CreateLeafNode(node, entry.Name, entryTitle, entry.Id, StringDecoder.DecodeString(154645), level);
                xmlElement.InsertBefore(leafNode, node);
              }
            }
            else if (level >= listedLimit_)
            {
              XmlElement entryNode = CreateEntryNode(node, entry.Name, entryTitle, entry.Id, itemLabel, level);
              xmlElement.InsertBefore(entryNode, node);
            }
            else
            {
              Collection<FileEntry> files = ConfiguredApplication.Instance.Store.ConfigStore.MergeEntriesByName(StringDecoder.DecodeString(63949), entry.Id);
              if (files != null)
              {
                foreach (FileEntry file in files)
                {
                  string fileName = Misc.BuildFileName(file.FileName, StringDecoder.DecodeString(3782) + file.Id.ToString());
                  string filePath = Misc.CombinePath(ConfiguredApplication.Instance.DataDirectory, fileName);
                  XmlElement attachmentNode = CreateAttachmentNode(node, entry.Name, file.FileName, filePath, itemLabel, level);
                  xmlElement.InsertBefore(attachmentNode, node);
                }
              }
            }
          }
        }
      }
      // Range nodes go in after the entries, before the same node.
      AddRangeNodes(level, node, rangeLabel);
      return added;
    }

    private void AddListNodes(XmlElement node, EntryList entries, int level)
    {
      string rangeLabel = XmlHelper.ReadAttribute(node, StringDecoder.DecodeString(174951), StringDecoder.DecodeString(164631));
      if (entries != null)
      {
        foreach (ConfigEntry entry in entries)
        {
          string entryTitle = Application.Store.GetItemValue(entry.Id, StringDecoder.DecodeString(174979));
          if (string.IsNullOrEmpty(entryTitle))
          {
            entryTitle = entry.Name;
          }
          // 40000 or more adds list nodes showing all rows, 30000 or more adds them without that
          // flag; below 30000 no list nodes are added.
          if (level >= limit_4)
          {
            XmlElement listNode = CreateListNode(node, entry.Name, entryTitle, XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(127797), -1), StringDecoder.DecodeString(174990), level, true, entry.Id);
            xmlElement.InsertBefore(listNode, node);
          }
          else if (level >= limit_3)
          {
            XmlElement listNode = CreateListNode(node, entry.Name, entryTitle, XmlHelper.GetIntAttribute(node, StringDecoder.DecodeString(127797), -1), StringDecoder.DecodeString(174990), level, false, entry.Id);
            xmlElement.InsertBefore(listNode, node);
          }
        }
      }
      AddRangeNodes(level, node, rangeLabel);
    }

    /// <summary>
    /// Adds at most one range node pointing to the highest threshold strictly below level, but none
    /// when level equals a threshold or is below 1000. For example 25000 points to 20000 and 1500
    /// to 1000, while 20000 adds none.
    /// </summary>
    private void AddRangeNodes(int level, XmlElement node, string label)
    {
      if (level >= remoteTableLimit_ && level != limit_4)
      {
        if (level > limit_4)
        {
          XmlElement newredirect = CreateRangeNode(node, StringDecoder.DecodeString(175007), StringDecoder.DecodeString(175050), label, level, limit_4);
          xmlElement.InsertBefore(newredirect, node);
        }
        else if (level != limit_3)
        {
          if (level > limit_3)
          {
            XmlElement newredirect = CreateRangeNode(node, StringDecoder.DecodeString(175117), StringDecoder.DecodeString(175144), label, level, limit_3);
            xmlElement.InsertBefore(newredirect, node);
          }
          else if (level != limit_2)
          {
            if (level > limit_2)
            {
              XmlElement newredirect = CreateRangeNode(node, StringDecoder.DecodeString(175195), StringDecoder.DecodeString(175226), label, level, limit_2);
              xmlElement.InsertBefore(newredirect, node);
            }
            else if (level != limit_)
            {
              if (level > limit_)
              {
                XmlElement newredirect = CreateRangeNode(node, StringDecoder.DecodeString(175281), StringDecoder.DecodeString(175306), label, level, limit_);
                xmlElement.InsertBefore(newredirect, node);
              }
              else if (level != listedLimit_)
              {
                if (level > listedLimit_)
                {
                  XmlElement newredirect = CreateRangeNode(node, StringDecoder.DecodeString(175355), StringDecoder.DecodeString(175388), label, level, listedLimit_);
                  xmlElement.InsertBefore(newredirect, node);
                }
                else if (level > remoteTableLimit_)
                {
                  XmlElement newredirect = CreateRangeNode(node, StringDecoder.DecodeString(175445), StringDecoder.DecodeString(175494), label, level, remoteTableLimit_);
                  xmlElement.InsertBefore(newredirect, node);
                }
              }
            }
          }
        }
      }
      // A range node targeting level 0 is always added last.
      XmlElement defaultRedirect = CreateRangeNode(node, StringDecoder.DecodeString(175567), StringDecoder.DecodeString(175608), label, level, 0);
      xmlElement.InsertBefore(defaultRedirect, node);
    }

    private void ClearGeneratedNodes(XmlElement root)
    {
      // Removes nodes at a fixed path and clears the marker attribute from one node, so it can be
      // processed again.
      RemoveNodes(root, StringDecoder.DecodeString(175673));
      XmlElement processedNode = root.SelectSingleNode(StringDecoder.DecodeString(175724)) as XmlElement;
      if (processedNode != null)
      {
        processedNode.RemoveAttribute(StringDecoder.DecodeString(174196));
      }
    }

    private XmlElement CreateFileNode(XmlElement owner, string title, string subtitle, string filePath, string label)
    {
      // Creates the node without inserting it; the caller inserts it. label goes into the child
      // RenderPage reads as the image name.
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement fileNode = document.CreateElement(StringDecoder.DecodeString(6257));
      fileNode.SetAttribute(StringDecoder.DecodeString(175783), StringDecoder.DecodeString(9280));
      fileNode.SetAttribute(StringDecoder.DecodeString(151635), StringDecoder.DecodeString(9280));
      XmlHelper.AppendElement(document, fileNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, fileNode, StringDecoder.DecodeString(173077), subtitle);
      XmlHelper.AppendElement(document, fileNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, fileNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151610));
      XmlHelper.AppendElement(document, fileNode, StringDecoder.DecodeString(109328), filePath);
      return fileNode;
    }

    /// <summary>
    /// The type attribute matches BuildNodes' folder branch, so this node is expanded like a
    /// configured folder once selected.
    /// </summary>
    private XmlElement CreateFolderNode(XmlElement owner, string title, string subtitle, int entryId, string label)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement folderNode = document.CreateElement(StringDecoder.DecodeString(6257));
      folderNode.SetAttribute(StringDecoder.DecodeString(175783), StringDecoder.DecodeString(9280));
      folderNode.SetAttribute(StringDecoder.DecodeString(158156), entryId.ToString());
      folderNode.SetAttribute(StringDecoder.DecodeString(151595), StringDecoder.DecodeString(2701));
      folderNode.SetAttribute(StringDecoder.DecodeString(174219), StringDecoder.DecodeString(174294));
      XmlHelper.AppendElement(document, folderNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, folderNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, folderNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151574));
      return folderNode;
    }

    private XmlElement CreateEntryNode(XmlElement owner, string title, string subtitle, int entryId, string label, int level)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement entryNode = document.CreateElement(StringDecoder.DecodeString(6257));
      entryNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(173077), subtitle);
      XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(64577), entryId);
      XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(366), label);
      // An entry the store lacks gets one kind. A present entry gets the kind the mode-dependent
      // swap uses, plus a setting element.
      if (!ConfiguredApplication.theApp.Store.HasEntry(entryId))
      {
        XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151714));
      }
      else
      {
        XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(150654));
        XmlHelper.AppendElement(document, entryNode, StringDecoder.DecodeString(150419), StringDecoder.DecodeString(175811));
      }
      return entryNode;
    }

    /// <summary>
    /// showAll is written as "True" or "False" by bool.ToString. The child-page count for the entry
    /// is queried each time a node is built.
    /// </summary>
    private XmlElement CreateListNode(XmlElement owner, string title, string subtitle, int tableId, string label, int level, bool showAll, int entryId)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement listNode = document.CreateElement(StringDecoder.DecodeString(6257));
      listNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(149991));
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(138257), tableId);
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(153439), StringDecoder.DecodeString(9280));
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(153470), StringDecoder.DecodeString(9280));
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(153499), StringDecoder.DecodeString(9280));
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(153719), StringDecoder.DecodeString(9280));
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(175870), entryId);
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(175945), StringDecoder.DecodeString(176000));
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(176007), ConfiguredApplication.Instance.Store.GetChildPages(entryId).Count);
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(176086), showAll.ToString());
      XmlHelper.AppendElement(document, listNode, StringDecoder.DecodeString(173077), subtitle);
      return listNode;
    }

    /// <summary>
    /// Detail nodes carry the entry id and a kind of their own, and are made only for levels of
    /// 20000 or more.
    /// </summary>
    private XmlElement CreateDetailNode(XmlElement owner, string title, string subtitle, int entryId, string label, int level)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement detailNode = document.CreateElement(StringDecoder.DecodeString(6257));
      detailNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      XmlHelper.AppendElement(document, detailNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, detailNode, StringDecoder.DecodeString(173077), subtitle);
      XmlHelper.AppendElement(document, detailNode, StringDecoder.DecodeString(64577), entryId);
      XmlHelper.AppendElement(document, detailNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, detailNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151841));
      return detailNode;
    }

    /// <summary>
    /// Unlike the other builders, this one inserts its node. The node gets the table kind and two
    /// settings, the second being the value ReadTileQuery reads as Ascending, so RenderPage counts
    /// it through a search.
    /// </summary>
    private XmlElement CreateTableNode(XmlElement template, string title, string subtitle, string tableName, string filter, int level, bool isPrimary, string caption, string captionSource, string captionDefault, bool isLocked)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement tableNode = document.CreateElement(StringDecoder.DecodeString(6257));
      tableNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      tableNode.SetAttribute(StringDecoder.DecodeString(175783), StringDecoder.DecodeString(9280));
      tableNode.SetAttribute(StringDecoder.DecodeString(176147), StringDecoder.DecodeString(9280));
      tableNode.SetAttribute(StringDecoder.DecodeString(128135), caption);
      tableNode.SetAttribute(StringDecoder.DecodeString(174038), captionSource);
      tableNode.SetAttribute(StringDecoder.DecodeString(174073), captionDefault);
      tableNode.SetAttribute(StringDecoder.DecodeString(174275), isLocked.ToString());
      string name = title;
      // A suffix is added to the title for any filter other than the first fixed one, so paired
      // tiles get different titles.
      if (!string.IsNullOrEmpty(filter) && filter != StringDecoder.DecodeString(6342))
      {
        name += StringDecoder.DecodeString(176178);
      }
      if (XmlHelper.GetBoolAttribute(template, StringDecoder.DecodeString(93499), false))
      {
        tableNode.SetAttribute(StringDecoder.DecodeString(93499), StringDecoder.DecodeString(9280));
      }
      XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(5158), name);
      XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(366), StringDecoder.DecodeString(176195));
      XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(124895));
      XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(150419), StringDecoder.DecodeString(176222));
      XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(150419), StringDecoder.DecodeString(150438));
      if (!string.IsNullOrEmpty(filter))
      {
        XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(174156), filter);
      }
      XmlHelper.AppendElement(document, tableNode, StringDecoder.DecodeString(173077), subtitle);
      XmlElement filterNode = XmlHelper.AppendElementWithAttribute(document, tableNode, StringDecoder.DecodeString(138257), StringDecoder.DecodeString(7172), StringDecoder.DecodeString(176257));
      XmlHelper.AppendElementWithAttribute(document, filterNode, StringDecoder.DecodeString(153567), StringDecoder.DecodeString(6761), tableName);
      // With a template, the template's extras are cloned in and the node is inserted right after
      // it. A primary node also adds its table name to the template's filter of one type, creating
      // that filter if missing.
      if (template != null)
      {
        XmlElement templateExtras = template.SelectSingleNode(StringDecoder.DecodeString(176272)) as XmlElement;
        if (templateExtras != null)
        {
          XmlHelper.CloneElementAppend(tableNode, templateExtras);
        }
        xmlElement.InsertAfter(tableNode, template);
        if (isPrimary)
        {
          XmlElement templateFilter = template.SelectSingleNode(StringDecoder.DecodeString(138257)) as XmlElement;
          if (templateFilter == null)
          {
            templateFilter = XmlHelper.AppendElementWithAttribute(document, template, StringDecoder.DecodeString(138257), StringDecoder.DecodeString(7172), StringDecoder.DecodeString(176291));
          }
          if (XmlHelper.ReadAttribute(templateFilter, StringDecoder.DecodeString(7172), "") == StringDecoder.DecodeString(176291))
          {
            XmlHelper.AppendElementWithAttribute(document, templateFilter, StringDecoder.DecodeString(153567), StringDecoder.DecodeString(6761), tableName);
          }
        }
      }
      else
      {
        // Without a template, the node goes before a fixed sibling.
        xmlElement.InsertBefore(tableNode, xmlElement.SelectSingleNode(StringDecoder.DecodeString(176306)));
      }
      return tableNode;
    }

    /// <summary>
    /// Copies the source node's children, then replaces title and subtitle, so the source must have
    /// both. The generated flag it sets makes BuildNodes skip this node as a menu source.
    /// </summary>
    private XmlElement CreateMenuNode(XmlElement sourceNode, string title, string subtitle, string name, string source, string key)
    {
      XmlElement menuNode = xmlElement.OwnerDocument.CreateElement(StringDecoder.DecodeString(6257));
      menuNode.InnerXml = sourceNode.InnerXml;
      menuNode.SelectSingleNode(StringDecoder.DecodeString(5158)).InnerText = title;
      menuNode.SelectSingleNode(StringDecoder.DecodeString(173077)).InnerText = subtitle;
      menuNode.SetAttribute(StringDecoder.DecodeString(128160), name);
      menuNode.SetAttribute(StringDecoder.DecodeString(128135), source);
      menuNode.SetAttribute(StringDecoder.DecodeString(174252), StringDecoder.DecodeString(9280));
      menuNode.SetAttribute(StringDecoder.DecodeString(173098), StringDecoder.DecodeString(4827));
      menuNode.SetAttribute(StringDecoder.DecodeString(175783), StringDecoder.DecodeString(9280));
      menuNode.SetAttribute(StringDecoder.DecodeString(156420), key);
      if (XmlHelper.GetBoolAttribute(sourceNode, StringDecoder.DecodeString(93499), false))
      {
        menuNode.SetAttribute(StringDecoder.DecodeString(93499), StringDecoder.DecodeString(9280));
      }
      return menuNode;
    }

    /// <summary>
    /// Leaf nodes use the kind RenderPage highlights.
    /// </summary>
    private XmlElement CreateLeafNode(XmlElement owner, string title, string subtitle, int entryId, string label, int level)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement leafNode = document.CreateElement(StringDecoder.DecodeString(6257));
      leafNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      XmlHelper.AppendElement(document, leafNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, leafNode, StringDecoder.DecodeString(173077), subtitle);
      XmlHelper.AppendElement(document, leafNode, StringDecoder.DecodeString(64577), entryId);
      XmlHelper.AppendElement(document, leafNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, leafNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151824));
      return leafNode;
    }

    /// <summary>
    /// Same children as CreateFileNode, plus the level attribute.
    /// </summary>
    private XmlElement CreateAttachmentNode(XmlElement owner, string title, string subtitle, string filePath, string label, int level)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement attachmentNode = document.CreateElement(StringDecoder.DecodeString(6257));
      attachmentNode.SetAttribute(StringDecoder.DecodeString(151635), StringDecoder.DecodeString(9280));
      attachmentNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      XmlHelper.AppendElement(document, attachmentNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, attachmentNode, StringDecoder.DecodeString(173077), subtitle);
      XmlHelper.AppendElement(document, attachmentNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, attachmentNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151610));
      XmlHelper.AppendElement(document, attachmentNode, StringDecoder.DecodeString(109328), filePath);
      return attachmentNode;
    }

    /// <summary>
    /// The target is stored in the attribute BuildNodes reads as the starting level of entry and
    /// list expansions.
    /// </summary>
    private XmlElement CreateRangeNode(XmlElement owner, string title, string subtitle, string label, int level, int targetLevel)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement rangeNode = document.CreateElement(StringDecoder.DecodeString(6257));
      rangeNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      rangeNode.SetAttribute(StringDecoder.DecodeString(151595), targetLevel.ToString());
      XmlHelper.AppendElement(document, rangeNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, rangeNode, StringDecoder.DecodeString(173077), subtitle);
      XmlHelper.AppendElement(document, rangeNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, rangeNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151574));
      return rangeNode;
    }

    private XmlElement CreateChildNode(XmlElement owner, string title, string subtitle, int childId, string label, int level, int targetLevel)
    {
      XmlDocument document = xmlElement.OwnerDocument;
      XmlElement childNode = document.CreateElement(StringDecoder.DecodeString(6257));
      childNode.SetAttribute(StringDecoder.DecodeString(151595), targetLevel.ToString());
      childNode.SetAttribute(StringDecoder.DecodeString(175802), level.ToString());
      XmlHelper.AppendElement(document, childNode, StringDecoder.DecodeString(5158), title);
      XmlHelper.AppendElement(document, childNode, StringDecoder.DecodeString(366), label);
      XmlHelper.AppendElement(document, childNode, StringDecoder.DecodeString(150308), StringDecoder.DecodeString(151574));
      // The subtitle is added only when it is present and differs from the title.
      if (!string.IsNullOrEmpty(subtitle) && subtitle != title)
      {
        XmlHelper.AppendElement(document, childNode, StringDecoder.DecodeString(173077), subtitle);
      }
      return childNode;
    }
  }
}
