/*
 * Reads values from the loaded form XML, stores captured photos, and runs session and save
 * operations through the application store. ReadNodeValue and FindNodeElement build XPath queries
 * against the document field. They optionally scope the query under a Document element chosen by
 * id, and select rows by a rownum attribute one higher than the zero-based row. SavePhoto passes
 * this processor's documentKey to the static SavePhotoFile. That method may rotate the image into
 * a new file, add GPS EXIF tags from the activity's last location, compress and store the bytes,
 * and copy them to the device gallery. TrySave validates first, then SaveAllNodes processes file
 * entries and the selected elements before the configuration store records the document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using nornedex.General;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using Transfers;
using Android.Locations;

namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        public System.Object ReadNodeValue(int documentId,string elementName,int rowNumber)
        {
            if (document != null) {
                if (!String.IsNullOrEmpty(elementName)) {
                    String xpath = "//" + elementName;
	
					if (documentId != -1)
						xpath = String.Format("Document[@id={0}]/Element[@name='{1}']", documentId.ToString(),SchemaConstants.SettingText03) + "/" + elementName;
					
                    // Row 0 means no row filter; any other zero-based row selects the element with
                    // rownum one higher, as the fallback does.
                    if (rowNumber == 0){
						xpath += "";
                    }else{
                    	xpath += "[@rownum="+ (rowNumber + 1).ToString() +"]";
                    }
                    
                    
                    XmlElement option = (XmlElement)document.SelectSingleNode(xpath);
                    
                    // The fallback path is rebuilt from decoded prefix strings and always gets a
                    // row filter of rowNumber + 1 closed by ']', so row 0 is looked up as rownum 1
                    // here.
                    if (option == null) {
						xpath = StringDecoder.DecodeString(3107) + elementName;
						if (documentId != -1)
							xpath = String.Format(StringDecoder.DecodeString(177309), documentId.ToString(),SchemaConstants.SettingText03) + xpath;

                        option = (XmlElement)document.SelectSingleNode(xpath + StringDecoder.DecodeString(177401) + (rowNumber + 1).ToString() + "]");
                    }

                    if (option != null) {
                        // An element with children is returned whole rather than reduced to a
                        // value.
                        if (option.HasChildNodes) {
                            return option;
                        }else{
                        	// An element with more than one attribute, none of them the one named
                        	// by the decoded key, is also returned whole; otherwise control falls
                        	// through to read its value attribute.
                        	if (option.Attributes.Count > 1) {
								if (!option.HasAttribute(StringDecoder.DecodeString(109598))){
									return option;
								}
							}
                        }
                        
                        // GetAttribute gives an empty string when the attribute is absent, so a
                        // missing value and an empty value both produce null.
                        String value = option.GetAttribute("value");

                        if (value == "") {
                            return null;
                        }
                        else
                        {
                            return value;
                        }
                    }


                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same path scoping as ReadNodeValue, but always applies the row filter with
        /// rowNumber + 1 and has no fallback lookup or value extraction.
        /// </summary>
        public System.Object FindNodeElement(int documentId,string elementName,int rowNumber)
        {
            if (document != null) {
                if (!String.IsNullOrEmpty(elementName)) {
                    String xpath = "//" + elementName;
                    if(documentId != -1)
                         xpath = String.Format("Document[@id={0}]/Element[@name='{1}']", documentId.ToString(),SchemaConstants.SettingText03) + "/" + elementName;
                    return (XmlElement)document.SelectSingleNode(xpath + StringDecoder.DecodeString(177401) + (rowNumber + 1).ToString() + "]");
                }

            }
            return null;
        }

        /// <summary>
        /// Takes the text after the first decoded separator in path; IndexOf returns -1 when the
        /// separator is absent, so the whole path is used. Returns null when path or the extracted
        /// name equals a decoded sentinel, or when Document is null.
        /// </summary>
        public XmlNodeList SelectNodesByPath(string path)
        {
            XmlNodeList nodes = null;
            if (path != StringDecoder.DecodeString(164869)) {
                int startpoint = path.IndexOf(StringDecoder.DecodeString(91903));
                String nodeName = path.Substring(startpoint + 1);
                if (Document != null) {
                    if (nodeName != StringDecoder.DecodeString(2701)) {
                        nodes = Document.SelectNodes("//" + nodeName + StringDecoder.DecodeString(177428));
                    }
                }
            }
            return nodes;
        }

        
        /// <summary>
        /// Instance entry point that supplies this processor's documentKey as the storage key.
        /// </summary>
        public void SavePhoto(string imageName,string filePath,bool deleteAfterSave,int imageIndex,string fieldName,int documentId,ImageCompressor compressor,LocationActivity activity,bool skipStore,string galleryFolder,bool addGpsTags)
        {
            SavePhotoFile(imageName,filePath,deleteAfterSave,imageIndex,fieldName,documentKey,documentId,compressor,activity,skipStore,galleryFolder,addGpsTags);
        }

        /// <summary>
        /// Steps run in a fixed order: an optional rotation into a new file, optional GPS tagging,
        /// storing, a gallery copy, file cleanup, and a failure toast. Each later step works on
        /// filePath as changed by the earlier ones.
        /// </summary>
        public static void SavePhotoFile(string imageName,string filePath,bool deleteAfterSave,int imageIndex,string fieldName,Guid key,int documentId,ImageCompressor compressor,LocationActivity activity,bool skipStore,string galleryFolder,bool addGpsTags)
        {
            String originalPath = null;

			if (!skipStore){
				if (compressor != null){
					try{
						if (compressor.ShowProgress){
							// Rotation runs only when storing is enabled and the compressor
							// reports ShowProgress. Any exception in this block is swallowed, and
							// the unrotated file is used.
							Byte[] imagee = ExifRotation.RotateFileToJpeg(activity, filePath, compressor.MaxAttempts);
							if (imagee != null){
								// originalPath remembers the source file so that it can be deleted
								// after a successful save, once filePath points at the rotated
								// copy.
								originalPath = filePath;
								
								String rotatedPath = filePath + StringDecoder.DecodeString(177447);
								
								nornedex.General.Utilities.FileHelper.WriteByteArrayToFile(rotatedPath,imagee);
								
								//Assign reference data to new file
								Android.Media.ExifInterface originalExif = new Android.Media.ExifInterface(filePath);
								ExifWriter xmpmetadata = new ExifWriter(filePath);
								xmpmetadata.CopyTo(rotatedPath,StringDecoder.DecodeString(91788),StringDecoder.DecodeString(4830));								
								filePath = rotatedPath;
							}
						}
					}catch(System.Exception){

					}
				}
			}
			
			
			// activity is dereferenced here, so it must be non-null whenever addGpsTags is set.
			if (addGpsTags)
            {
                Android.Media.ExifInterface exif = new Android.Media.ExifInterface(filePath);

                Android.Locations.Location location = activity.GetLastLocation();

                if (location != null){

                    // Tags are written only when either coordinate tag is empty, so coordinates
                    // already in the file are kept.
                    if (String.IsNullOrEmpty(exif.GetAttribute(StringDecoder.DecodeString(91660))) || String.IsNullOrEmpty(exif.GetAttribute(StringDecoder.DecodeString(91712))))
                    {
                        double latitude = location.Latitude;
                        double longitude = location.Longitude;

                        // Absolute values are used because the hemisphere goes into separate
                        // reference tags, chosen below from the sign of the original coordinate.
                        double clat = Math.Abs(latitude);
                        double clong = Math.Abs(longitude);

                        // Convert with Format.Seconds yields colon-separated degrees, minutes and
                        // seconds; for example, 52.5 gives degrees 52 and minutes 30. Only the
                        // first piece of the seconds field, split on a decoded separator, is kept.
                        String[] DMS = Android.Locations.Location.Convert(clat, Android.Locations.Format.Seconds).Split(':');
                        String[] p1s = DMS[2].Split(StringDecoder.DecodeString(177456),StringSplitOptions.None);
                        String seconds ="";
                        if (p1s.Length == 0)
                        {
                            seconds = DMS[2];
                        }
                        else
                        {
                            seconds = p1s[0];
                        }
                        String latitudeText = DMS[0] + StringDecoder.DecodeString(177461) + DMS[1] + StringDecoder.DecodeString(177461) + seconds + StringDecoder.DecodeString(177468);
                        exif.SetAttribute(StringDecoder.DecodeString(91660),latitudeText);
                        exif.SetAttribute(StringDecoder.DecodeString(91683),(location.Latitude < 0) ? StringDecoder.DecodeString(177476) : StringDecoder.DecodeString(177473));


                        DMS = Android.Locations.Location.Convert(clong, Android.Locations.Format.Seconds).Split(':');
                        p1s = DMS[2].Split(StringDecoder.DecodeString(177456),StringSplitOptions.None);
                        if (p1s.Length == 0)
                        {
                        	seconds = DMS[2];
                        }
                        else
                        {
                            seconds = p1s[0];
                        }

                        String longitudeText = DMS[0] + StringDecoder.DecodeString(177461) + DMS[1] + StringDecoder.DecodeString(177461) + seconds + StringDecoder.DecodeString(177468);
                        exif.SetAttribute(StringDecoder.DecodeString(91712), longitudeText);
                        exif.SetAttribute(StringDecoder.DecodeString(91737),(location.Longitude < 0) ? StringDecoder.DecodeString(62434) : StringDecoder.DecodeString(177479));

                        // Attributes are saved to the file before its bytes are read for storage,
                        // so the stored image carries the new tags.
                        exif.SaveAttributes();
                    }
                }
            }
            
            // When skipStore is set, saved stays false, so the toast below still appears whenever
            // activity is non-null.
            bool saved = false;
            
            
			if (!skipStore){
	            nornedex.General.Utilities.Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory,StringDecoder.DecodeString(177482));
				
				Byte[] imageBytes = nornedex.General.Utilities.FileHelper.ReadAllBytes(filePath);
				ExifWriter xmpmetadata = null;


				// The ExifWriter is created from the file before compression, so the store
				// receives the metadata separately from the compressed bytes; without compression
				// it stays null.
				if (compressor != null){
					if (compressor.NeedsCompression){
						xmpmetadata = new ExifWriter(filePath);
						imageBytes = compressor.Compress(activity,imageBytes);
					}
				}


				saved = ConfiguredApplication.Instance.Store.SavePhoto(key,imageName,imageBytes,imageIndex,fieldName,documentId,xmpmetadata);
				
				
				// The gallery copy uses the same bytes that were stored and runs whether or not
				// the store reported success.
				if (!String.IsNullOrEmpty(galleryFolder)){
					nornedex.General.Utilities.Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory,StringDecoder.DecodeString(177499));
					InsertIntoGallery(activity, imageBytes, imageName, galleryFolder);
					nornedex.General.Utilities.Misc.WriteLog(ConfiguredApplication.Instance.DataDirectory,StringDecoder.DecodeString(177524));
				}
				
				
				// The source of a rotated copy is deleted only after a successful save; on failure
				// both files are kept.
				if (saved)
				{
					if (!String.IsNullOrEmpty(originalPath))
					{
						if (originalPath != filePath)
						{									
							nornedex.General.Utilities.FileHelper.DeleteFile(originalPath);
						}
					}
				}
				
				// After rotation, filePath is the rotated copy, so this deletes that copy rather
				// than the source.
				if (saved && deleteAfterSave)
				{
					nornedex.General.Utilities.FileHelper.DeleteFile(filePath);
				}
			}
			
			
			
			if (!saved){
				if (activity != null){
					Android.Widget.Toast.MakeText(activity,StringDecoder.DecodeString(177557),ToastLength.Short).Show();
				}
			}
        }

        /// <summary>
        /// Each call writes a new image, with a name built from imageName, a fresh Guid and a
        /// decoded suffix, so repeated saves never overwrite each other. From API 29 the image goes
        /// through MediaStore and the content resolver stream. Older versions write the file
        /// directly under the public Pictures directory.
        /// </summary>
        public static void InsertIntoGallery(LocationActivity activity,Byte[] imageBytes,string imageName,string galleryFolder)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29){
				Android.Content.ContentResolver resolver = activity.ContentResolver;
				
				ContentValues values = new ContentValues();
				values.Put(StringDecoder.DecodeString(177644),imageName + StringDecoder.DecodeString(3782) + Guid.NewGuid().ToString() + StringDecoder.DecodeString(177671));
				values.Put(StringDecoder.DecodeString(177682),StringDecoder.DecodeString(177701));
				values.Put(StringDecoder.DecodeString(177722),StringDecoder.DecodeString(177749) + galleryFolder);
				Android.Net.Uri imageUri = resolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri,values);
				System.IO.Stream stream = resolver.OpenOutputStream(imageUri);
				stream.Write(imageBytes);
				stream.Flush();
				stream.Close();
				return;
			}


			//Android 9 and lower
			String folderPath = System.IO.Path.Combine(Android.OS.Environment.DirectoryPictures,galleryFolder);

			String fileName = imageName + StringDecoder.DecodeString(3782) + Guid.NewGuid().ToString() + StringDecoder.DecodeString(177671);

            String filePath = System.IO.Path.Combine(folderPath, fileName);

			Java.IO.File file1 = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), folderPath);
			if (!file1.Exists())
			{
				// Mkdirs also creates any missing parent directories.
				file1.Mkdirs();
			}
			String targetPath = System.IO.Path.Combine(file1.Path,fileName);
			
			System.IO.File.WriteAllBytes(targetPath,imageBytes);
			
        }

        /// <summary>
        /// Asks the store to load the session for documentKey.
        /// </summary>
        public void LoadSession()
		{
			int result = nornedex.General.Forms.ConfiguredApplication.Instance.Store.LoadSession(documentKey);
		}

        /// <summary>
        /// Returns the store's session state for documentKey with Visible visibility.
        /// </summary>
        public int GetSessionState()
		{
			return nornedex.General.Forms.ConfiguredApplication.Instance.Store.GetSessionState(documentKey,Storage.Visibility.Visible);
		}

        /// <summary>
        /// Removes documentKey's document from the configuration store.
        /// </summary>
        public void CloseSession()
		{
			nornedex.General.Forms.ConfiguredApplication.Instance.Store.ConfigStore.DropDocument(documentKey);
		}

        /// <summary>
        /// Returns false when there are no page values, or when any page value already has a
        /// readable node anywhere in the document (row 0, unfiltered). Otherwise it returns the
        /// result of ValidateAll(true).
        /// </summary>
        public bool ValidateAllPaths()
		{
		
		
			List<String> pageValues = rootNode.PageValues;
			
			if (pageValues.Count == 0){
				return false;
			}
			
			foreach(String pageValue in pageValues){
				if(ReadNodeValue(-1,pageValue,0) != null){
					return false;
				}
			}

			return ValidateAll(true);
		}
        
        public void RefreshFromContext(LocationActivity activity)
        {
            // The working and backup documents are saved before every fieldtype 15 element is
            // reprocessed.
            bool result = nornedex.General.Forms.ConfiguredApplication.Instance.Store.SaveDocuments(documentKey,WorkingDocument,BackupDocument);

            ProcessAllNodes(activity);
        }

        public void ProcessAllNodes(LocationActivity activity)
        {
            foreach (XmlNode node in rootNode.SelectNodes("Document/Element[@fieldtype='15']")){
				ProcessElement((XmlElement)node, false, activity, true);
            }
        }

        /// <summary>
        /// Shows the save result by default.
        /// </summary>
        public bool TrySave(bool allowIncomplete,LocationActivity activity)
        {
            return TrySave(allowIncomplete,true,activity);
        }

        public bool TrySave(bool allowIncomplete,bool showResult,LocationActivity activity)
        {
            // While IsEnabled3 is set, nothing is saved.
            if (IsEnabled3){
                return false;
            }

            allowIncomplete = false;

            bool allElementssFilled = true;

            bool isValid = ValidateAll();

            bool isPartial = false;

            // A failed validation blocks saving unless a settings node exists and its setting
            // under the decoded key converts to true.
            if (!isValid){
                if (!HasSettingsNode){
                    allElementssFilled = false;
                }else{
                    XmlNode settingNode = Configuration.SelectSingleNode(SchemaConstants.SettingText01 + StringDecoder.DecodeString(177845) );
                    if (settingNode != null && nornedex.General.Utilities.Misc.ToBool(settingNode.Value)){
                        allElementssFilled = true;
                    }else if (!allowIncomplete){
                        allElementssFilled = false;
                    }
                }
            }

            if (allElementssFilled){
                // The configuration store records the document only after every element has
                // processed successfully; isPartial is always false at this point.
                if (SaveAllNodes(activity)){
                    ConfiguredApplication.theApp.Store.ConfigStore.SaveDocument(documentKey,isPartial,exportRunning,exportInitialized,isActive);
                    ShowSaveResult(showResult,activity);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Only a hidden root node triggers navigation back to the application state, followed by a
        /// toast.
        /// </summary>
        public void ShowSaveResult(Boolean showResult, LocationActivity activity)
        {
            if (showResult){
                if (rootNode.IsHidden()){
                    Navigator.Navigate(ConfiguredApplication.Instance.AppState);
                    if (activity != null){
                        Android.Widget.Toast.MakeText(activity,StringDecoder.DecodeString(177870),ToastLength.Short).Show();
                    }
                }
            }
        }

        public Boolean SaveAllNodes(LocationActivity activity)
        {
            // When ProcessFileEntries reports true, the session is reloaded before the elements
            // are processed.
            if (ProcessFileEntries()){
                LoadSession();
            }

            XmlNodeList requiredNodes = rootNode.SelectNodes(StringDecoder.DecodeString(104113));

			// entryId is reset before the loop. The first element that fails to process stops the
			// loop, leaving later elements unprocessed.
			entryId = Guid.Empty;
			
			foreach(XmlNode node in requiredNodes){
				if (!ProcessElement((XmlElement)node, false, activity,false)){
                    return false;
                }
            }
            
            return true;
        }
    }
}
