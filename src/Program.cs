/*
 * Runs the launcher: it ends other processes of the launcher's name, loads the portal address,
 * then reads or creates an id file named after the running executable. The file holds a random id
 * and, if the user asked to be remembered, the user name and password protected for the current
 * user, all joined by '#'. The file's values prefill the login dialog. After OK with both fields
 * filled, the id and credentials go to Launcher, whose Encrypt and EncryptDefaultGatewayMac run
 * before Open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Text;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace minelio.eshop.launcher
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Runs first, so only this instance goes on.
            KillAlreadyOpenProcess();
            ReadSettings();

            Application.EnableVisualStyles();
            string computerMac;
            string launcherFolder = System.Environment.ExpandEnvironmentVariables("%CommonProgramFiles%\\Solvetro.Launcher");

            // Built from the process name, so a renamed executable reads and writes its own id
            // file.
            string idFilePath = launcherFolder + @"\" + Process.GetCurrentProcess().ProcessName + ".txt";

            if (!Directory.Exists(launcherFolder))
            {
                Directory.CreateDirectory(launcherFolder);
            }

            string computerMacFromIdFile = "";
            string cUsr = "";
            string cPwd = "";

            if (File.Exists(idFilePath))
            {
                using (StreamReader reader = new StreamReader(idFilePath))
                {
                    computerMacFromIdFile = reader.ReadToEnd();
                }

                // Without '#' the whole file is the id. With it, parts 0, 1 and 2 are the id, the
                // user name and the password.
                if (computerMacFromIdFile.Contains("#"))
                {
                    string[] strings = computerMacFromIdFile.Split('#');

                    computerMacFromIdFile = strings[0];
                    try
                    {
                        cUsr = Unprotect(strings[1]);
                        cPwd = Unprotect(strings[2]);
                    }
                    catch (FormatException)
                    {
                        // credentials saved in plain text by an earlier version
                    }
                    catch (CryptographicException)
                    {
                        // credentials saved by another user of this machine
                    }
                }
            }
            else
            {
                // First run: a new GUID's 16 bytes give 24 Base64 characters, and dropping the two
                // trailing '=' and any '+' leaves at most 22. '/' stays in the id.
                Guid g = Guid.NewGuid();
                string GuidString = Convert.ToBase64String(g.ToByteArray());
                GuidString = GuidString.Replace("=", "");
                GuidString = GuidString.Replace("+", "");
                computerMac = GuidString;

                computerMacFromIdFile = computerMac;
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(computerMac);

                using (StreamWriter outfile = new StreamWriter(idFilePath))
                {
                    outfile.Write(sb.ToString());
                }
            }

            UserAuthentication userAuth = new UserAuthentication();
            userAuth.textUsername.Text = cUsr;
            userAuth.textPassword.Text = cPwd;

            userAuth.ShowDialog();

            // Cancelling, or leaving either field empty, ends the program without launching and
            // without rewriting the file.
            if (userAuth.DialogResult != DialogResult.OK
                || String.IsNullOrEmpty(userAuth.textUsername.Text)
                || String.IsNullOrEmpty(userAuth.textPassword.Text))
                return;

            cUsr = userAuth.textUsername.Text.TrimEnd();
            cPwd = userAuth.textPassword.Text.TrimEnd();

            // Rewrites the file with the id kept as the first field. Because Protect's Base64
            // holds no '#', reading back splits into exactly three parts. Leaving the box
            // unchecked keeps whatever the file already held.
            if (userAuth.checkBoxRememberme.Checked)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(computerMacFromIdFile + "#" + Protect(cUsr) + "#" + Protect(cPwd));

                using (StreamWriter outfile = new StreamWriter(idFilePath))
                {
                    outfile.Write(sb.ToString());
                }
            }
            Launcher launcher = new Launcher();
            launcher.cUsr = cUsr;
            launcher.cPwd = cPwd;

            // The file's line breaks are removed so the encrypted id carries none.
            launcher.nicMacAddress = computerMacFromIdFile.Replace("\r", "").Replace("\n", "");
            
            launcher.Encrypt();
            launcher.EncryptDefaultGatewayMac();
            launcher.Open();

            StaticContentServ();
        }

        /// <summary>
        /// configuration.xml is looked up in the current directory, not ApplicationPath. If the
        /// file exists but has no url element under its root, Settings.Url keeps its initial value.
        /// A missing file sets a different built-in address.
        /// </summary>
        static void ReadSettings()
        {
            Settings.ApplicationPath = Application.StartupPath;
            if (System.IO.File.Exists("configuration.xml"))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(@"configuration.xml");

                // get a reference to the root node
                XmlElement root = xmlDoc.DocumentElement; 
                XmlNode node = root.SelectSingleNode("url"); 

                if (node != null)
                    Settings.Url = node.InnerText;
            }
            else
            {
                Settings.Url = @"http://www.b2b.customer.example/sessionAuth.aspx?key=";
            }
        }

        // the credentials are kept for the current user only (DPAPI), as base64 that holds no '#'
        static string Protect(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        static string Unprotect(string text)
        {
            // Throws FormatException on text that is not Base64, and CryptographicException on
            // data protected for another user. Main catches both.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }

        static void StaticContentServ()
        {
        }

        /// <summary>
        /// Matches other processes by a fixed name, not by cur.ProcessName, so it finds them only
        /// while the executable keeps that name.
        /// </summary>
        static void KillAlreadyOpenProcess()
        {
            // grab ourselves (just incase the name of the executable has changed!!) //
            Process cur = Process.GetCurrentProcess();

            // grab the id //
            int _id = cur.Id;

            // now walk processes to grab by name //
            foreach (Process p in Process.GetProcessesByName("minelio.eshop.launcher"))
            {
                // skip ourselves (again) //
                if (p.Id == _id)
                    continue;

                p.Kill();
            }
        }
    }
    /// <summary>
    /// Shared static state: ReadSettings fills it before Launcher.Open reads Url, which must end
    /// where the first encrypted value is appended.
    /// </summary>
    public static class Settings
    {
        public static string ApplicationPath;
        public static string Url = "http://203.0.113.10/Portal/sessionAuth.aspx?key=";
    }
}
