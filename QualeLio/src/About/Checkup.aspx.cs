/*
 * Builds an HTML diagnostics report for the running web application and shows it in a label when
 * the page loads. CheckAll runs a fixed sequence of checks and appends one result row per check to
 * a single StringBuilder: runtime and DirectX versions, assembly version, locale, the process
 * account, folder access, outbound HTTP reachability and a remote license query. GetTableStart and
 * GetTableEnd bracket each category, so every start must be closed before the next category opens.
 * GetRow formats individual results. Each check that can throw sits in its own try block, so a
 * failure becomes a report row and the later checks still run.
 */
namespace QualeLio.About {
    using System;
    using System.Data;
    using System.Net;
    using System.Net.Sockets;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Text;
    using System.Security.Principal;
    using System.Globalization;
    using System.IO;
    using System.Security.AccessControl;
    
    using EvbeDex.Web;
    using Microsoft.Win32;

    /// <summary>
    /// Page that runs the diagnostic pass on every request and writes the finished markup into the
    /// Results label.
    /// </summary>
    public class Checkup : Page {
        protected HtmlForm Form1;
        /// <summary>
        /// Receives the whole report as raw HTML at the end of CheckAll, replacing any previous
        /// text.
        /// </summary>
        protected System.Web.UI.WebControls.Label Results;

        /// <summary>
        /// Runs on postbacks as well as first loads, so every request repeats all checks, including
        /// the network calls and file writes.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            CheckAll();
        }

        public void CheckAll() {
            string Filename;
            // These flags are shared by the MailProcessing and App_Data tests. Each path through a
            // test assigns all three before its summary reads them, which satisfies C# definite
            // assignment.
            bool SuccessRead;
            bool SuccessWrite;
            bool SuccessDelete;

            StringBuilder sb = new StringBuilder();

            sb.Append(GetTableStart("Version Checks"));
            // This row is unconditional: if this code is running, the site is already mapped to an
            // ASP.NET runtime.
            sb.Append(GetRow("OK", "Microsoft .Net Framework Mapping Test", "", false));

            // Framework Version
            try {
                string sysVersion = System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion();

                // GetSystemVersion returns a string with a leading "v", which Substring(1) drops
                // so Version can parse it. For example, "v2.0.50727" becomes 2.0.50727.
                Version CurVersion = new Version(sysVersion.Substring(1));
                Version MinVersion = new Version(2, 0);

                // The comparison is strict. 2.0.50727 passes because the build 50727 outranks the
                // unset build of 2.0, but a bare "v2.0" would not pass.
                if (CurVersion > MinVersion) {
                    sb.Append(GetRow("OK", "Microsoft .Net Framework Version - " + sysVersion, "", false));
                }
                else {
                    sb.Append(GetRow("Failed", "Microsoft.Net Framework Version", "This product requires Microsoft.Net 2.0 in order to run.  This site, however is mapped to version " + sysVersion + ".  You need to update the Framework version before this product will run correctly.", true));
                }
            }
            catch(Exception ex) {
                sb.Append(GetRow("Failed", "Microsoft.Net Framework Version", "The Microsoft.Net Framework version could not be obtained.  The reason for this is " + ex.Message, true));
            }

            // DirectX Version - This has to be obtained from the registry
            try {
                // Opened read-only. OpenSubKey returns null rather than throwing when the key is
                // absent, which the next branch handles.
                RegistryKey DirectXKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX", false);

                if (DirectXKey == null) {
                    sb.Append(GetRow("Failed", "DirectX Version - Undetected", "SmarterMail requires at least DirectX 8.0 in order to properly render charts.  You may update your version of DirectX by using Windows Update.", true));
                }
                else {
                    // The default applies when the value is missing. If the stored value is not a
                    // string, the cast throws and the outer catch reports the check as Skipped.
                    string sDirectxVersion = (string)DirectXKey.GetValue("Version", "Not Installed");

                    if (sDirectxVersion == "Not Installed")
                        sb.AppendFormat("<li>DirectX UNDETECTED: <font color=red>**FAIL**</font></li>");
                    else {
                        try {
                            // Version throws on fewer than two parts or on non-numeric parts; the
                            // catch below turns that into a Failed row.
                            Version DirectXVersion = new Version(sDirectxVersion);

                            if (DirectXVersion >= new Version(4, 8)) {
                                sb.Append(GetRow("OK", string.Format("DirectX Version - {1}.{2} - v{0}", sDirectxVersion, DirectXVersion.Minor, DirectXVersion.Build), "", false));
                            }
                            else {
                                sb.Append(GetRow("Failed", string.Format("DirectX Version - {1}.{2} - v{0}", sDirectxVersion, DirectXVersion.Minor, DirectXVersion.Build), "SmarterMail requires at least DirectX 8.0 in order to properly render charts.  You may update your version of DirectX by using Windows Update.", true));
                            }
                        }
                        catch {
                            sb.Append(GetRow("Failed", string.Format("DirectX Version - v{0}", sDirectxVersion), "The version of DirectX that you have installed was not recognized by SmarterMail.  SmarterMail requires at least DirectX 8.0 in order to properly render charts.  You may update your version of DirectX by using Windows Update.", true));
                        }
                    }
                    DirectXKey.Close();
                }
            }
            catch (Exception ex) {
                sb.Append(GetRow("Skipped", "DirectX Version - Not detectable", "SmarterMail could not detect DirectX on your system because of an error.  The error is " + ex.Message + ".  Ensure that you have installed DirectX 8.0 or higher.  If you have, please ignore this message.", true));
            }

            // SmarterMail Product Version
            try {
                string sMailVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
                sb.Append(GetRow("OK", "SmarterMail Product Version - v" + sMailVersion, "", false));
            }
            catch (Exception ex) {
                sb.Append(GetRow("Failed", "SmarterMail Product Version", "The SmarterMail version could not be obtained.  The reason for this is " + ex.Message, true));
            }
            sb.Append(GetTableEnd());

            sb.Append(GetTableStart("Locale Settings"));
            // Locale Settings
            try {
                // Each locale is shown as its culture name and English name, for example "en-US -
                // English (United States)".
                string sInstalledUICulture = System.Globalization.CultureInfo.InstalledUICulture.Name + " - " + System.Globalization.CultureInfo.InstalledUICulture.EnglishName;
                string sCurrentCulture = System.Globalization.CultureInfo.CurrentCulture.Name + " - " + System.Globalization.CultureInfo.CurrentCulture.EnglishName;
                string sCurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture.Name + " - " + System.Globalization.CultureInfo.CurrentUICulture.EnglishName;

                sb.Append(GetRow("OK", "OS Locale - " + sInstalledUICulture, "", false));
                sb.Append(GetRow("OK", "Current Locale - " + sCurrentCulture, "", false));
                sb.Append(GetRow("OK", "CurrentUI Locale - " + sCurrentUICulture, "", false));
                // ToShortDateString and ToShortTimeString use the current culture, so these rows
                // show the patterns the server will actually produce.
                sb.Append(GetRow("OK", "Date Format - " + DateTime.Now.ToShortDateString(), "", false));
                sb.Append(GetRow("OK", "Time Format - " + DateTime.Now.ToShortTimeString(), "", false));
            }
            catch (Exception ex) {
                sb.Append(GetRow("Failed", "Locale Settings", "The locale settings could not be obtained.  The reason for this is " + ex.Message, true));
            }
            sb.Append(GetTableEnd());

            sb.Append(GetTableStart("Folder Permissions"));

            // Username
            string UserName="";

            try {
                WindowsPrincipal CurUser = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                UserName = CurUser.Identity.Name;
                // Split with a count of 2 removes only the first segment. "HOST\account" yields
                // "account", while "A\B\C" keeps "B\C". A name with no separator is left whole.
                if (UserName.Split(new char[]{'\\', '/'}, 2).Length == 2)
                    UserName = UserName.Split(new char[]{'\\', '/'}, 2)[1];

                sb.Append(GetRow("OK", "NT Username Retrieval: " + UserName, "", false));
            }
            catch (Exception ex) {
                sb.Append(GetRow("Failed", "NT Username Retrieval", "Unable to gather username information.  The reason for this is " + ex.Message, true));
            }

            // MailProcessing Folder Read
            try {
                // Opening the reader is enough to prove read access; the contents are never read.
                // If the file is missing, the test also fails.
                Filename = WebPath.PhysicalAppPath + @"MailProcessing\AboutThisFolder.txt";
                StreamReader MailProcessingReader = new StreamReader(Filename);
                MailProcessingReader.Close();

                SuccessRead = true;
            }
            catch {
                SuccessRead = false;
            }

            // MailProcessing Folder Write
            try {
                Filename = WebPath.PhysicalAppPath + @"MailProcessing\TestFile-DeleteMe.txt";
                // The false argument overwrites any earlier test file instead of appending to it.
                StreamWriter MailProcessingWriter = new StreamWriter(Filename, false);
                MailProcessingWriter.WriteLine("This is a test file.  Feel free to delete it.");
                MailProcessingWriter.Close();

                SuccessWrite = true;

                // If the expected file was missing or unreadable, reading back the file just
                // written gives a second chance, so read access is judged on a file known to
                // exist.
                if (SuccessRead == false) {
                    try {
                        Filename = WebPath.PhysicalAppPath + @"MailProcessing\TestFile-DeleteMe.txt";
                        StreamReader ReadTest = new StreamReader(Filename);
                        ReadTest.Close();
                        SuccessRead = true;
                    }
                    catch {}
                }

                // MailProcessing Folder Delete
                try {
                    // This delete is nested inside the write block, so a failed write skips it and
                    // the outer catch marks delete as failed too.
                    Filename = WebPath.PhysicalAppPath + @"MailProcessing\TestFile-DeleteMe.txt";
                    File.Delete(Filename);
                    SuccessDelete = true;
                }
                catch {
                    SuccessDelete = false;
                }
            }
            catch {
                // Any failure while writing or closing the file counts as both a write failure and
                // a delete failure.
                SuccessWrite = false;
                SuccessDelete = false;
            }

            // Return overall success or failure and any relevant information
            if (SuccessRead == true && SuccessWrite != false && SuccessDelete != false) {
                sb.Append(GetRow("OK", "/MailProcessing/ Folder Permissions Test", "", false));
            }
            else {
                string sMessage = "";

                if (!SuccessRead)
                    sMessage += "Cannot READ from the directory.  ";
                if (!SuccessWrite)
                    sMessage += "Cannot WRITE to the directory.  ";
                if (!SuccessDelete)
                    sMessage += "Cannot DELETE from the directory.  ";
                // If only write failed, the notes read "Cannot WRITE to the directory.  Cannot
                // DELETE from the directory.  Please modify the permissions using NTFS." The
                // delete line appears because a failed write also clears the delete flag.
                sMessage += "Please modify the permissions using NTFS.";

                sb.Append(GetRow("Failed", "/MailProcessing/ Folder Permissions Test", sMessage, true));
            }

            // App_Data Folder Read
            try {
                // Unlike the MailProcessing test, there is no read-back of the written file here,
                // so read access depends only on this file existing and opening.
                Filename = WebPath.PhysicalAppPath + @"App_Data\PagePermissions.txt";
                StreamReader AppDataReader = new StreamReader(Filename);
                AppDataReader.Close();

                SuccessRead = true;
            }
            catch {
                SuccessRead = false;
            }

            // App_Data Folder Write
            try {
                Filename = WebPath.PhysicalAppPath + @"App_Data\TestFile-DeleteMe.txt";
                StreamWriter MailProcessingWriter = new StreamWriter(Filename, false);
                MailProcessingWriter.WriteLine("This is a test file.  Feel free to delete it.");
                MailProcessingWriter.Close();

                SuccessWrite = true;

                // App_Data Folder Delete
                try {
                    Filename = WebPath.PhysicalAppPath + @"App_Data\TestFile-DeleteMe.txt";
                    File.Delete(Filename);
                    SuccessDelete = true;
                }
                catch {
                    SuccessDelete = false;
                }
            }
            catch {
                SuccessWrite = false;
                SuccessDelete = false;
            }

            // Return overall success or failure and any relevant information
            if (SuccessRead == true && SuccessWrite != false && SuccessDelete != false) {
                sb.Append(GetRow("OK", "/App_Data/ Folder Permissions Test", "", false));
            }
            else {
                string sMessage = "";

                if (!SuccessRead)
                    sMessage += "Cannot READ from the directory.  ";
                if (!SuccessWrite)
                    sMessage += "Cannot WRITE to the directory.  ";
                if (!SuccessDelete)
                    sMessage += "Cannot DELETE from the directory.  ";
                sMessage += "Please modify the permissions using NTFS.";

                sb.Append(GetRow("Failed", "/App_Data/ Folder Permissions Test", sMessage, true));
            }

            // Windows Temp Directory access test
            try {
                // The parent of the system directory is taken as the Windows root, so for example
                // C:\Windows\System32 leads to C:\Windows\Temp.
                string systemRoot = Path.GetDirectoryName(Environment.SystemDirectory);
                string tempDir = Path.Combine(systemRoot, "Temp");
                // A new GUID, formatted without hyphens, gives each run a distinct file name, so
                // earlier test files are never overwritten.
                string filePath = Path.Combine(tempDir, Guid.NewGuid().ToString("n") + ".txt");
                File.WriteAllText(filePath, "test");
                sb.Append(GetRow("OK", "Windows Temp Folder Writable", "", false));
            }
            catch {
                // This failure row has no notes; the exception is discarded.
                sb.Append(GetRow("Failed", "Windows Temp Folder Writable", "", false));
            }

            sb.Append(GetTableEnd());

            sb.Append(GetTableStart("Internet Connectivity"));
            // Connection to Yahoo
            try {
                // GetResponse throws a WebException on a connection failure or on an error HTTP
                // status. Either case becomes a Failed row carrying the exception message.
                WebRequest MyRequest = WebRequest.Create("http://www.yahoo.com");
                WebResponse MyResponse = MyRequest.GetResponse();
                MyResponse.Close();

                sb.Append(GetRow("OK", "Connect to yahoo.com", "", false));
            }
            catch(Exception ex) {
                sb.Append(GetRow("Failed", "Connect to yahoo.com", ex.Message, true));
            }

            // Connection to Google
            try {
                WebRequest MyRequest = WebRequest.Create("http://www.google.com");
                WebResponse MyResponse = MyRequest.GetResponse();
                MyResponse.Close();

                sb.Append(GetRow("OK", "Connect to google.com", "", false));
            }
            catch(Exception ex) {
                sb.Append(GetRow("Failed", "Connect to google.com", ex.Message, true));
            }

            // Activation Test
            try {
                // Unlike the two site checks above, a failure here is reported without notes or
                // the exception message.
                WebRequest MyRequest = WebRequest.Create("http://activation.example/Billing/Services/Activation.asmx");
                WebResponse MyResponse = MyRequest.GetResponse();
                MyResponse.Close();

                sb.Append(GetRow("OK", "Connect to activation page", "", false));
            }
            catch {
                sb.Append(GetRow("Failed", "Connect to activation page", "", false));
            }
            sb.Append(GetTableEnd());

            sb.Append(GetTableStart("Product Checks"));
            // Stays null when the remote call throws, and that null is what turns the activation
            // check into a Skipped row.
            EvbeDex.ZallaLio.Remoting.LicenseData LicenseData = null;

            // Test the connection to the remoting server
            try {
                // A single remote call both proves the service connection and supplies the license
                // data for the next check.
                LicenseData = EvbeDex.ZallaLio.Remoting.RemoteServers.GetLicenseInfo();
                sb.Append(GetRow("OK", "Connection to SmarterMail Service", "", false));
            }
            catch (Exception x) {
                sb.Append(GetRow("Failed", "Connection to SmarterMail Service", x.Message, true));
            }

            // Other tests. Just make sure they don't break anything
            if (LicenseData != null) {
                if (LicenseData.isActivated) {
                    sb.Append(GetRow("OK", "Product Activated?", "", false));
                }
                else {
                    sb.Append(GetRow("Failed", "Product Activated?", "", false));
                }
            }
            else {
                sb.Append(GetRow("Skipped", "Product Activated?", "This test was skipped because the SmarterMail Service could not be contacted.", true));
            }

            sb.Append(GetTableEnd());

            // The report is built completely before it is assigned, so the label receives either
            // the whole report or nothing.
            Results.Text = sb.ToString();
        }

        public string GetTableStart(string categoryName) {
            // Opens an outer bordered table with one cell wrapping an inner two-column table. The
            // category name goes in a full-width header row and is inserted without HTML encoding.
            return "<table cellpadding=\"0\" cellspacing=\"0\" border=\"1\" width=\"90%\" align=\"center\" bgcolor=\"white\"><tr><td><table cellpadding=\"5\" cellspacing=\"0\" border=\"0\" width=\"100%\" bgcolor=\"white\"><tr bgcolor=\"navy\"><td colspan=\"2\" bgcolor=\"navy\"><font color=\"white\"><b>" + categoryName + @"</b></font></td></tr>" + "\r\n";
        }

        public string GetTableEnd() {
            // Closes the inner table first, then the outer cell, row and table, mirroring
            // GetTableStart.
            return "</table></td></tr></table><br>\r\n";
        }

        public string GetRow(string successOrFail, string Test, string Notes, bool ShowNotes) {
            StringBuilder stb = new StringBuilder();

            stb.Append("<tr><td width=2% nowrap>");

            // Status is matched case-insensitively with invariant lowering. "failed" shows in red,
            // "ok" shows in green as "Passed", and any other value, such as "Skipped", is printed
            // as given.
            if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "failed")
                stb.Append("<font color=\"red\">Failed&nbsp;</font>");
            else if (successOrFail.ToLower(CultureInfo.InvariantCulture) == "ok")
                stb.Append("<font color=\"green\">Passed&nbsp;</font>");
            else
                stb.AppendFormat("{0}&nbsp;", successOrFail);

            stb.AppendFormat("</td><td>{0}</td></tr>", Test);

            // The notes row is emitted only when ShowNotes is true, so callers passing false
            // suppress it even when Notes has text.
            if (ShowNotes)
                stb.AppendFormat("<tr><td></td><td>Notes: {0}</td></tr>", Notes);

            return stb.ToString();
        }

        // This checks to see if the app has write permissions in the directory
        public bool CheckWrite(string filename) {
            try {
                // Opening in append mode writes no bytes, so an existing file is left unchanged.
                // When the file does not exist, nothing is tried and the method returns true.
                if (File.Exists(filename)) {
                    StreamWriter fs = new StreamWriter(filename, true);
                    fs.Close();
                }
                return true;
            }
            catch {
                return false;
            }
        }
    }
}
