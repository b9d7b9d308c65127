/*
 * Reads and writes page records through the shared helper in the field database, turning rows into
 * ListItemRecord objects, strings, Guid lists, menu items and XML documents. Page references
 * branch on a decoded prefix: references that start with it take the Guid path, and others are
 * parsed as integers. Name lookups first try a query built from the application's configured
 * setting value. They fall back to a plain keyed lookup when that setting is empty or the first
 * result is empty. Save methods pick one of two command texts depending on whether pageId is -1,
 * bind both keys as Guid parameters and return the scalar Guid result.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Xml;

using Storage;

namespace App
{
public partial class PageRepository:IDocumentStore,IDocumentCache
	{public ListItemRecord GetPageRecord(Guid id)
	{ListItemRecord record=null;
	// An empty Guid skips the query and returns null; null also comes back when no command is
	// created or no row matches.
	if(id!=Guid.Empty)
	{SqliteCommand command=database.CreateSelectByIdCommand(id);
	if(command!=null)
	{SqliteDataReader reader=command.ExecuteReader();
	// Only the first row is read, and any further matching rows are ignored.
	if(reader.Read())
	{record=new ListItemRecord();
	record.SourceId=SqliteStore.ToInt32(reader[StringDecoder.DecodeString(69216)]);
	record.SecondaryId=SqliteStore.ToInt32(reader[StringDecoder.DecodeString(69237)]);
	record.Timestamp=SqliteStore.ToDateTime(reader[StringDecoder.DecodeString(69258)]);
	// The two key columns and the active flag may hold DBNull, and in that case the record keeps
	// its default values for those properties.
	if(reader[StringDecoder.DecodeString(69281)]!=DBNull.Value)
	{record.PrimaryKey=SqliteStore.ToGuid(reader[StringDecoder.DecodeString(69281)]);
	}
	if(reader[StringDecoder.DecodeString(69316)]!=DBNull.Value)
	{record.SecondaryKey=SqliteStore.ToGuid(reader[StringDecoder.DecodeString(69316)]);
	}
	if(reader[StringDecoder.DecodeString(69351)]!=DBNull.Value)
	{record.IsActive=SqliteStore.ToBoolean(reader[StringDecoder.DecodeString(69351)]);
	}
	record.Ordinal=SqliteStore.ToInt32(reader[StringDecoder.DecodeString(64598)]);
	}
	reader.Close();
	command.Dispose();
	}
	}
	return record;
	}
	public string GetScalarText(string fieldName,string key)
	{string result="";
	// An empty key returns the empty string without running a query. The cast accepts a string or
	// null scalar result only.
	if(key!="")
	{SqliteCommand command=database.CreateKeyedCommand(fieldName,key);
	if(command!=null)
	{result=(string)(command.ExecuteScalar());
	command.Dispose();
	}
	}
	return result;
	}
	/// <summary>
	/// The count comes from building the full Guid list that GetChildIds also returns.
	/// </summary>
	public int GetChildCount(Guid id)
	{return database.SelectChildIds(id).Count;
	}
	/// <summary>
	/// Fills a decoded template with the id, the column name and the configured setting value, then
	/// passes the resulting text to database.Lookup.
	/// </summary>
	private string BuildPath(string columnName,int id)
	{return database.Lookup(string.Format(StringDecoder.DecodeString(69376),id,columnName,nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue));
	}
	public string GetLocalizedName(int id)
	{string name=null;
	// With no setting value, or when the setting-based lookup gives null or empty, the fallback
	// looks up the decoded prefix plus the id text. For example, id 42 appends "42".
	if(!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue))
	{name=BuildPath(StringDecoder.DecodeString(69582),id);
	if(!string.IsNullOrEmpty(name))
	{return name;
	}
	}
	return database.Lookup(StringDecoder.DecodeString(69587)+id.ToString());
	}
	public int ExecuteCount(string filter)
	{return database.Measure(string.Format(StringDecoder.DecodeString(69704),filter));
	}
	public string ResolvePage(string pageReference)
	{if(pageReference.StartsWith(StringDecoder.DecodeString(69831)))
	{return LoadPageByGuidText(pageReference);
	}
	// A reference that neither starts with the prefix nor parses as an integer, such as "abc",
	// yields the empty string.
	int pageId=-1;
	if(int.TryParse(pageReference,out pageId))
	{return GetPageNameById(pageId);
	}
	return "";
	}
	public string ResolvePageName(string pageReference)
	{ContextInfo item=null;
	// Unlike ResolvePage, this uses the Guid constructor and int.Parse, so a malformed reference
	// throws instead of returning empty.
	if(pageReference.StartsWith(StringDecoder.DecodeString(69831)))
	{item=GetItem(new Guid(pageReference));
	}
	else
	{item=GetItem(int.Parse(pageReference));
	}
	if(item!=null)
	{return item.FirstValue;
	}
	return "";
	}
	public string GetPageNameById(int pageId)
	{string name=null;
	// Same two-step lookup as GetLocalizedName, with a different decoded column name.
	if(!string.IsNullOrEmpty(nornedex.General.Forms.ConfiguredApplication.theApp.AppSettingValue))
	{name=BuildPath(StringDecoder.DecodeString(63949),pageId);
	if(!string.IsNullOrEmpty(name))
	{return name;
	}
	}
	return database.Lookup(StringDecoder.DecodeString(69834)+pageId.ToString());
	}
	private string LoadPageByGuidText(string guidText)
	{Guid pageGuid=Guid.Empty;
	// If the raw text does not parse, the prefix and a second decoded string are stripped and
	// parsing is retried. If both attempts fail, pageGuid stays Guid.Empty and the empty string is
	// returned.
	if(!Guid.TryParse(guidText,out pageGuid))
	{bool parsed=Guid.TryParse(guidText.Replace(StringDecoder.DecodeString(69831),"").Replace(StringDecoder.DecodeString(69937),""),out pageGuid);
	}
	if(pageGuid!=Guid.Empty)
	{SqliteCommand command=database.CreateCommand(StringDecoder.DecodeString(69940));
	database.AddGuidParameter(command,StringDecoder.DecodeString(65035),pageGuid);
	return database.ReadCommandString(command);
	}
	return "";
	}
	public void LoadTree(ViewHolder view,int id,EventHandler handler)
	{SqliteCommand command=database.CreateRecentCommand(id);
	if(command!=null)
	{SqliteDataReader reader=command.ExecuteReader();
	while(reader.Read())
	{MenuItem item=view.AddItem(reader[StringDecoder.DecodeString(70074)].ToString(),handler);
	}
	reader.Close();
	command.Dispose();
	}
	command=database.CreateCommand(StringDecoder.DecodeString(70097)+id.ToString()+StringDecoder.DecodeString(70216));
	if(command!=null)
	{SqliteDataReader reader=command.ExecuteReader();
	while(reader.Read())
	{MenuItem childItem=view.AddItem(reader[StringDecoder.DecodeString(70074)].ToString(),handler);
	}
	reader.Close();
	command.Dispose();
	}
	}
	public SettingsDocument2 LoadDocument(int documentId)
	{string xml=database.Lookup(StringDecoder.DecodeString(70307)+documentId.ToString());
	// An empty lookup result returns null; otherwise the text must be well-formed XML or LoadXml
	// throws.
	if(xml=="")
	{return null;
	}
	SettingsDocument2 document=new SettingsDocument2();
	document.LoadXml(xml);
	return document;
	}
	public Guid SavePage(int ownerId,int parentId,int typeId,int pageId,Guid firstKey,Guid secondKey)
	{SqliteCommand command=null;
	// A pageId of -1 selects the second template, which has no id suffix. Any other value appends
	// the id to the first template. The keys are formatted into the text and are also bound as
	// parameters.
	if(pageId!=-1)
	{command=database.CreateCommand(string.Format(StringDecoder.DecodeString(70398)+pageId.ToString(),ownerId,parentId,typeId,firstKey,secondKey));
	}
	else
	{command=database.CreateCommand(string.Format(StringDecoder.DecodeString(70902),ownerId,parentId,typeId,firstKey,secondKey));
	}
	database.AddGuidParameter(command,StringDecoder.DecodeString(71368),firstKey);
	database.AddGuidParameter(command,StringDecoder.DecodeString(71403),secondKey);
	return database.ExecuteScalarGuid(command);
	}
	public Guid FindPageId(int ownerId,int pageNumber)
	{return database.ReadGuidSetting(string.Format(StringDecoder.DecodeString(71438),ownerId,pageNumber));
	}
	public Guid SavePageVersion(int ownerId,int parentId,int typeId,DateTime timestamp,int pageId,Guid firstKey,Guid secondKey)
	{string timestampText=timestamp.ToString(StringDecoder.DecodeString(71613));
	string columnName=StringDecoder.DecodeString(71634);
	SqliteCommand command=null;
	if(pageId!=-1)
	{command=database.CreateCommand(string.Format(StringDecoder.DecodeString(71669)+pageId.ToString(),ownerId,parentId,typeId,timestampText,firstKey,secondKey,columnName));
	}
	else
	{command=database.CreateCommand(string.Format(StringDecoder.DecodeString(72209),ownerId,parentId,typeId,timestampText,firstKey,secondKey,columnName));
	}
	database.AddGuidParameter(command,StringDecoder.DecodeString(71368),firstKey);
	database.AddGuidParameter(command,StringDecoder.DecodeString(71403),secondKey);
	return database.ExecuteScalarGuid(command);
	}
	public XmlDocument LoadWorkingDocument(Guid pageGuid)
	{SqliteCommand command=database.CreateCommand(StringDecoder.DecodeString(72711));
	database.AddGuidParameter(command,StringDecoder.DecodeString(7309),pageGuid);
	return ReadXmlDocument(command);
	}	
	public XmlDocument LoadBackupDocument(Guid pageGuid)
	{SqliteCommand command=database.CreateCommand(StringDecoder.DecodeString(72838));
	database.AddGuidParameter(command,StringDecoder.DecodeString(7309),pageGuid);
	return ReadXmlDocument(command);
	}
	private XmlDocument ReadXmlDocument(SqliteCommand command)
	{string xml=database.ReadCommandString(command);
	// Null or empty text returns null rather than an empty document.
	if(string.IsNullOrEmpty(xml))
	{return null;
	}
	XmlDocument document=new XmlDocument();
	// A null XmlResolver stops LoadXml from fetching external entities or DTDs referenced by the
	// stored XML.
	document.XmlResolver=null;
	document.LoadXml(xml);
	return document;
	}
	public List<Guid> GetChildIds(Guid parentId)
	{return database.SelectChildIds(parentId);
	}
	public List<Guid> GetRelatedIds(Guid parentId)
	{return database.SelectRelatedIds(parentId);
	}
	public SqliteConnection GetConnection()
	{return database.Connection;
	}
	/// <summary>
	/// The current user id is converted with Convert.ToInt32 on each call. The three Create methods
	/// differ only in which InsertRecord overload they call and which values they pass.
	/// </summary>
	public Guid CreatePageVersion(int parentId,int documentId,int typeId,DateTime created,Guid firstKey,Guid secondKey,int pageNumber)
	{return database.InsertRecord(parentId,documentId,typeId,created,Convert.ToInt32(nornedex.General.Forms.ConfiguredApplication.Instance.UserId),firstKey,secondKey,pageNumber);
	}
	public Guid CreatePage(int pageNumber)
	{return database.InsertRecord(pageNumber,Convert.ToInt32(nornedex.General.Forms.ConfiguredApplication.Instance.UserId));
	}
	public Guid CreatePageInSite(int pageNumber,int ownerId)
	{return database.InsertRecord(pageNumber,Convert.ToInt32(nornedex.General.Forms.ConfiguredApplication.Instance.UserId),ownerId);
	}
	}
}
