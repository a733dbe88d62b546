/*
 * Returns a path in the app's personal folder, but first makes sure that a database copied from
 * the bundled data.db3 asset is there. The copy is redone when the file is missing or when the
 * recorded database version is older than the installed package's version code. Copying is retried
 * after short sleeps until the copied file shows an images table.
 */
using System;
using System.IO;
using MvvmCross;

namespace AlteTia.Droid
{
    public class FileAccessHelper
    {
        public static string GetLocalFilePath(string filename)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
            CopyDatabaseIfNotExists(path);
            return path;
        }

        static void CopyDatabaseIfNotExists(string dbPath, int tries = 3)
        {
            var appSettings = Mvx.IoCProvider.Resolve<Core.Model.Settings.IAppSettings>();
            var packageInfo = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName,  0);
            
            // A version code higher than the recorded one forces a fresh copy even when the file
            // exists, so an update of the app replaces the old database.
            if (!File.Exists(dbPath) || appSettings.DataDatabaseVersion < packageInfo.VersionCode)
            {
                string errorMessage = null;
                do
                {
                    try
                    {
                        // With tries starting at 3 the sleeps are 295, 195, 95 and then 5 ms,
                        // since |5 - 0| is 5. The post-decrement loop condition allows four
                        // attempts in all.
                        System.Threading.Thread.Sleep(Math.Abs(5 - (tries * 100)));
                        errorMessage = null;
						using (var br = new BinaryReader(Android.App.Application.Context.Assets.Open("data.db3")))
						using (var bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                        {
                            var buffer = new byte[2048];
                            int len;
                            while ((len = br.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                bw.Write(buffer, 0, len);
                            }
                        }

                        System.Threading.Thread.Sleep(Math.Abs(5 - (tries * 100)));
                        int imageColumnCount;
                        using (var c = new SQLite.SQLiteConnection(dbPath))
                        { 
	                        imageColumnCount = c.GetTableInfo("images").Count;
                        }

                        // A copy counts as good only when the images table reports columns. Only
                        // then is the version recorded and the loop left.
                        if (imageColumnCount > 0)
                        {
                            appSettings.DataDatabaseVersion = packageInfo.VersionCode;
                            break;
                        }
                    }
                    catch(SQLite.SQLiteException ex)
                    {
                        errorMessage = ex.Message;
                        // A failed attempt deletes the partial file, so the next attempt or the
                        // next call starts from scratch.
                        File.Delete(dbPath);
                    }
                    catch (Exception ex)
                    {
	                    errorMessage = ex.Message;
                        File.Delete(dbPath);
                    }
                } while (tries-- > 0);

                // The message is reset at the start of every attempt, so only an error from the
                // last attempt throws. An attempt that ends with no images columns leaves it null.
                if(!string.IsNullOrEmpty(errorMessage))
                    throw new ApplicationException(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Resources.GetText(Droid.Resource.String.error_database_copy_failed));
            }
        }
    }
}
