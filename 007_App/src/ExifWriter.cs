/*
 * Copies EXIF metadata from one image file to another with Android's ExifInterface. The
 * constructor opens the source file once. Each CopyTo call then opens a target, copies a fixed
 * list of tags (the list grows with the running Android version), optionally writes one extra tag
 * and saves the target.
 */
using nornedex.General;

namespace App
{
    public class ExifWriter {
        public ExifWriter(string sourcePath) {
            sourceExif=new Android.Media.ExifInterface(sourcePath);
        }
        
        public void CopyTo(string targetPath) {
            CopyTo(targetPath,null,null);
        }
        /// <summary>
        /// The target reader goes into a field so CopyAttribute can reach it. That means it must be
        /// assigned before CopyAttributes runs, and each call replaces the previous target.
        /// </summary>
        public void CopyTo(string targetPath,string tagName,string tagValue) {
            if(sourceExif!=null) {
                targetExif=new Android.Media.ExifInterface(targetPath);
                CopyAttributes(tagName,tagValue);
            }
        }    
                
        /// <summary>
        /// The version checks are separate ifs, not else-ifs, so each block a device qualifies for
        /// runs. For example, a device reporting N runs the N, M, Honeycomb, Gingerbread and Froyo
        /// blocks, while a Froyo device runs only the Froyo block and the unconditional list.
        /// </summary>
        private void CopyAttributes(string tagName,string tagValue) {
            Android.OS.BuildVersionCodes w=Android.OS.Build.VERSION.SdkInt;
			if(w>=Android.OS.BuildVersionCodes.N) {
				CopyAttribute(StringDecoder.DecodeString(91223));
				CopyAttribute(StringDecoder.DecodeString(91256));
				CopyAttribute(StringDecoder.DecodeString(91279));
				CopyAttribute(StringDecoder.DecodeString(91316));
				CopyAttribute(StringDecoder.DecodeString(91343));
			}
			if(w>=Android.OS.BuildVersionCodes.M) {
                CopyAttribute(StringDecoder.DecodeString(91362));
			}
			if(w>=Android.OS.BuildVersionCodes.Honeycomb) {
				CopyAttribute(StringDecoder.DecodeString(91397));
				CopyAttribute(StringDecoder.DecodeString(91412));
				CopyAttribute(StringDecoder.DecodeString(91437));
			}
			if(w>=Android.OS.BuildVersionCodes.Gingerbread) {
                CopyAttribute(StringDecoder.DecodeString(91468));
                CopyAttribute(StringDecoder.DecodeString(91491));
			}
			if(w>=Android.OS.BuildVersionCodes.Froyo) {
                CopyAttribute(StringDecoder.DecodeString(91520));
				CopyAttribute(StringDecoder.DecodeString(91543));
				CopyAttribute(StringDecoder.DecodeString(91568));
				CopyAttribute(StringDecoder.DecodeString(91607));
			}
            CopyAttribute(StringDecoder.DecodeString(91632));
            CopyAttribute(StringDecoder.DecodeString(91649));
            CopyAttribute(StringDecoder.DecodeString(91660));
			CopyAttribute(StringDecoder.DecodeString(91683));
			CopyAttribute(StringDecoder.DecodeString(91712));
			CopyAttribute(StringDecoder.DecodeString(91737));
			CopyAttribute(StringDecoder.DecodeString(91768));
			CopyAttribute(StringDecoder.DecodeString(91777));
			CopyAttribute(StringDecoder.DecodeString(91788));
			CopyAttribute(StringDecoder.DecodeString(91811));
				
			// The extra tag is written after all copies, so it overrides a copied value of the
			// same name. A null or empty tagName skips it.
			if(!string.IsNullOrEmpty(tagName)) {
				targetExif.SetAttribute(tagName,tagValue);
				ViewHelpers.LogInfo(StringDecoder.DecodeString(91836)+tagName+StringDecoder.DecodeString(5396)+tagValue);
			}			
            // Until this call the copied values are held in memory only, and the target file on
            // disk is unchanged.
            targetExif.SaveAttributes();			
			
		}
		
        /// <summary>
        /// Only tags the source actually has are copied. A tag that reads as null leaves whatever
        /// the target already holds for it instead of clearing it.
        /// </summary>
        private void CopyAttribute(string tag) {
            if(sourceExif.GetAttribute(tag)!=null) {
                targetExif.SetAttribute(tag,sourceExif.GetAttribute(tag));
            }
        }

        private Android.Media.ExifInterface sourceExif;
        private Android.Media.ExifInterface targetExif;
    }
}
