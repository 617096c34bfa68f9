/*
 * Each test runs the launcher's entry point inside this process and checks what it leaves behind:
 * the id file under the temporary CommonProgramFiles folder and the browser log named by
 * BROWSER_LOG. Start polls for the login dialog and hands it to an answer such as Login or Cancel,
 * which closes it by setting DialogResult. OpenedAddress waits for the log's last line. Decrypt
 * then pulls one query parameter out of that line and decrypts it with TripleDES.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace minelio.eshop.launcher.tests
{
    // Runs the program through its own entry point, in a temporary working folder and
    // CommonProgramFiles, with a timer that answers the login dialog.
    public class LauncherTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can restore it before it deletes the folder.
        /// </summary>
        private readonly string previousFolder = Environment.CurrentDirectory;
        private readonly string idFile;
        private readonly string browserLog;

        public LauncherTests()
        {
            Directory.CreateDirectory(folder);
            // Relative paths such as configuration.xml in Configure now resolve inside the
            // temporary folder.
            Environment.CurrentDirectory = folder;
            Environment.SetEnvironmentVariable("CommonProgramFiles", folder);
            browserLog = Path.Combine(folder, "browser.log");
            Environment.SetEnvironmentVariable("BROWSER_LOG", browserLog);
            // The file name uses this process's name because the launcher's entry point runs
            // inside the test process.
            idFile = Path.Combine(folder, "Solvetro.Launcher", Process.GetCurrentProcess().ProcessName + ".txt");
        }

        public void Dispose()
        {
            // Restored first, so the folder is no longer the current directory when it is deleted.
            Environment.CurrentDirectory = previousFolder;
            Directory.Delete(folder, true);
        }

        private void Start(Action<UserAuthentication> answer)
        {
            // Tick runs only while this thread pumps messages, as it does while the dialog is
            // shown, so the handler can touch the form directly.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                UserAuthentication dialog = Application.OpenForms.OfType<UserAuthentication>().FirstOrDefault();
                if (dialog != null)
                {
                    // Stopped before answering, so each Start answers the dialog only once.
                    timer.Stop();
                    answer(dialog);
                }
            };
            timer.Start();
            // Blocks until the entry point returns; passing null arguments works only if it takes
            // no parameters.
            typeof(Launcher).Assembly.EntryPoint.Invoke(null, null);
            timer.Dispose();
        }

        private static Action<UserAuthentication> Login(string user, string password, bool rememberMe)
        {
            return dialog =>
            {
                dialog.textUsername.Text = user;
                dialog.textPassword.Text = password;
                dialog.checkBoxRememberme.Checked = rememberMe;
                // Setting DialogResult on a modal form closes it with that result.
                dialog.DialogResult = DialogResult.OK;
            };
        }

        private static void Cancel(UserAuthentication dialog)
        {
            dialog.DialogResult = DialogResult.Cancel;
        }

        private string OpenedAddress()
        {
            // Polls at most 100 times, 100 ms apart (about 10 seconds), until the log exists and
            // is not empty; it then reads anyway, so a missing log throws.
            for (int i = 0; i < 100 && (!File.Exists(browserLog) || new FileInfo(browserLog).Length == 0); i++)
            {
                Thread.Sleep(100);
            }
            // Taking the last line means that when a test starts twice, the address comes from the
            // latest start.
            return File.ReadAllLines(browserLog).Last();
        }

        private static string Decrypt(string address, string name)
        {
            // read as the portal reads a query: '+' is a space, then %XX escapes
            string value = Uri.UnescapeDataString(Regex.Match(address, "[?&]" + name + "=([^&]*)").Groups[1].Value.Replace('+', ' '));
            // The same ASCII bytes serve as both key and IV, and the default CBC mode with PKCS7
            // padding applies.
            byte[] key = Encoding.ASCII.GetBytes("CHANGE_ME_24_BYTE_KEY_00");
            var decryptor = new TripleDESCryptoServiceProvider().CreateDecryptor(key, key);
            // A bad base64 value or a wrong key throws here or in ReadToEnd, which fails the test.
            using (var reader = new StreamReader(new CryptoStream(new MemoryStream(Convert.FromBase64String(value)), decryptor, CryptoStreamMode.Read)))
            {
                return reader.ReadToEnd();
            }
        }

        private void Configure()
        {
            // The url element ends in "key=", and the opened address is expected to start with
            // exactly this text.
            File.WriteAllText("configuration.xml", "<configuration><url>http://localhost/sessionAuth.aspx?key=</url></configuration>");
        }

        [Fact]
        public void FirstStartKeepsANewIdAcrossStarts()
        {
            // Cancelling still writes the id file, which is read between the two starts so the
            // second start can be compared with it.
            Start(Cancel);
            string id = File.ReadAllText(idFile).Trim();
            Start(Cancel);

            Assert.Matches("^[A-Za-z0-9/]{20,}$", id);
            Assert.Equal(id, File.ReadAllText(idFile).Trim());
            Assert.False(File.Exists(browserLog));
        }

        [Fact]
        public void EmptyPasswordEndsWithoutSavingCredentials()
        {
            Start(Login("alice", "", true));

            // An empty password does not save credentials even with Remember me ticked, and no
            // browser is opened.
            Assert.DoesNotContain("#", File.ReadAllText(idFile));
            Assert.False(File.Exists(browserLog));
        }

        [Fact]
        public void SecondStartEndsTheRunningLauncher()
        {
            // A sleep process is run under the launcher's name and would otherwise last 60
            // seconds. The 200 ms pause lets it start, and it must exit within 5 seconds of Start.
            string copy = Path.Combine(folder, "minelio.eshop.launcher");
            File.Copy("/bin/sleep", copy);
            Process running = Process.Start(copy, "60");
            Thread.Sleep(200);

            Start(Cancel);

            Assert.True(running.WaitForExit(5000));
        }

        [Fact]
        public void LoginOpensTheConfiguredAddress()
        {
            Configure();
            // "password" encrypts to base64 with a '+' in its first block
            Start(Login("alice", "password", false));

            string address = OpenedAddress();
            // The key parameter decrypts to the stored id, then '|', then a timestamp. The same
            // timestamp must also end usr and pwd.
            string key = Decrypt(address, "key");
            string time = key.Split('|')[1];
            Assert.StartsWith("http://localhost/sessionAuth.aspx?key=", address);
            Assert.Equal(File.ReadAllText(idFile).Trim() + "|" + time, key);
            // The timestamp has seconds precision, with no fraction and no zone suffix.
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d$", time);
            Assert.Equal("alice|" + time, Decrypt(address, "usr"));
            Assert.Equal("password|" + time, Decrypt(address, "pwd"));
        }

        [Fact]
        public void LoginSendsTheGatewayMac()
        {
            Configure();
            Start(Login("alice", "secret", false));

            string address = OpenedAddress();
            string time = Decrypt(address, "key").Split('|')[1];
            // The value is either a lower-case MAC with colons or the dashed all-zero form that
            // formatMac yields for 0 or negative input, followed by '|' and the same timestamp.
            Assert.Matches("^(([0-9a-f]{2}:){5}[0-9a-f]{2}|00-00-00-00-00-00)\\|" + time + "$", Decrypt(address, "gw"));
        }

        [Fact]
        public void WithoutConfigurationTheBuiltInAddressIsOpened()
        {
            // With no configuration.xml in the fresh folder, the launcher uses its built-in
            // address.
            Start(Login("alice", "secret", false));

            Assert.StartsWith("http://www.b2b.customer.example/sessionAuth.aspx?key=", OpenedAddress());
        }

        [Fact]
        public void RememberMeFillsTheNextLogin()
        {
            Configure();
            Start(Login("alice", "pass#word", true));
            string saved = File.ReadAllText(idFile).Trim();
            string user = null, password = null;

            // This answer only reads the pre-filled fields and accepts them, so the second login
            // sends the remembered values.
            Start(dialog =>
            {
                user = dialog.textUsername.Text;
                password = dialog.textPassword.Text;
                dialog.DialogResult = DialogResult.OK;
            });

            // The saved file must not hold the user name or password as plain text, yet both
            // return intact on the next start, including the '#'.
            Assert.DoesNotContain("alice", saved);
            Assert.DoesNotContain("pass#word", saved);
            Assert.Equal("alice", user);
            Assert.Equal("pass#word", password);
            // Here the last log line belongs to the second login.
            string address = OpenedAddress();
            Assert.StartsWith("alice|", Decrypt(address, "usr"));
            Assert.StartsWith("pass#word|", Decrypt(address, "pwd"));
        }

        [Fact]
        public void FormatMacWritesTheBytesLowestFirst()
        {
            // 0x060504030201 holds the bytes 01 to 06 from lowest to highest, so writing the
            // lowest byte first gives 01:02:03:04:05:06.
            Assert.Equal("01:02:03:04:05:06", MacResolver.formatMac(0x060504030201, ':'));
            // Zero and negative input both give the dashed zero string, whatever separator is
            // passed.
            Assert.Equal("00-00-00-00-00-00", MacResolver.formatMac(0, ':'));
            Assert.Equal("00-00-00-00-00-00", MacResolver.formatMac(-1, ':'));
        }
    }
}
