/*
 * Turns the attributes of form XML elements into loaded child processors, cache writes, stored
 * values and merged tag documents. ProcessElement reads an integer tag and a source path from an
 * element. It gathers item values from a section, from the nodes at a path or from a configured
 * entry list, and passes each with a new Guid and an attribute table to the store's LoadProcessor.
 * ResolveKey makes that Guid from ContextId2 when it is set, otherwise from the Context fields.
 * When asked to, it merges the element's numbered attributes into a document through MergeDocument
 * and stores it. Throughout, -1 marks an absent tag or id.
 */
using System;
using System.Collections;
using System.Xml;
using nornedex.General.Forms;
using App.Configuration;
using Storage;
namespace App
{
	public partial class FormXmlProcessor : IPageProvider
	{
		/// <summary>
		/// Always returns true. Nothing happens when the tag attribute is missing or unparsable
		/// (ReadIntAttribute gives -1) or the source path is empty. The branch depends on whether
		/// the path contains a marker substring and on what follows the colon.
		/// </summary>
		private bool ProcessElement(XmlElement poDone, LocationActivity poControlParent, bool pbUpdatable)
		{
			int doc_tag=ReadIntAttribute(poDone,StringDecoder.DecodeString(122624));
			if (doc_tag!=-1)
			{
				string source_path=poDone.GetAttribute(StringDecoder.DecodeString(160446));
				string display_value=poDone.GetAttribute(StringDecoder.DecodeString(178653));
				if (!string.IsNullOrEmpty(source_path))
				{
					// Captured once, so every Guid made in the loops below gets the same
					// timestamp.
					DateTime now=DateTime.Now;
					if (source_path.IndexOf(StringDecoder.DecodeString(4050))!=-1)
					{
						// For example "sec:fld" gives section "sec" and field "fld", while "sec:"
						// gives an empty field and takes the else branch below.
						string[] path_parts=source_path.Split(':');
						string section_path=path_parts[0];
						string field_name=path_parts[1];
						if (!string.IsNullOrEmpty(field_name))
						{
							XmlElement section_node=ReadNodeValue(-1,section_path,0) as XmlElement;
							if (section_node!=null)
							{
								// Each selected child is read for an attribute named by the field
								// plus a suffix; children without it yield -1 and are skipped.
								foreach (XmlElement item_node in section_node.SelectNodes(StringDecoder.DecodeString(63472)))
								{
									int item_tag=XmlHelper.GetIntAttribute(item_node,field_name+StringDecoder.DecodeString(115655),-1);
									if (item_tag!=-1)
									{
										Hashtable attrs=new Hashtable();
										attrs.Add(StringDecoder.DecodeString(178686),item_tag.ToString());
										Guid item_guid=ConfiguredApplication.Instance.GetNewGuid(poControlParent,Context.SourceId,doc_tag,Context.SecondaryId,now,Context.PrimaryKey,Context.SecondaryKey,ContextId2);
										ConfiguredApplication.theApp.Store.LoadProcessor(item_guid,poDone,this,display_value,false,attrs,poControlParent);
									}
								}
							}
						}
						else
						{
							// With no field, the nodes at the section path are read by index. An
							// element contributes an attribute (with a default), and a string node
							// is used as it is. Values equal to that default are skipped.
							int node_count=CountNodes(-1,section_path);
							for (int i=0;i<node_count;i++)
							{
								object node_value=ReadNodeValue(-1,section_path,i);
								string item_tag;
								if (node_value is XmlElement)
								{
									item_tag=XmlHelper.ReadAttribute((XmlElement)node_value,StringDecoder.DecodeString(3100),StringDecoder.DecodeString(2701));
								}
								else
								{
									item_tag=node_value as string;
								}
								if (item_tag!=StringDecoder.DecodeString(2701))
								{
									Hashtable attrs=new Hashtable();
									attrs.Add(StringDecoder.DecodeString(178686),item_tag);
									Guid item_guid=ConfiguredApplication.Instance.GetNewGuid(poControlParent,Context.SourceId,doc_tag,Context.SecondaryId,now,Context.PrimaryKey,Context.SecondaryKey,ContextId2);
									ConfiguredApplication.theApp.Store.LoadProcessor(item_guid,poDone,this,display_value,false,attrs,poControlParent);
								}
							}
						}
					}
					else
					{
						// Without the marker, one value is resolved. For non-reserved sections it
						// is read from the path itself. For reserved sections it is read from
						// ContextId2's cache item, looked up by a reference key.
						string item_value=null;
						if (!SchemaConstants.IsReservedKind(GetSectionName(source_path)))
						{
							object node_value=ReadNodeValue(-1,source_path,0);
							if (node_value is XmlElement)
							{
								item_value=XmlHelper.ReadAttribute((XmlElement)node_value,StringDecoder.DecodeString(3100),null);
							}
							else if (node_value!=null)
							{
								item_value=node_value.ToString();
							}
						}
						else if (ContextId2!=-1)
						{
							CacheItem cache_item=ConfiguredApplication.Instance.Store.GetCacheItem(ContextId2);
							if (cache_item!=null)
							{
								string section_ref=XmlHelper.ReadAttribute(FindSectionDeep(source_path),StringDecoder.DecodeString(105747),"");
								if (!string.IsNullOrEmpty(section_ref))
								{
									// The key is the text between the first and second '$', so
									// "a$b$c" gives "b"; a reference without '$' yields no value.
									string[] ref_parts=section_ref.Split('$');
									if (ref_parts.Length>1)
									{
										string ref_key=ref_parts[1];
										if (!string.IsNullOrEmpty(ref_key))
										{
											item_value=XmlHelper.ReadAttribute(cache_item.Document.SelectSingleNode(string.Format(StringDecoder.DecodeString(178581),ref_key)) as XmlElement,StringDecoder.DecodeString(74677),"");
										}
									}
								}
							}
						}
						// The value must parse as a list id. That list's setting is parsed as a
						// second id, and each entry of that second list is loaded. For example
						// "12" has setting "40", so the entries of list 40 are loaded.
						if (!string.IsNullOrEmpty(item_value))
						{
							int list_id=-1;
							if (int.TryParse(item_value,out list_id))
							{
								string list_setting=ConfiguredApplication.Instance.Store.GetSetting(list_id,StringDecoder.DecodeString(168300));
								if (!string.IsNullOrEmpty(list_setting))
								{
									int entry_list_id=-1;
									if (int.TryParse(list_setting,out entry_list_id) && entry_list_id!=-1)
									{
										foreach (ConfigEntry entry in ConfiguredApplication.Instance.Store.GetEntries(entry_list_id))
										{
											int entry_tag=entry.Id;
											if (entry_tag!=-1)
											{
												Hashtable attrs=new Hashtable();
												attrs.Add(StringDecoder.DecodeString(178686),entry_tag.ToString());
												attrs.Add(StringDecoder.DecodeString(178703),entry.Name);
												// Static resolution also stores a merged document
												// for the entry's Guid.
												Guid entry_guid=ResolveKey(poDone,doc_tag,true);
												ConfiguredApplication.theApp.Store.LoadProcessor(entry_guid,poDone,this,display_value,false,attrs,poControlParent);
												// This runs for every entry, so with no ContextId2
												// the last entry's Guid and flag are the ones left
												// in entryId and isCached.
												if (ContextId2==-1)
												{
													entryId=entry_guid;
													isCached=XmlHelper.GetBoolAttribute(poDone,StringDecoder.DecodeString(104858),false);
													if (isCached)
													{
														ApplyNodeToDocument(poDone,exportRunning,pbUpdatable);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A null element or an empty attribute gives false. Otherwise the lower-cased value is
		/// compared with two literals.
		/// </summary>
		private bool IsTrueAttribute(XmlElement poDone, string psNamedNode, bool pbUpdatable)
		{
			if (poDone!=null)
			{
				string node_name_value=poDone.GetAttribute(psNamedNode);
				if (!string.IsNullOrEmpty(node_name_value))
				{
					return (node_name_value.ToLower()==StringDecoder.DecodeString(2359) || node_name_value.ToLower()==StringDecoder.DecodeString(9280));
				}
			}
			return false;
		}

		/// <summary>
		/// Returns -1 for a null element, a missing or empty attribute, or a value that does not
		/// parse.
		/// </summary>
		private int ReadIntAttribute(XmlElement poDone,string psNamedNode)
		{
			if (poDone!=null)
			{
				string node_name_value=poDone.GetAttribute(psNamedNode);
				if (!string.IsNullOrEmpty(node_name_value)) return ViewHelpers.ParseIntOrDefault(node_name_value,-1);
			}
			return -1;
		}

		/// <summary>
		/// The value is expanded with ExpandTemplate first. One reserved key name is replaced by
		/// BuildKeyName and takes its expiry from the page record's root attribute, falling back to
		/// -1. It also writes a backup copy with an 87600 expiry and the last flag set. Any other
		/// key is written with expiry -1.
		/// </summary>
		private bool SaveEntry(XmlElement poDone,LocationActivity poControlParent,bool pbPersist)
		{
			string key_name=poDone.GetAttribute(StringDecoder.DecodeString(178716));
			string entry_value=ExpandTemplate(poDone.GetAttribute(StringDecoder.DecodeString(178745)),null,poControlParent,null);
			int expiry=-1;
			if (key_name==StringDecoder.DecodeString(178774))
			{
				key_name=BuildKeyName();
				CacheItem cache_item=ConfiguredApplication.Instance.Store.ConfigStore.GetPageRecord(ContextId2);
				if (cache_item!=null)
				{
					expiry=XmlHelper.GetIntAttribute(cache_item.Document.DocumentElement,StringDecoder.DecodeString(109279),-1);
				}
				ConfiguredApplication.Instance.WriteCache(key_name,entry_value,expiry,pbPersist,false);
				string backup_key=BuildBackupKey();
				ConfiguredApplication.Instance.WriteCache(backup_key,entry_value,87600,pbPersist,true);
				return true;
			}
			ConfiguredApplication.Instance.WriteCache(key_name,entry_value,expiry,pbPersist,false);
			return true;
		}

		/// <summary>
		/// The key depends only on SecondaryId, so both keys collide across forms sharing that id.
		/// </summary>
		public string BuildKeyName()
		{
			return StringDecoder.DecodeString(178783)+Context.SecondaryId.ToString();
		}

		/// <summary>
		/// The backup key is the main key with a further prefix, so the two stay paired.
		/// </summary>
		public string BuildBackupKey()
		{
			return StringDecoder.DecodeString(178792)+BuildKeyName();
		}

		/// <summary>
		/// Stores the expanded template under the name held in an attribute of the element, using
		/// the current Context; always returns true.
		/// </summary>
		private bool ApplyValue(XmlElement poDone,LocationActivity poControlParent)
		{
			ConfiguredApplication.Instance.Store.SetValue(Context, poDone.GetAttribute(StringDecoder.DecodeString(178813)),
				ExpandTemplate(poDone.GetAttribute(StringDecoder.DecodeString(178745)),null,poControlParent,null));
			return true;
		}

		/// <summary>
		/// Elements without a parsable tag are ignored; returns true either way.
		/// </summary>
		private bool RemoveEntries(XmlElement poDone,LocationActivity poControlParent)
		{
			int doc_tag=ReadIntAttribute(poDone,StringDecoder.DecodeString(122624));
			if (doc_tag!=-1)
			{
				ProcessElement(poDone,doc_tag,poControlParent);
			}
			return true;
		}

		/// <summary>
		/// With no element and pbStatic false, only a Guid is generated; nothing is stored and the
		/// Guid is dropped.
		/// </summary>
		public void CreateKey(int piClaimTag)
		{
			ResolveKey(null,piClaimTag,false);
		}

		/// <summary>
		/// With ContextId2 set, the Guid comes from it and the tag, and a static document built on
		/// BaseDocument is stored as a page result. Otherwise the Guid comes from the Context
		/// fields and the current time, and a static document built on cachedDocument is stored as
		/// a device setting.
		/// </summary>
		private Guid ResolveKey(XmlElement poDone,int piClaimTag, bool pbStatic)
		{
			int tag_format=ContextId2;
			Guid claim_off_guid;
			if (tag_format!=-1)
			{
				claim_off_guid=ConfiguredApplication.Instance.GetNewGuid(tag_format,piClaimTag);
				if (pbStatic)
				{
					XmlDocument this_disp_tag_misc_xml=MergeDocument(BaseDocument, poDone, claim_off_guid);
					ConfiguredApplication.Instance.StorePageResult(tag_format,piClaimTag,this_disp_tag_misc_xml.OuterXml);
				}
			}
			else
			{
				claim_off_guid=ConfiguredApplication.Instance.GetNewGuid(null,Context.SourceId, piClaimTag ,Context.SecondaryId,DateTime.Now,Context.PrimaryKey,Context.SecondaryKey);
				if (pbStatic)
				{
					XmlDocument claim_off_list=MergeDocument(cachedDocument, poDone, claim_off_guid);
					ConfiguredApplication.Instance.StoreDeviceSetting(claim_off_guid,claim_off_list.OuterXml);
				}
			}
			return claim_off_guid;
		}

		public static void WriteDocument(
			string psTagName
			,int piDisplayTag
			,Guid pnPrimaryKey
			,XmlDocument pdoClaimOffStatic
			,int piSessionNo
			)
		{
			// Builds the page XML from the session number, document, tag, key and name, then saves
			// it under the same session number.
			string s=CacheItem.BuildPageXml(piSessionNo,pdoClaimOffStatic,piDisplayTag,pnPrimaryKey,psTagName);
			ConfiguredApplication.Instance.Store.SaveSession(piSessionNo,s);
		}

		/// <summary>
		/// A null document is replaced by a new one with a fresh root; otherwise the root is found
		/// by name. Each call appends another tag item holding ContextId and the Guid, without
		/// removing earlier ones.
		/// </summary>
		private XmlDocument MergeDocument(XmlDocument pdoClaimOffStatic,XmlElement poDone,Guid pnDispTagGuid)
		{
			XmlElement tags_item;
			if (pdoClaimOffStatic==null)
			{
				pdoClaimOffStatic=new XmlDocument();
				tags_item=pdoClaimOffStatic.CreateElement(StringDecoder.DecodeString(109944));
				pdoClaimOffStatic.AppendChild(tags_item);
			}
			else
			{
				tags_item=(XmlElement)pdoClaimOffStatic.SelectSingleNode(StringDecoder.DecodeString(109944));
			}
			XmlElement tag_item_node=pdoClaimOffStatic.CreateElement(StringDecoder.DecodeString(178840));
			tag_item_node.SetAttribute(StringDecoder.DecodeString(178869),ContextId.ToString());
			tag_item_node.SetAttribute(StringDecoder.DecodeString(178886),pnDispTagGuid.ToString());
			tags_item.AppendChild(tag_item_node);
			if (poDone != null)
			{
				// Attributes numbered 1 to 49 are each checked, so gaps in the numbering are
				// allowed. Names containing a marker substring are skipped. Each value becomes an
				// element name, so it must be a valid XML name or CreateElement throws.
				for (int a=1;a<50;a++)
				{
					string att= poDone.GetAttribute(StringDecoder.DecodeString(64786) + a.ToString());
					if (!string.IsNullOrEmpty(att))
					{
						if(att.IndexOf(StringDecoder.DecodeString(96932)) == -1)
						{
							XmlElement att_item=pdoClaimOffStatic.CreateElement(att);
							if (att==StringDecoder.DecodeString(136009))
							{
								// For this one name, the inner XML of the node at that path is
								// copied instead of a value attribute.
								object source=ReadNodeValue(-1,att,0);
								if (source is XmlElement)
								{
									att_item.InnerXml=((XmlElement)source).InnerXml;
								}
							}
							else if (att==StringDecoder.DecodeString(178901))
							{
								att_item.SetAttribute(StringDecoder.DecodeString(68316),ContextId.ToString());
							}
							else
							{
								string val= ReadValue(att,0,-1);
								att_item.SetAttribute(StringDecoder.DecodeString(68316),val);
							}
							// Any existing child of the same name is replaced, so the root keeps
							// one element per name and the last number wins.
							XmlNode all=tags_item.SelectSingleNode(att);
							if (all!=null)
							{
								tags_item.RemoveChild(all);
							}
							tags_item.AppendChild(att_item);
						}
					}
				}
			}
			return pdoClaimOffStatic;
		}

		/// <summary>
		/// Does the same attribute merge as MergeDocument, but adds no tag item and has no
		/// inner-XML copy case.
		/// </summary>
		private XmlDocument MergeAttributes(XmlDocument pdoClaimOffStatic,XmlElement poDone)
		{
			XmlElement tags_item;
			if (pdoClaimOffStatic==null)
			{
				pdoClaimOffStatic=new XmlDocument();
				tags_item=pdoClaimOffStatic.CreateElement(StringDecoder.DecodeString(109944));
				pdoClaimOffStatic.AppendChild(tags_item);
			}
			else
			{
				tags_item=(XmlElement)pdoClaimOffStatic.SelectSingleNode(StringDecoder.DecodeString(109944));
			}
			if (poDone != null)
			{
				for (int a=1;a<50;a++)
				{
					string att= poDone.GetAttribute(StringDecoder.DecodeString(64786) + a.ToString());
					if (!string.IsNullOrEmpty(att))
					{
						if(att.IndexOf(StringDecoder.DecodeString(96932)) == -1)
						{
							XmlElement att_item=pdoClaimOffStatic.CreateElement(att);
							if (att==StringDecoder.DecodeString(178901))
							{
								att_item.SetAttribute(StringDecoder.DecodeString(68316),ContextId.ToString());
							}
							else
							{
								string val= ReadValue(att,0,-1);
								att_item.SetAttribute(StringDecoder.DecodeString(68316),val);
							}
							XmlNode all=tags_item.SelectSingleNode(att);
							if (all!=null)
							{
								tags_item.RemoveChild(all);
							}
							tags_item.AppendChild(att_item);
						}
					}
				}
			}
			return pdoClaimOffStatic;
		}
	}
}
