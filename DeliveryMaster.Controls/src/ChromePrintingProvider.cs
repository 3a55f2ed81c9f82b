/*
 * Prints an HTML string by adding a script that calls window.print on load and closes the window a
 * second later. The string is written to a temp file, and the installed browser is started in
 * kiosk-printing mode on that file. One lazily created instance keeps the found browser path
 * between calls. TryPrint does nothing when no browser executable is found.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DeliveryMaster.Controls
{
    class ChromePrintingProvider
    {
        static ChromePrintingProvider instance;

        public static ChromePrintingProvider GetInstance()
        {
            if (instance == null)
                instance = new ChromePrintingProvider();
            return instance;
        }

        /// <summary>
        /// Empty until CanPrintChrome finds an executable; once set, later checks return true
        /// without touching the disk.
        /// </summary>
        string foundChromePath;
        string scriptAddon = @"<script>
            function printAndClose(){
	            window.print();
                setTimeout(function(){
                    window.close();
                }, 1000);
            }
            </script>";

        private ChromePrintingProvider()
        {
        }

        public void TryKillChrome()
        {

            foreach (Process process in Process.GetProcessesByName("chrome"))
            {
                process.Kill();
            }
        }

        public bool CanPrintChrome
        {
            get
            {     
                var chromePath = @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe";
                var chromePath2 = @"C:\Program Files\Google\Chrome\Application\chrome.exe";
               
                if (String.IsNullOrEmpty(foundChromePath))
                {
                    // The Program Files path is checked before the x86 one, so it wins when both
                    // exist.
                    if (File.Exists(chromePath2))
                    {
                        foundChromePath = chromePath2;
                        return true;
                    }
                    if (File.Exists(chromePath))
                    {
                        foundChromePath = chromePath;
                        return true;
                    }
                }
                else
                    return true;
                
                // A failure caches nothing, so every call checks both paths again.
                return false;
            }
        }
                

        public void TryPrint(int id, int type, String html)
        {
            if (CanPrintChrome)
            {
                // Replaces every "<body" with the script plus an onload attribute; HTML without
                // "<body" is written unchanged and will not print by itself.
                html = html.Replace("<body", scriptAddon + "<body onload=\"printAndClose()\"");
                // For example, id 12 and type 3 give "12_3.html" in the temp folder, so a repeat
                // with the same id and type overwrites the earlier file.
                var path = Path.GetTempPath() + id + "_" + type + ".html";
                using (Stream stream = File.Create(path))
                {
                    var streamWriter = new StreamWriter(stream);
                    streamWriter.Write(html);                    
                    streamWriter.Close();
                }
                
                // The process is started without waiting for it; only its handle is released.
                using (Process chromeProcess = System.Diagnostics.Process.Start(foundChromePath, " /new-window --kiosk-printing  \"file:///" + path + "\""))
                {
                }
            }
        }
    }
}
