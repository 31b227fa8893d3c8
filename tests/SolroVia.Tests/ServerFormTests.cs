using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Win32;
using SolroVia.Properties;
using Xunit;

namespace SolroVia.Tests
{
    // Starts the SQL Server stand-in on a fresh data folder, removes the window's registry key and
    // opens the window once, as on a first run.
    public class FirstRun : IDisposable
    {
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "SolroVia.Tests." + Guid.NewGuid().ToString("N"));
        public readonly List<string> Messages;
        readonly Process server;

        public FirstRun()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Makes COMPUTERNAME, which is not always set outside Windows, match
            // Environment.MachineName, the name the backup tab test expects in its message.
            Environment.SetEnvironmentVariable("COMPUTERNAME", Environment.MachineName);
            Registry.CurrentUser.DeleteSubKeyTree(ServerFormTests.Key, false);
            server = Process.Start(new ProcessStartInfo("mono", "SqlServer.exe \"" + DataFolder + "\" \"<SA_SETUP_PASSWORD>\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            server.StandardOutput.ReadLine();
            Messages = ServerFormTests.Run(form => { });
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(DataFolder, true);
        }
    }

    public class ServerFormTests : IClassFixture<FirstRun>
    {
        public const string Key = "Software\\SalesApplication\\Config\\DB_Server";
        const string Local = "Data Source=localhost;Initial Catalog=CYVORIO;Persist Security Info=True;User ID=sa;Password=<SA_PASSWORD>";
        readonly FirstRun firstRun;

        public ServerFormTests(FirstRun firstRun)
        {
            this.firstRun = firstRun;
            // Each test starts with the backup list at its default, as for a new user, and the
            // server saved as localhost.
            Settings.Default.PropertyValues.Remove("DB_BK_FileNames");
            Settings.Default.PropertyValues.Add(new SettingsPropertyValue(Settings.Default.Properties["DB_BK_FileNames"]));
            Settings.Default["CYVORIO_ConnectionString"] = Local;
        }

        // Opens the window as Program does and, once it shows, runs act; each message box is
        // answered with answer and its text kept. The window is closed when act is done.
        internal static List<string> Run(Action<ServerForm> act, DialogResult answer = DialogResult.OK)
        {
            var messages = new List<string>();
            var form = new ServerForm();
            // A failure in act, such as a failed Assert, is kept rather than thrown from the Shown
            // handler, so the window still closes and Application.Run returns; it is then rethrown
            // with its original stack trace.
            Exception failure = null;
            form.Shown += (sender, e) =>
            {
                try
                {
                    act(form);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                form.Close();
            };
            // This is the Windows Forms timer, so ticks run on the UI thread and keep coming while
            // a modal message box opened by act runs its own loop.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The box is found by its type name and its text is read from a private field,
                    // both internals of the Windows Forms implementation in use; ToList is needed
                    // because closing boxes may change OpenForms while it is enumerated.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
                Application.Run(form);
            }
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
            return messages;
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searching all children reaches controls inside the tab pages; a missing name throws
            // at [0].
            return (T)form.Controls.Find(name, true)[0];
        }

        static void Click(Form form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        [Fact]
        public void FirstRunCreatesTheDatabaseAndMovesSaToTheRunningPassword()
        {
            Assert.Equal(new[] { "Database Successfully Created." }, firstRun.Messages);
            Assert.Equal("localhost", Registry.CurrentUser.OpenSubKey(Key).GetValue("ServerName"));
            using (var conn = new SqlConnection(Local))
                conn.Open();
        }

        [Fact]
        public void TestConnectionReportsWhetherTheServerAnswers()
        {
            var messages = Run(form =>
            {
                Click(form, "btnTestConn");
                Find<TextBox>(form, "txtBxDBServerName").Text = "localhost,1";
                Click(form, "btnTestConn");
            });
            Assert.Equal(new[] { "Connection to localhost was SUCCESSFUL!!!",
                "localhost,1 SQL Express Database not running or not accessible." }, messages);
        }

        [Fact]
        public void SaveKeepsTheServerInTheRegistryAndTheConnectionStringInTheSettings()
        {
            string folder = firstRun.DataFolder + "/";
            var messages = Run(form =>
            {
                Find<TextBox>(form, "txtBxDbBkPath").Text = folder;
                Click(form, "btnSave");
                Assert.False(form.Visible);
            });
            Assert.Equal(new[] { "Save Successfully!" }, messages);
            Assert.Equal(folder, Registry.CurrentUser.OpenSubKey(Key).GetValue("DB_Backup_Path"));
            Settings.Default.Reload();
            Assert.Equal(Local, Settings.Default["CYVORIO_ConnectionString"]);
        }

        [Fact]
        public void BackupTabOpensOnlyForTheLocalServerAndProposesTheNewestBackup()
        {
            Settings.Default["DB_BK_FileNames"] = new StringCollection { "Default_Backup.bak", "old.bak", "new.bak" };
            var messages = Run(form =>
            {
                var tabs = Find<TabControl>(form, "tabControl1");
                tabs.SelectedIndex = 1;
                Assert.Equal(1, tabs.SelectedIndex);
                Assert.Equal(new[] { "old.bak", "new.bak" }, Find<ListBox>(form, "lstBxBKFiles").Items.Cast<string>());
                Assert.Equal("new.bak", Find<TextBox>(form, "txtBxDbRestorePath").Text);

                tabs.SelectedIndex = 0;
                // A server that is neither localhost nor this machine makes the window refuse the
                // backup tab and stay on the first one.
                Settings.Default["CYVORIO_ConnectionString"] = Local.Replace("localhost", "pos-db.example");
                tabs.SelectedIndex = 1;
                Assert.Equal(0, tabs.SelectedIndex);
            });
            Assert.Equal(new[] { "This feature is only available if the SQL Server is install on this local computer " +
                Environment.MachineName + " or localhost" }, messages);
        }

        [Fact]
        public void BackupWritesTheFileOnTheServerAndAddsItToTheSavedList()
        {
            string folder = Path.Combine(firstRun.DataFolder, "backups");
            Directory.CreateDirectory(folder);
            string restorePath = null;
            var messages = Run(form =>
            {
                Find<TabControl>(form, "tabControl1").SelectedIndex = 1;
                Find<TextBox>(form, "txtBxDbBkPath").Text = folder;
                Click(form, "btnBKDB");
                restorePath = Find<TextBox>(form, "txtBxDbRestorePath").Text;
                Find<TextBox>(form, "txtBxDbBkPath").Text = folder + "-missing";
                Click(form, "btnBKDB");
                Settings.Default["CYVORIO_ConnectionString"] = Local.Replace("localhost", "localhost,1");
                Click(form, "btnBKDB");
            });
            Assert.Equal(3, messages.Count);
            Assert.Equal("Database Successfully Backup.", messages[0]);
            Assert.StartsWith("Cannot open backup device '" + folder + "-missing\\SolroVia_DB_Backup_", messages[1]);
            Assert.StartsWith(folder + "\\SolroVia_DB_Backup_", restorePath);
            Assert.Equal(restorePath.Replace('\\', '/'), Directory.GetFiles(folder).Single());
            Assert.Equal(folder, Registry.CurrentUser.OpenSubKey(Key).GetValue("DB_Backup_Path"));
            Settings.Default.Reload();
            Assert.Equal(new[] { "Default_Backup.bak", restorePath }, Settings.Default.DB_BK_FileNames.Cast<string>());
        }

        [Fact]
        public void RestoreFromAFileThatIsNotABackupShowsTheServerErrorAndKeepsTheDatabase()
        {
            string mdf = Path.Combine(firstRun.DataFolder, "CYVORIO.mdf");
            byte[] before = File.ReadAllBytes(mdf);
            var messages = Run(form =>
            {
                Find<TabControl>(form, "tabControl1").SelectedIndex = 1;
                Find<TextBox>(form, "txtBxDbRestorePath").Text = mdf;
                Click(form, "btnRestore");
            }, DialogResult.Yes);
            Assert.StartsWith("Are you sure you want to restore the database with the contents of " + mdf + "?", messages[0]);
            Assert.StartsWith("The media family on device '" + mdf + "' is incorrectly formed.", messages[1]);
            Assert.Equal(before, File.ReadAllBytes(mdf));

            // The failed restore gave CYVORIO back to all its users.
            SqlConnection.ClearAllPools();
            using (var first = new SqlConnection(Local))
            using (var second = new SqlConnection(Local))
            {
                first.Open();
                second.Open();
            }
        }

        [Fact]
        public void CloseClosesTheWindow()
        {
            var messages = Run(form =>
            {
                Click(form, "btnCancel");
                Assert.False(form.Visible);
            });
            Assert.Empty(messages);
        }
    }
}
