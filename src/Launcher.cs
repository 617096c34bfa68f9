/*
 * Builds a browser address that carries a machine id, the default gateway's MAC address and the
 * user's name and password. Each value is joined by '|' to a timestamp taken at construction,
 * encrypted with Triple DES under a fixed key and Base64-encoded. Callers must run Encrypt and
 * EncryptDefaultGatewayMac before Open, because Open reads the two fields they fill. Open encrypts
 * the credentials itself and then hands the finished address to the shell, or to xdg-open on Unix.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Net.NetworkInformation;

namespace minelio.eshop.launcher
{
    class Launcher
    {
        
        /// <summary>
        /// Fixed once in the constructor and appended to every encrypted value, so all parts of one
        /// address carry the same time.
        /// </summary>
        private string accessDate;
        /// <summary>
        /// Must be set before Encrypt. Program fills it with the id read from its id file, not with
        /// an adapter address.
        /// </summary>
        public string nicMacAddress;
        public string cUsr;
        public string cPwd;

        /// <summary>
        /// Stays null until Encrypt runs, and Open passes it to Uri.EscapeDataString, which throws
        /// on null.
        /// </summary>
        private string encryptedBuffer;

        /// <summary>
        /// Plain MAC text kept by EncryptDefaultGatewayMac, alongside its encrypted form below.
        /// </summary>
        private string DefaultGatewayMacAddress;
        private string encryptedDefaultGatewayMac;

        private string encryptedString;

        public Launcher()
        {
            accessDate = SerializeDate();
        }
        
        /// <summary>
        /// Opens or creates the file and seeks to its end, so each call appends one line,
        /// optionally prefixed with local date and time. Closing the writer flushes the text
        /// through to the file.
        /// </summary>
        protected void WriteToLog(string logFile, string line, bool writeDateTime)
        {
            FileStream fs = new FileStream(logFile, FileMode.OpenOrCreate);
            fs.Position = fs.Length;
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding(1253));
            if (writeDateTime)
            {
                line = DateTime.Now.ToString() + " " + line;
            }
            sw.WriteLine(line);
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Encrypts "id|yyyy-MM-ddTHH:mm:ss". The same 24 ASCII bytes are passed to CreateEncryptor
        /// as both key and IV, so equal inputs at the same second give equal output.
        /// </summary>
        public string Encrypt()
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            TripleDESCryptoServiceProvider mTripleDesProvider = new TripleDESCryptoServiceProvider();
            byte[] mTripleDesKey = ascii.GetBytes("CHANGE_ME_24_BYTE_KEY_00");
            string strDate = nicMacAddress + "|" + accessDate; //address(nic mac address) + date + time 
            MemoryStream ms = new MemoryStream();
            CryptoStream encStream = new CryptoStream(ms, mTripleDesProvider.CreateEncryptor(mTripleDesKey, mTripleDesKey), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(encStream);

            sw.Write(strDate);
            // The writer must flush its buffered characters into the crypto stream first.
            // FlushFinalBlock then pads and writes the last block, without which the output would
            // lack its final bytes.
            sw.Flush();
            encStream.FlushFinalBlock();
            sw.Flush();

            // GetBuffer returns the whole backing array, which can be longer than the data, so
            // only ms.Length bytes are encoded.
            encryptedBuffer = Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
            return encryptedBuffer;
        }
        
        /// <summary>
        /// Same scheme as Encrypt, with the gateway MAC in place of the id. When no MAC resolves,
        /// the plain text becomes "00-00-00-00-00-00".
        /// </summary>
        public string EncryptDefaultGatewayMac()
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            TripleDESCryptoServiceProvider mTripleDesProvider = new TripleDESCryptoServiceProvider();
            byte[] mTripleDesKey = ascii.GetBytes("CHANGE_ME_24_BYTE_KEY_00");
            DefaultGatewayMacAddress = GetRouterMacAddress();
            string strDate = DefaultGatewayMacAddress + "|" + accessDate;
            MemoryStream ms = new MemoryStream();
            CryptoStream encStream = new CryptoStream(ms, mTripleDesProvider.CreateEncryptor(mTripleDesKey, mTripleDesKey), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(encStream);

            sw.Write(strDate);
            sw.Flush();
            encStream.FlushFinalBlock();
            sw.Flush();

            encryptedDefaultGatewayMac = Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
            return encryptedDefaultGatewayMac;
        }

        /// <summary>
        /// Reads Now once, so all parts come from one instant, and zero-pads every part but the
        /// year. For example, month 3 and hour 7 are written as "03" and "07", giving the form
        /// yyyy-MM-ddTHH:mm:ss in local time.
        /// </summary>
        private string SerializeDate()
        {
            StringBuilder sb = new StringBuilder();
            DateTime todayDate = System.DateTime.Now;
            int year = todayDate.Year;
            int month = todayDate.Month;
            int day = todayDate.Day;
            int hour = todayDate.Hour;
            int minute = todayDate.Minute;
            int second = todayDate.Second;

            sb.Append(year);
            sb.Append('-');

            if (month < 10)
            {
                sb.Append('0');
            }

            sb.Append(month);
            sb.Append('-');

            if (day < 10)
            {
                sb.Append('0');
            }

            sb.Append(day);
            sb.Append("T");

            if (hour < 10)
            {
                sb.Append("0");
            }

            sb.Append(hour);
            sb.Append(":");

            if (minute < 10)
            {
                sb.Append("0");
            }

            sb.Append(minute);
            sb.Append(":");

            if (second < 10)
            {
                sb.Append("0");
            }

            sb.Append(second);

            return sb.ToString();
        }

        /// <summary>
        /// Takes the first gateway of the first interface that is Up and lists any gateway, in the
        /// order GetAllNetworkInterfaces returns them. Returns an empty string when there is none.
        /// </summary>
        public string GetRouterIPAddress()
        {
            string result = "";
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in interfaces)
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    System.Net.NetworkInformation.GatewayIPAddressInformationCollection addresses = networkInterface.GetIPProperties().GatewayAddresses;
                    if (addresses.Count > 0)
                    {
                        System.Net.NetworkInformation.GatewayIPAddressInformation address = addresses[0];
                        result = address.Address.ToString();
                        break;
                    }
                }
            }
            
            return result;
        }

        public string GetRouterMacAddress()
        {
            string routerIPaddress = GetRouterIPAddress();
            // ARP yields the MAC as a packed integer, which is printed with ':' between the byte
            // pairs.
            return MacResolver.formatMac(MacResolver.getRemoteMAC(routerIPaddress), ':');
        }

        /// <summary>
        /// Open uses this for the user name and then the password, so the field keeps only the last
        /// result. A null argument acts as empty, because string concatenation treats null that
        /// way.
        /// </summary>
        public string EncryptString(string toEncrypt)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            TripleDESCryptoServiceProvider mTripleDesProvider = new TripleDESCryptoServiceProvider();
            byte[] mTripleDesKey = ascii.GetBytes("CHANGE_ME_24_BYTE_KEY_00");
            string strDate = toEncrypt + "|" + accessDate;
            MemoryStream ms = new MemoryStream();
            CryptoStream encStream = new CryptoStream(ms, mTripleDesProvider.CreateEncryptor(mTripleDesKey, mTripleDesKey), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(encStream);

            sw.Write(strDate);
            sw.Flush();
            encStream.FlushFinalBlock();
            sw.Flush();

            encryptedString = Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
            return encryptedString;
        }

        public void Open()
        {
            var psi = new ProcessStartInfo
            {
                UseShellExecute = true
            };
            // The first encrypted value is appended directly to Settings.Url, which ends in
            // "key=". Every part is escaped because Base64 output can hold '+', '/' and '='.
            psi.FileName = Settings.Url + Uri.EscapeDataString(encryptedBuffer) + "&gw=" + Uri.EscapeDataString(encryptedDefaultGatewayMac) + "&usr=" + Uri.EscapeDataString(EncryptString(cUsr)) + "&pwd=" + Uri.EscapeDataString(EncryptString(cPwd));

            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono cannot shell-execute an address: hand it to the desktop's browser
                psi.Arguments = "\"" + psi.FileName + "\"";
                psi.FileName = "xdg-open";
                // With shell execute off, Process.Start runs xdg-open as a program and passes the
                // quoted address as its single argument.
                psi.UseShellExecute = false;
            }
            
            Process.Start(psi);
        }
    }
}
