/*
 * Compares a locally stored version string with one fetched from a remote address, downloads the
 * matching zip into a temp folder, and extracts it into the running assembly's directory through
 * the Windows Shell. CheckNewVersion must run before DownloadNewVersion, because it sets the
 * version field that supplies the zip name and URL. The download runs asynchronously on a shared
 * WebClient. Progress is relayed through OnProgress, and OnFinish fires after extraction. StartApp
 * and StartLoader launch executables from that same directory.
 */
using System;
using System.Net;
using System.IO;
using Shell32;
using System.Text;
using System.Reflection;

namespace RemoteVersioner
{
	/// <summary>
	/// Handler type for OnProgress; it receives the byte counts of the running zip download.
	/// </summary>
	public delegate void Progress( ProgressEventArgs e ) ;

	public class ProgressEventArgs : EventArgs
	{
		public long Total { get; set; }
		public long Current { get; set; }
	}

	public class LoadChecker
	{
		public const string DEFAULT_URL = "http://updates.example/loader/" ;

		public string ApplicationName { get; set; }
		public string ApplicationExeName { get; set; }
		/// <summary>
		/// Base address; "/version.txt" and "/&lt;version&gt;.zip" are appended to it.
		/// </summary>
		public string CheckURL { get; set; }
		public string InstallPrefix { get; set; }

		public event Progress OnProgress ;
		public event Action OnFinish ;

		/// <summary>
		/// Holds the local version after GetCurrentVersion, replaced by the remote one when
		/// CheckNewVersion finds a difference; DownloadNewVersion builds its names from it.
		/// </summary>
		private string version ;
		public string Version { get { return version ; } }
		
		/// <summary>
		/// Directory of the executing assembly: version.txt is read here, the zip is extracted here
		/// and executables are started from here.
		/// </summary>
		private string destDir ;

		/// <summary>
		/// Used only for the asynchronous zip download; the constructor wires its handlers so
		/// progress and completion reach this class.
		/// </summary>
		WebClient downloader = null ;

		public LoadChecker()
		{
			downloader = new WebClient() ;
			downloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(Downloader_DownloadProgressChanged);
			downloader.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Downloader_DownloadFileCompleted);

			destDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ;
		}

		void Downloader_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// A download error is rethrown, so extraction and OnFinish are skipped.
			if (e.Error != null)
				throw e.Error ;

			if (!Directory.Exists(destDir))
				Directory.CreateDirectory(destDir) ;
			
			Folder dest = GetShell32Folder(destDir) ;
			// UserState is the zip path passed as the token in DownloadNewVersion; opening it as a
			// Shell folder exposes its entries.
			Folder zip = GetShell32Folder(e.UserState + "") ;
			
			foreach (object item in zip.Items())
				dest.CopyHere(item, 20) ;

			if (OnFinish != null)
				OnFinish() ;
		}

		public string GetCurrentVersion()
		{
			string versionPath = destDir + "\\version.txt" ;
			// Stays empty when version.txt is missing, so any remote version then counts as new.
			string currentVersion = "" ;
			
            if (File.Exists(versionPath))
			    using (TextReader tr = new StreamReader(destDir + "\\version.txt", Encoding.ASCII))
			    {
				    if (tr != null)
				    {
				        currentVersion = tr.ReadToEnd().Trim() ;
				        tr.Close() ;
				    }
			    }

			return currentVersion ;
		}

		public bool CheckNewVersion()
		{
			version = GetCurrentVersion() ;

			byte[] data ;
			using (WebClient downloader = new WebClient())
				data = downloader.DownloadData(CheckURL + "/version.txt");
			// Case-sensitive comparison of trimmed text: any difference counts as new, so local
			// "1.2" against remote "1.1" also returns true.
			string loadedVersion = new string(Encoding.UTF8.GetChars(data)).Trim();
			
			bool newVersionAvailable = (!loadedVersion.Equals(version)) ;
			if (newVersionAvailable)
				version = loadedVersion ;
			
			return newVersionAvailable ;
		}

		public bool DownloadNewVersion()
		{
			// The folder named after ApplicationName is deleted and recreated, so each download
			// starts empty.
			string path = Path.GetTempPath() + ApplicationName ;
			if (Directory.Exists(path))
				Directory.Delete(path, true) ;

			// With version "1.3" the file is <temp>\<ApplicationName>\1.3.zip.
			string dest = path + "\\" + Path.GetFileName(version) + ".zip" ;
			Directory.CreateDirectory(path) ;

			// Returns at once; true only means the download was started.
			downloader.DownloadFileAsync(new Uri(CheckURL + "/" + version + ".zip"), dest, dest) ;

			return true ;
        }

		void Downloader_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			if (OnProgress != null)
				OnProgress(new ProgressEventArgs() { Total = e.TotalBytesToReceive, Current = e.BytesReceived }) ;
		}

		Folder GetShell32Folder(string folderPath)
		{
			// Late-bound Shell.Application object; NameSpace is invoked by name and cast to
			// Folder.
			Type shell32Type = Type.GetTypeFromProgID("Shell.Application");
			object shell32 = Activator.CreateInstance(shell32Type);
			return (Folder)shell32Type.InvokeMember("NameSpace", BindingFlags.InvokeMethod, null, shell32, new object[] { folderPath });
        }

		public bool InstallNewVersion()
		{
			return true ;
		}

		public void StartApp()
		{
			System.Diagnostics.Process.Start(destDir + "\\" + ApplicationExeName, "dontcheck") ;
		}

		public void StartLoader( string childApp, string childAppExe )
		{
			try
			{
				// Quotes are stripped from both names and each is wrapped in quotes, so each stays
				// one argument; null becomes "". The runas verb requests elevation.
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(destDir + "\\RemoteVersionerApp.exe", 
					"\"" + (childApp + "").Replace("\"", "") + "\" \"" + (childAppExe + "").Replace("\"", "") + "\"" ) { Verb = "runas" }) ;

				// Any launch failure, including a declined elevation prompt, is swallowed.
				System.Threading.Thread.Sleep(1000) ;
			}
			catch
			{
			}
		}
	}
}
