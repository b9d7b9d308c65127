/*
 * Shows an animated logo, then does first-run setup on a thread pool worker and hands over to the
 * configured application's login flow. The worker first copies bundled asset files into the
 * config, image and current directories, once per assembly version, then asks the configured
 * application to create the database, in that order. Errors from either step appear as a toast,
 * but startup goes ahead anyway, and the splash closes itself afterwards. CopyDB and the two
 * stream readers can copy the database file out to external storage.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using nornedex.Android;
using nornedex.General.Forms;
using nornedex.General.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Path = System.IO.Path;
using Bundle = Android.OS.Bundle;
using Android.Net;
using Android.Preferences;
using Android.Content.PM;

namespace nornedex.Android
{
    /// <summary>
    /// Rotation, screen size and keyboard changes are handled without recreating the activity, so
    /// OnCreate and its background setup are not started again.
    /// </summary>
    [Activity(MainLauncher = true,ConfigurationChanges =ConfigChanges.Orientation|ConfigChanges.ScreenSize|ConfigChanges.KeyboardHidden)]
    public class SplashForm : Activity
    {
        LinearLayout m_base = null;
        private ImageView m_logo = null;
        /// <summary>
        /// Passed to StartWithLogin and used by CopyDB to find the database file in the personal
        /// folder.
        /// </summary>
        String DATABASE_NAME = "nornedex.db";
        public SplashForm()
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            InfoLog("Splash OnCreate");
            base.OnCreate(bundle);

            m_base = new LinearLayout(this);
            this.SetContentView(m_base);

            m_logo = new ImageView(this);
            m_logo.SetImageResource(Resource.Drawable.magic5logo);

            m_base.AddView(m_logo);
            m_base.SetGravity(GravityFlags.Center);

            // The animation plays on the UI thread while the worker does the setup, so the splash
            // keeps moving during file copying.
            m_logo.StartAnimation(global::Android.Views.Animations.AnimationUtils.LoadAnimation(this, Resource.Animation.grow));

            ManualResetEvent waitEvent = new ManualResetEvent(false);
            // OnCreate returns at once; any UI work done inside the worker has to go through
            // RunOnUiThread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(o =>
            {
                try
                {
                    // InitConfig runs first so that bundled .db and config files are already in
                    // place when the database is checked.
                    InitConfig();
                    CreateDB();
                }
                catch (Exception e)
                {
                    // Shows the full exception text in a long toast; the worker then continues
                    // into the finally block.
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Error initialising database - " + e.ToString(), ToastLength.Long).Show();
                    });
                }
                finally
                {
                    // RunApp and Finish run whether or not setup threw, and RunApp swallows its
                    // own exceptions, so Finish is reached either way.
                    waitEvent.Set();
                    
                    RunApp();
                    
                    this.Finish();
                }
            }));
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Has the WaitCallback signature and does the same launch-then-close as the finally block
        /// in OnCreate.
        /// </summary>
        protected void RunMainApp(Object state)
        {
            RunApp();
            this.Finish();
        }

        private void runapp_Click(object sender, EventArgs e)
        {
            RunApp();
        }

        private void RunApp()
        {
            try
            {
                // Uses login.xml, the database name and the app's data directory, with this
                // activity as the context; any startup exception is discarded.
                nornedex.General.Forms.ConfiguredApplication.theApp.StartWithLogin("login.xml", DATABASE_NAME, null, nornedex.General.Forms.ConfiguredApplication.theApp.DataDirectory, this);
            }
            catch (Exception)
            {
            }
        }

        private void InitConfig()
        {
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, "Validating configuration", ToastLength.Short).Show();
            });

            // An empty path lists only the top level of the assets folder.
            string[] files = this.Assets.List("");
            string configFolder = General.Utilities.Misc.GetConfigDirectory();
            string imagesFolder = General.Utilities.Misc.GetImagesDirectory();
            int numFiles = 0;
            int numCopied = 0;

            string sentinelFile;
            // The sentinel is named after the assembly version, for example "1.2.0.0.dat" in the
            // current directory. While it exists the whole copy is skipped, so assets are copied
            // again only after the version changes.
            sentinelFile = Path.Combine(General.Utilities.Misc.GetCurrentDirectory(), System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + ".dat");
            if (!File.Exists(sentinelFile))
            {
                foreach (string file in files)
                {
                    numFiles++;
                    // Only these extensions are copied. numFiles counts every listed asset, while
                    // numCopied counts only the files actually written.
                    if (file.EndsWith(".xml") || file.EndsWith(".png") || file.EndsWith(".jpg") || file.EndsWith(".bmp") || file.EndsWith(".db") || file.EndsWith(".pdf"))
                    {
                        string destFolder = "";
                        // .xml goes to the config folder, .db and .pdf go to the current
                        // directory, and .png, .jpg and .bmp go to the images folder.
                        if (file.EndsWith(".xml"))
                        {
                            destFolder = configFolder;
                        }
                        else if (file.EndsWith(".db"))
                        {
                            destFolder = General.Utilities.Misc.GetCurrentDirectory();
                        }
                        else if (file.EndsWith(".pdf"))
                        {
                            destFolder = General.Utilities.Misc.GetCurrentDirectory();
                        }
                        else
                        {
                            destFolder = imagesFolder;
                        }
                        string dstFile = Path.Combine(destFolder, file);
                        // A "<name>.prov.dat" file next to the destination leaves that file
                        // untouched.
                        if (!File.Exists(dstFile + ".prov.dat"))
                        {
                            // Non-database files are deleted so the bundled copy replaces them. An
                            // existing .db is kept, which preserves its data. If a delete fails,
                            // the existence check below skips that file.
                            if (!file.EndsWith(".db"))
                            {
                                try
                                {
                                    if (File.Exists(dstFile))
                                    {
                                        File.Delete(dstFile);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (File.Exists(dstFile))
                            {
                                continue;
                            }
                            // The whole asset is read into memory before it is written out.
                            using (Stream f = this.Assets.Open(file))
                            {
                                byte[] buffer = ReadFully(f);
                                General.Utilities.FileHelper.WriteByteArrayToFile(dstFile, buffer);
                                numCopied++;
                            }                            
                        }
                    }
                }
                // Created only after the loop, so an exception partway through leaves no sentinel
                // and the copy runs again on the next launch.
                File.Create(sentinelFile);
            }
        }

        private void run_Click(object sender, EventArgs e)
        {
            RunApp();
        }

        private void CreateDB()
        {
            RunOnUiThread(() =>
            {
                Toast.MakeText(this, "Checking database", ToastLength.Short).Show();
            });
            nornedex.General.Forms.ConfiguredApplication.AndroidCreateDatabase(this);
        }

        private void CopyDB()
        {
            // Copies only when the external storage path is non-empty; the source is the database
            // in the personal folder.
            string dbPath = string.Format("{0}/{1}", Environment.GetFolderPath(Environment.SpecialFolder.Personal), DATABASE_NAME);
            if (!string.IsNullOrEmpty(global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath))
            {
                byte[] dbBytes = ReadFullFile(dbPath);

                string fName = Path.GetFileNameWithoutExtension(dbPath);
                // Java's CreateTempFile needs a prefix of at least three characters, so "ab"
                // becomes "abpad".
                if (fName.Length < 3)
                {
                    fName = fName + "pad";
                }
                Toast.MakeText(this, "Folder is " + global::Android.OS.Environment.DataDirectory.AbsolutePath, ToastLength.Long).Show();
                // CreateTempFile puts generated characters between the prefix and the extension,
                // so each copy gets a new name.
                var file = Java.IO.File.CreateTempFile(fName, Path.GetExtension(dbPath), global::Android.OS.Environment.ExternalStorageDirectory);
                Toast.MakeText(this, "Created file " + file.AbsolutePath, ToastLength.Long).Show();
                var outputStream = new Java.IO.FileOutputStream(file);

                outputStream.Write(dbBytes);
                outputStream.Close();
            }
        }

        public static byte[] ReadFullFile(string fullFileName)
        {
            using (FileStream reader = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
            {
                return ReadFully(reader);
            }
        }

        public static byte[] ReadFully(Stream stream)
        {
            // Reads 32 KB chunks until Read returns zero; an empty stream gives an empty array.
            byte[] buffer = new byte[32768];
            using (MemoryStream ms = new MemoryStream())
            {
                while (true)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0)
                        return ms.ToArray();
                    ms.Write(buffer, 0, read);
                }
            }
        }

        void InfoLog(string text)
        {
            // Both log helpers write at Info level under the tag "Sync".
            global::Android.Util.Log.Info("Sync", text);
        }

        void DebugLog(string text)
        {
                global::Android.Util.Log.Info("Sync", text);
        }

        protected override void OnDestroy()
        {
            InfoLog("In OnDestroy");
            base.OnDestroy();
            // Detaches the logo's drawable from its callback. The null checks cover a view or
            // image that was never set.
            if (m_logo != null && m_logo.Drawable != null)
            {
                m_logo.Drawable.SetCallback(null);
            }
        }

    }

}
