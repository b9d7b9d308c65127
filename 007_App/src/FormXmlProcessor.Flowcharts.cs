/*
 * Turns WFL configuration elements under rootNode into saved pages, export checks, registrations
 * and loaded flowcharts, and merges an element into BaseDocument for storage. ProcessFileEntries
 * walks the enabled entries and saves each flowchart it resolves. ProcessFileElement gathers files
 * and allowed groups for CanExportFile. ProcessItemElement picks a flowchart id, loads it and
 * copies title executions into a second processor, falling back to ApplyNodeToDocument when no id
 * is found. Calls share rootNode, ContextId2, entryId, isCached and exportRunning, which records
 * whether an item has already been handled.
 */
using System.Xml;
using App.Configuration;

namespace App
{
	public partial class FormXmlProcessor : IPageProvider
	{
			/// <summary>
			/// Returns true once any SavePhoto call runs; false when no entry matches, no
			/// flowcharts resolve or every flowchart is skipped.
			/// </summary>
			private bool ProcessFileEntries()
			{
				// Under XPath 1.0 a comparison with an absent attribute is false, so only entries
				// that carry an Enabled attribute with a value other than 'false' are selected.
				var fileEntries = rootNode.SelectNodes("WFL[@Enabled!='false']");
				if(fileEntries.Count==0 )
				{
					return false;
				}

				var saved=false;
				string language = nornedex.General.Utilities.Misc.GetStoragePath(
					nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory);


				var entryEnumerator = fileEntries.GetEnumerator();
				while(entryEnumerator .MoveNext()==true)
				{
					var entryElement=(XmlElement)entryEnumerator .Current;
					var nameAttribute = entryElement.GetAttribute("Name");
					var flowchartsAttributes= entryElement.GetAttribute("Flowcharts");

					// SelectNodesByPath can return null, so the null check follows.
					XmlNodeList flowchartElemements = SelectNodesByPath( flowchartsAttributes );



					if( flowchartElemements != null )
					{
						var flowchartEnumerator=flowchartElemements.GetEnumerator();
						while( flowchartEnumerator.MoveNext()==true )
						{
							var flowchartElement = (XmlElement)flowchartEnumerator.Current;


							var flowchartGroupPath=flowchartElement.GetAttribute("GroupPath");
							var  flowchartName=flowchartElement.GetAttribute("Name");
							var path= language+System.IO.Path.DirectorySeparatorChar+flowchartGroupPath;

							// Strips "\" plus the flowchart name from the group path; a result of
							// "/" marks a root flowchart. For example, Name "X" and GroupPath
							// "/\X" give "/". Such flowcharts are skipped only when the owning
							// entry, not the flowchart, has IsExample set.
							if(flowchartGroupPath.Replace(@"\"+flowchartName,"")=="/")
							{
								if(XmlHelper.GetBoolAttribute(entryElement,"IsExample",false))
								{
									continue;
								}
							}
							SavePhoto(nameAttribute,path ,true,0,flowchartGroupPath,-1,null,null,false,null,false);
							saved=true;

						}

					}

				}
				return saved;

			}
			private bool ProcessFileElement(System.Xml.XmlElement element,LocationActivity activity)
			{
				bool useShared=true;
				// The folder is the shared app-data directory plus rootNode.Description in
				// file-name form; OpenSharedFile and FindSharedFile look there.
				string folderPath=nornedex.General.Utilities.Misc.GetAppDataDirectoryChecked(nornedex.General.Forms.ConfiguredApplication.Instance.DataDirectory,useShared)+ System.IO.Path.DirectorySeparatorChar+
					nornedex.General.Utilities.Misc.ToFileName( rootNode.Description);

				
				Files.FileList fileSet =new Files.FileList();
				Files.FileList languageFiles=null;
				// A missing attribute gives "", so the branch is skipped; ToLower makes "True"
				// count.
				if(element.GetAttribute("IsFlowchart","").ToLower()=="true" )
				{
					fileSet.MergeFrom( OpenSharedFile(folderPath, element.GetAttribute(StringDecoder.DecodeString(178114)))  );


					// Kept in languageFiles so these exported pages can be deleted once the export
					// check is done.
					languageFiles=nornedex.General.Forms.ConfiguredApplication.Instance.Store.ExportPages(ContextId);
					fileSet.MergeFrom( languageFiles  );
				}
				if(element.GetAttribute("IsExample","").ToLower()=="true" )
				{
					fileSet.MergeFrom( FindSharedFile(folderPath)  );
				}

				var allowedGroupList=new System.Collections.ArrayList();
				// Split keeps empty pieces, so "A;;B" adds "A", "" and "B".
				string allowedGroups= ExpandTemplate( element.GetAttribute("AllowedGroups"),null,activity,null);

				if(!string.IsNullOrEmpty(allowedGroups) )
				{
					foreach( string allowedGroup in  allowedGroups.Split( ';' ))
					{
						allowedGroupList.Add( allowedGroup );
					}
				}


				if(element.GetAttribute("ApplyAllowedGroupFromModel").ToLower()=="true" )
				{
					// Only properties with a non-empty PropertyName are visited. Each non-"*"
					// alias contributes every non-empty string value read for it.
					foreach(System.Xml.XmlNode propertyNode in rootNode.SelectNodes("WFLPROPERTY[@PropertyName!='']") )
					{
						string fieldAlias = ( (XmlElement)propertyNode  ).GetAttribute("DataModelFieldAlias");
						if(!string.IsNullOrEmpty(fieldAlias) )
						{
							if(fieldAlias!="*" )
							{
								var folderNameCount= CountNodes(-1,fieldAlias);

								for( int folderNameIndex=0 ;folderNameIndex < folderNameCount ;folderNameIndex++  )
								{
                                    string groupName = ReadNodeValue(-1, fieldAlias, folderNameIndex) as string;

									if(!string.IsNullOrEmpty(groupName))
									{
										 allowedGroupList.Add(groupName);
									}
								}
							}
						}
					}
				}

				var flowchartName=ExpandTemplate( element.GetAttribute("Name") ,null,activity,null);
				var flowchartTitle=ExpandTemplate( element.GetAttribute("Title") ,null,activity,null);
				var flowchartDescription=element.GetAttribute("Description");
				// Matched exactly here, so only the lowercase "true" marks an example.
				var isNotExample=element.GetAttribute("IsExample" )!="true";


				bool canExport=CanExportFile(flowchartDescription,allowedGroupList, flowchartName,flowchartTitle ,fileSet,isNotExample);
				// Only set when the IsFlowchart branch ran; deletion happens whatever
				// CanExportFile returned.
				if(languageFiles != null)
				{
					languageFiles.DeleteFiles();
				}


				return canExport;
			}
			/// <summary>
			/// Always returns true. Acts only when the search-variable list is non-empty and lacks
			/// the substring "idOmitted".
			/// </summary>
			private bool ProcessRegistration(System.Xml.XmlElement element, LocationActivity activity)
			{
				var idAssignmentAutomaticSearchVariables = element.GetAttribute("IDAssignmentAutomaticSearchVariables");
				if(!string.IsNullOrEmpty(idAssignmentAutomaticSearchVariables) )
				{
					if(idAssignmentAutomaticSearchVariables.IndexOf("idOmitted" )==-1 )
					{
						string flowchartGroupPath=ExpandTemplate( element.GetAttribute("GroupPath") ,null,activity,null);

						SetChildValue(idAssignmentAutomaticSearchVariables,flowchartGroupPath);


						// Persists both working and backup documents under documentKey after the
						// group path is written.
						var saved = nornedex.General.Forms.ConfiguredApplication.Instance.Store.
							SaveDocuments(documentKey,WorkingDocument,BackupDocument);
					}
				}
				return true;
			}
			/// <summary>
			/// Whether the form's settings name the 5.11 version attribute, under which its
			/// elements then carry their flowchart id.
			/// </summary>
			private bool UsesVersionAttribute()
			{
				return rootNode != null && rootNode.ReadAttribute("Version5.11") != null;
			}
			private bool ProcessItemElement(System.Xml.XmlElement element,bool force,LocationActivity activity)
			{
				// A mapped id of -1 or 0 is rejected. For example, page id 7 mapping to 0 falls
				// through to the element's version attribute.
				var flowchartIdRead = GetPageId();
				int flowchartIdLoad = -1;
				if(flowchartIdRead != -1 )
				{
					int mappedId = nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.Identity(flowchartIdRead);
					if(mappedId != -1 && mappedId != 0 )
					{
						flowchartIdLoad = mappedId;
					}
				}
				if(flowchartIdLoad == -1 )
				{
					// The form-level attribute decides which element attribute holds the id.
					string versionNoteName = UsesVersionAttribute() == true ?  "Version5.11" : "VersionNo";
					flowchartIdLoad = ReadIntAttribute(element, versionNoteName);
				}

				if(flowchartIdLoad != -1 )
				{
					var loadInDataflow = IsTrueAttribute(element, "ParticipateInDataflow", false);


					bool mustLoadFlowchart=true;
					// A flowchart already in the dataflow is not loaded again. The log line is
					// written only when ContextId2 is set.
					if(loadInDataflow)
					{
						if( nornedex.General.Forms.ConfiguredApplication.Instance.Store.
							IsInDataflow(ContextId2,flowchartIdLoad)	  )
						{
							mustLoadFlowchart=false;
							if(ContextId2 != -1 )
							{
								nornedex.General.Forms.ConfiguredApplication.theApp.Store.ConfigStore.
									LogInfo("Set flowchartid in dataflow "+flowchartIdLoad.ToString()+": Already exit when load. id = "+ContextId2.ToString());
							}
						}
					}
					if(mustLoadFlowchart)
					{
						var flowchartStateGuid=ResolveKey(element, flowchartIdLoad,true);
						// Only with no ContextId2 does the item record its entry id and cached
						// flag. System flowcharts are applied to the document at once.
						if(ContextId2 == -1 )
						{
							entryId=flowchartStateGuid;

							isCached=XmlHelper.GetBoolAttribute(element,"IsSystemFlowchart",false);
							if(isCached)
							{
								ApplyNodeToDocument(element, exportRunning,force);
							}
						}



						var flowchartWindowTitleToBeExecuted = XmlHelper.ReadAttribute(element, StringDecoder.DecodeString(178558), "");
						if(!string.IsNullOrEmpty(flowchartWindowTitleToBeExecuted) )
						{
							// Comma-separated title ids; empty pieces are skipped, so "3,,5"
							// handles 3 and 5. One processor gathers all titles and is refreshed
							// once after the loop.
							var flowchartWindowTitleExecuteTimes = flowchartWindowTitleToBeExecuted.Split(',');

							FormXmlProcessor flowchartProcessor =new FormXmlProcessor(flowchartStateGuid);
							foreach(string flowchartWindowTitleTimes in flowchartWindowTitleExecuteTimes )
							{
								if(!string.IsNullOrEmpty(flowchartWindowTitleTimes) )
								{
									System.Xml.XmlElement titleExecutionElement = document.SelectSingleNode(string.Format("RecordableProcessorWindowTitleExecution[@TitleID='{0}']", flowchartWindowTitleTimes))
 as System.Xml.XmlElement;
									if(titleExecutionElement != null  )
									{
										flowchartProcessor.Initialize(flowchartWindowTitleTimes);
										System.Xml.XmlElement targetElement =flowchartProcessor.GetOrCreateElement(flowchartWindowTitleTimes);

										// Every attribute except TitleID is copied onto the target
										// element, overwriting same-named ones.
										foreach(System.Xml.XmlAttribute attribute in titleExecutionElement.SelectNodes("@*") )
										{
											if(attribute.Name!="TitleID" )
											{
												targetElement.SetAttribute(attribute.Name,attribute.Value);
											}
										}

										foreach(System.Xml.XmlElement textElement in titleExecutionElement.SelectNodes("RecordableProcessorWindowTitleExecutionText") )
										{

											XmlHelper.ImportAndAppendElement(targetElement,textElement,true);

										}

									}
								}
							}

							flowchartProcessor.RefreshFromContext(activity);
						}
					}
					// Set whenever an id was found, even if loading was skipped.
					exportRunning=true;
				}
				else if(force)
				{
					// A forced apply leaves exportRunning unchanged; the unforced branch below
					// stores the result instead.
					ApplyNodeToDocument(element, exportRunning,force);
				}
				else
				{
					exportRunning=ApplyNodeToDocument(element, exportRunning,force);
				}
				return true;
			}
			/// <summary>
			/// Returns true only when the cached-entry branch stores a result; every other path
			/// returns defaultResult.
			/// </summary>
			private bool ApplyNodeToDocument(System.Xml.XmlElement element,bool defaultResult,bool force)
			{
				if(ContextId2 != -1 )
				{

					var configEntry = nornedex.General.Forms.ConfiguredApplication.theApp.Store.
						GetCacheItem(ContextId2);
					if( configEntry != null )
					{
						// force bypasses the check that the cached entry is current for
						// Configuration.Index.
						if(force || nornedex.General.Forms.ConfiguredApplication.Instance.Store.
							IsEntryCurrent(configEntry,Configuration.Index)  )
						{



							var mergedDocument= MergeDocument(BaseDocument,element,System.Guid.Empty);
							nornedex.General.Forms.ConfiguredApplication.Instance.StorePageResult(ContextId2,Configuration.Index,mergedDocument.OuterXml);


							return true;
						}
					}

				}
				else
				{

					var mergedDocument = MergeDocument(BaseDocument, element,System.Guid.Empty);
					if(null != mergedDocument  )
					{
						// The execution node is removed before the merged XML is stored under
						// KeyHelp plus the index.
						var executionNode= mergedDocument.SelectSingleNode("RecordableFlowchartExecution");
						if(executionNode != null  )
						{
							executionNode.ParentNode.RemoveChild(executionNode);

						}
						nornedex.General.Forms.ConfiguredApplication.Instance.Store.SetValue(nornedex.General.Forms.ConfiguredApplication.Instance.KeyHelp+Configuration.Index.ToString(),mergedDocument.OuterXml);
						// Reads the value under the bare KeyHelp key; when it is empty,
						// MergeAttributes receives a null document.
						var storedXml = nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetValue(nornedex.General.Forms.ConfiguredApplication.Instance.KeyHelp);
						System.Xml.XmlDocument produceBarcodeFromFlowchartXmlDocument= null;
						if(null !=storedXml && !string.IsNullOrEmpty(storedXml)   )
						{
							produceBarcodeFromFlowchartXmlDocument = new System.Xml.XmlDocument();
							// A null resolver stops LoadXml from fetching external DTDs or
							// entities.
							produceBarcodeFromFlowchartXmlDocument.XmlResolver = null;
							produceBarcodeFromFlowchartXmlDocument.LoadXml(storedXml);
						}
						var attributesDocument = 
							MergeAttributes(produceBarcodeFromFlowchartXmlDocument,element);
						nornedex.General.Forms.ConfiguredApplication.Instance.Store.SetValue(nornedex.General.Forms.ConfiguredApplication.Instance.KeyHelp,attributesDocument.OuterXml);

					}
				}

    		    return defaultResult;
			}
	}
}
