/*
 * Lets the user choose the SQL Server that hosts the CYVORIO database, creates or attaches that
 * database on first run, and backs it up and restores it. The load handler fills the form from a
 * per-user registry key, then probes the server through DoesCYVORIOExists, which tries the running
 * sa password and then the setup password and calls changeSaLogin to move sa over. Save writes the
 * server name to the registry and a matching connection string to application settings. The
 * backup, restore and browse handlers read that string, the registry key and the stored list of
 * backup files.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;

namespace SolroVia
{
    /// <summary>
    /// regkeyServerOpt is set in ServerForm_Load and kept for the life of the form. Every handler
    /// that writes through it first closes it and reopens it with CreateSubKey, because OpenSubKey
    /// called without a writable flag returns a read-only key.
    /// </summary>
    public class ServerForm : System.Windows.Forms.Form
    {

        //Create an object to hold a reference to the 'DB_Server' folder
        private RegistryKey regkeyServerOpt = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage DB_Connection;
        private System.Windows.Forms.Button btnTestConn;
        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Every connection string built from form input takes its Data Source from this box as
        /// typed; only btnSave_Click trims it.
        /// </summary>
        private System.Windows.Forms.TextBox txtBxDBServerName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage DB_Backup;
        private System.Windows.Forms.Button btnRestore;
        private System.Windows.Forms.Button btnBKDB;
        /// <summary>
        /// The restore file path, filled from the list, from the file dialog, or with the path of
        /// the backup just made.
        /// </summary>
        private System.Windows.Forms.TextBox txtBxDbRestorePath;
        private System.Windows.Forms.Button btnBkBrowse;
        private System.Windows.Forms.Label lblRestorePath;
        /// <summary>
        /// A folder on the database server, since BACKUP writes the file on the server's own disks;
        /// stored as DB_Backup_Path.
        /// </summary>
        private System.Windows.Forms.TextBox txtBxDbBkPath;
        private System.Windows.Forms.Label lblBkFolder;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Shows the full paths held in the DB_BK_FileNames setting.
        /// </summary>
        private System.Windows.Forms.ListBox lstBxBKFiles;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbxLocalCompName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnBrowseRestore;

        /// <summary>
        /// InitializeComponent also subscribes the Load, tab and button handlers, so none of them
        /// can run before the controls exist.
        /// </summary>
        public ServerForm()
        {
            ///
            /// Required for Windows Form Designer support
            ///
            InitializeComponent();
        }

        /// <summary>
        /// Fills the fields from the registry, creating the key with defaults on first use, and
        /// updates the labels. When CYVORIO cannot be reached, it builds the database by attaching
        /// existing files or by running a script. Any exception not caught inside, such as a
        /// missing script or a failed connection, ends in one error box.
        /// </summary>
        private void ServerForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Shown read-only so the user can compare it with the server name typed below.
                tbxLocalCompName.Text = Environment.MachineName;

                /* Opening the Registry Key for Server Information */
                regkeyServerOpt = Registry.CurrentUser.OpenSubKey("Software\\SalesApplication\\Config\\DB_Server");

                /* If Server Registry Key Doesn't exist */
                if (regkeyServerOpt == null)
                {
                    // CreateSubKey returns a writable key, so the defaults below can be written
                    // through it.
                    regkeyServerOpt =
                    Registry.CurrentUser.CreateSubKey
                    ("Software\\SalesApplication\\Config\\DB_Server");

                    // The first run targets a server on this computer.
                    string serverName = "localhost";
                    string backupFileFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);

                    // The trailing separator lets a file name be appended directly; btnBKDB_Click
                    // strips it again before adding its own.
                    backupFileFolder = backupFileFolder + Path.DirectorySeparatorChar;

                    regkeyServerOpt.SetValue("ServerName", serverName, RegistryValueKind.String);
                    regkeyServerOpt.SetValue("DB_Backup_Path", backupFileFolder, RegistryValueKind.String);
                    regkeyServerOpt.SetValue("DB_Restore_Path", "", RegistryValueKind.String);
                    // Flush writes the new key out at once instead of when the key is closed.
                    Registry.CurrentUser.Flush();

                    // Convert.ToString turns a missing registry value, returned as null, into an
                    // empty string.
                    txtBxDBServerName.Text = Convert.ToString(regkeyServerOpt.GetValue("ServerName"));
                    txtBxDbBkPath.Text = Convert.ToString(regkeyServerOpt.GetValue("DB_Backup_Path"));
                    txtBxDbRestorePath.Text = Convert.ToString(regkeyServerOpt.GetValue("DB_Restore_Path"));
                }
                else
                {
                    txtBxDBServerName.Text = Convert.ToString(regkeyServerOpt.GetValue("ServerName"));
                    txtBxDbBkPath.Text = Convert.ToString(regkeyServerOpt.GetValue("DB_Backup_Path"));
                    txtBxDbRestorePath.Text = Convert.ToString(regkeyServerOpt.GetValue("DB_Restore_Path"));
                }

                // These labels use the server name as loaded; the tab handler later rewrites
                // lblBkFolder.
                lblBkFolder.Text = "Server " + txtBxDBServerName.Text + " Database Backup Folder:";
                lblRestorePath.Text = "Server " + txtBxDBServerName.Text + " Database Restore File:";

                // The database is created only when neither password can reach CYVORIO. Creation
                // needs CYVORIO_DB.sql in the working directory, otherwise the outer catch
                // reports the error.
                if (!DoesCYVORIOExists())
                {
                    // The script is read before any connection is made, so a missing file stops
                    // here with the server untouched.
                    string strSQL = File.ReadAllText("CYVORIO_DB.sql");
                    // No Initial Catalog is given because CYVORIO may not exist yet. The setup
                    // password is used because this path runs only after the running password
                    // failed to reach CYVORIO.
                    string strConnectionString =
                        "Data Source=" + txtBxDBServerName.Text +
                        ";Persist Security Info=True;User ID=sa;Password=<SA_SETUP_PASSWORD>";

                    using (SqlConnection sqlConn = new SqlConnection(strConnectionString))
                    {
                        // These server properties give the instance's default data and log
                        // folders, and the file names are appended to them with nothing in
                        // between.
                        string strCommand = "SELECT  SERVERPROPERTY('InstanceDefaultDataPath') AS InstanceDefaultDataPath";

                        SqlCommand sqlComm = new SqlCommand(strCommand, sqlConn);
                        // If Open fails, the outer catch reports it and nothing is created.
                        sqlConn.Open();

                        string strPath = Convert.ToString(sqlComm.ExecuteScalar());

                        sqlComm.CommandText = "SELECT  SERVERPROPERTY('InstanceDefaultLogPath') AS InstanceDefaultLogPath";
                        string strLogPath = Convert.ToString(sqlComm.ExecuteScalar());

                        // This starts as true so that a failure anywhere in the attach, the CREATE
                        // DATABASE included, sends control to the script path.
                        bool attachFailed = true;
                        try
                        {
                            // This attaches existing CYVORIO.mdf and CYVORIO_Log.LDF files from
                            // the instance's default data and log folders. Any failure, such as
                            // missing files, is swallowed; after a failed attach the script path
                            // below builds the database instead.
                            sqlComm.CommandText =
                                "CREATE DATABASE [CYVORIO] ON  PRIMARY ( NAME = N'CYVORIO_Data', FILENAME = N'" +
                                strPath + "CYVORIO.mdf') LOG ON ( NAME = N'CYVORIO_Log', FILENAME = N'" +
                                strLogPath + "CYVORIO_Log.LDF') FOR ATTACH";

                            // ExecuteScalar returns nothing useful for this statement; only
                            // whether it throws matters.
                            sqlComm.ExecuteScalar();

                            // Once the attach succeeds the script must not run over the attached
                            // database, even if a login change below fails; the next start then
                            // finds sa still on the setup password and changeSaLogin switches it.
                            attachFailed = false;

                            // These three statements match changeSaLogin: sa defaults to CYVORIO and
                            // is moved from the setup password to the running password. After
                            // this, only the running password connects.
                            sqlComm.CommandText = "ALTER LOGIN [sa] WITH DEFAULT_DATABASE=[cyvorio]";
                            sqlComm.ExecuteNonQuery();

                            sqlComm.CommandText = "USE [cyvorio]";
                            sqlComm.ExecuteNonQuery();

                            sqlComm.CommandText = "ALTER LOGIN [sa] WITH PASSWORD=N'<SA_PASSWORD>'";
                            sqlComm.ExecuteNonQuery();
                        }
                        catch (Exception)
                        {
                        }

                        sqlConn.Close();

                        // The script runs only when the attach above failed, because a successful
                        // attach clears attachFailed. ExecuteBatchNonQuery opens the connection
                        // itself, so the Close just before this is required.
                        if (attachFailed && ExecuteBatchNonQuery(strSQL, sqlConn))
                        {
                            // The script has run on the first connection, which
                            // ExecuteBatchNonQuery closed, so a fresh one is opened for the login
                            // changes. Failures from here show their own message instead of
                            // reaching the outer catch.
                            try
                            {
                                using (SqlConnection sqlConnection1 = new SqlConnection(strConnectionString))
                                {
                                    sqlConnection1.Open();
                                    string strSQLChange =
                                        "ALTER LOGIN [sa] WITH DEFAULT_DATABASE=[cyvorio]";
                                    SqlCommand sqlCommand1 = new SqlCommand(strSQLChange, sqlConnection1);
                                    sqlCommand1.ExecuteNonQuery();

                                    sqlCommand1.CommandText = "USE [cyvorio]";
                                    sqlCommand1.ExecuteNonQuery();

                                    sqlCommand1.CommandText =
                                        "ALTER LOGIN [sa] WITH PASSWORD=N'<SA_PASSWORD>'";
                                    sqlCommand1.ExecuteNonQuery();
                                    sqlConnection1.Close();

                                    /* Reminder For First time Installation on a computer */
                                    TopMost = true;
                                    // The success message appears only after sa has been switched,
                                    // and Close then shuts this form.
                                    MessageBox.Show("Database Successfully Created.", "Creating Database", MessageBoxButtons.OK, MessageBoxIcon.None);
                                    TopMost = false;
                                    Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                // If a statement fails here, the database is already built but sa
                                // may still use the setup password; the next DoesCYVORIOExists
                                // call switches it.
                                TopMost = true;
                                MessageBox.Show(ex.Message, "SQL Database Name", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                TopMost = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TopMost = true;
                MessageBox.Show(ex.Message, "Database Registry Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                TopMost = false;
            }
        }

        /// <summary>
        /// Returns true when CYVORIO can be reached with either sa password. As a side effect, a
        /// database that only the setup password reaches gets sa moved to the running password.
        /// Each probe opens and closes a real connection, so a missing server costs up to four
        /// connection attempts.
        /// </summary>
        private bool DoesCYVORIOExists()
        {
            bool exists = false;
            string connStrCYVORIO =
                  "Data Source=" +
                  this.txtBxDBServerName.Text +
                  ";Initial Catalog=CYVORIO;Persist Security Info=True;User ID=sa;Password=<SA_PASSWORD>";
            // Both strings use the server name untrimmed, unlike the connection string that Save
            // stores.
            string conStrNoDb =
                  "Data Source=" +
                  this.txtBxDBServerName.Text +
                  ";Persist Security Info=True;User ID=sa;Password=<SA_PASSWORD>";

            // The running password is tried first. The server-level connection is tested before
            // the CYVORIO catalog, so a failure means either the server is unreachable or the
            // database is missing.
            if (IsServerConnected(conStrNoDb) && IsServerConnected(connStrCYVORIO))
            {
                exists = true;
            }

            if (!exists)
            {
                connStrCYVORIO =
                    "Data Source=" +
                    this.txtBxDBServerName.Text +
                    ";Initial Catalog=CYVORIO;Persist Security Info=True;User ID=sa;Password=<SA_SETUP_PASSWORD>";
                conStrNoDb =
                    "Data Source=" +
                    this.txtBxDBServerName.Text +
                    ";Persist Security Info=True;User ID=sa;Password=<SA_SETUP_PASSWORD>";

                // When only the setup password works, the database exists but sa was never
                // switched over. changeSaLogin switches it, and the method reports that the database
                // exists.
                if (IsServerConnected(conStrNoDb) && IsServerConnected(connStrCYVORIO))
                {
                    // The result of changeSaLogin is ignored: a failure shows its own error box,
                    // and exists is still set to true.
                    changeSaLogin(conStrNoDb);
                    exists = true;
                }
            }

            return exists;
        }

        /// <summary>
        /// Saves the server settings. A restart is needed only when the server in the previously
        /// stored connection string differs from the new name.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            /* Backing up properties */
            string connStr = SolroVia.Properties.Settings.Default["CYVORIO_ConnectionString"].ToString();
            // The old server is read before the settings are overwritten below; read afterwards,
            // it would always equal the new name.
            string sDBServer = getServerNameFromConnStr(connStr);

            /* saving all information in the registry */
            regkeyServerOpt.Close();
            // The key is reopened with CreateSubKey because the one from Load may be read-only.
            regkeyServerOpt =
                Registry.CurrentUser.CreateSubKey
                ("Software\\SalesApplication\\Config\\DB_Server");

            // The registry keeps the name untrimmed, while the connection string below uses the
            // trimmed name.
            regkeyServerOpt.SetValue("ServerName", txtBxDBServerName.Text, RegistryValueKind.String);
            regkeyServerOpt.SetValue("DB_Backup_Path", txtBxDbBkPath.Text, RegistryValueKind.String);
            regkeyServerOpt.SetValue("DB_Restore_Path", txtBxDbRestorePath.Text, RegistryValueKind.String);

            string str =
                    "Data Source=" +
                    this.txtBxDBServerName.Text.Trim() +
                    ";Initial Catalog=CYVORIO;Persist Security Info=True;User ID=sa;Password=<SA_PASSWORD>";

            // The stored connection string always targets CYVORIO with the running password,
            // whatever name was typed.
            SolroVia.Properties.Settings.Default["CYVORIO_ConnectionString"] = str;
            // These are user-scoped settings, so the new connection string applies only to the
            // current Windows user.
            SolroVia.Properties.Settings.Default.Save();

            /* If the compute name/server was changed we need to restart the application */
            if (sDBServer.ToUpper() != this.txtBxDBServerName.Text.Trim().ToUpper())
            {
                TopMost = true;
                MessageBox.Show(
                    "This application needs to restart for the changes to take effect.",
                    "Saving Server Name",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                TopMost = false;
                // Application.Restart starts a new instance that reads the saved connection string
                // from the beginning.
                this.Close();
                Application.Restart();
            }
            else
            {
                MessageBox.Show("Save Successfully!", "Database Settings", MessageBoxButtons.OK, MessageBoxIcon.None);
                this.Close();
            }
        }

        /// <summary>
        /// Returns the text between "Data Source=" and the next semicolon. For "Data
        /// Source=Srv1\SQLEXPRESS;Initial Catalog=CYVORIO", posStart is 12 and posEnd is 15, so
        /// Substring(12, 15) gives "Srv1\SQLEXPRESS".
        /// </summary>
        private string getServerNameFromConnStr(string ConnStr)
        {
            string serverName = "";
            // 12 is the length of "Data Source=", so posStart points at the first character of the
            // name.
            int posStart = ConnStr.IndexOf("Data Source=") + 12;
            string afterSource = ConnStr.Substring(posStart);

            // posEnd is counted within afterSource, so it works as the name's length in the
            // original string. With no semicolon it is -1, and Substring throws
            // ArgumentOutOfRangeException.
            int posEnd = afterSource.IndexOf(";");
            serverName = ConnStr.Substring(posStart, posEnd);

            return serverName;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // This handler also runs when Escape is pressed, because the form's CancelButton is
            // this button.
            this.Close();
            // The form is already closed here. Without a reachable CYVORIO the whole application
            // exits, since it cannot run without the database.
            if (!DoesCYVORIOExists())
            {
                // Kill The Application
                Application.Exit();
            }
        }

        /// <summary>
        /// Splits sql into batches on GO lines and runs them over conn, which it opens itself and
        /// always closes. After the first failing batch it shows that batch's text and the error,
        /// skips every later batch and returns false. Batches already run stay applied.
        /// </summary>
        private bool ExecuteBatchNonQuery(string sql, SqlConnection conn)
        {
            bool success = true;

            string sqlBatch = string.Empty;
            // A single command object serves every batch; only its text changes.
            SqlCommand cmd = new SqlCommand(string.Empty, conn);
            // Open sits outside the try, so a failed open propagates to the caller without
            // reaching the finally.
            conn.Open();
            // For "CREATE TABLE T(A int)\r\nGO\r\nINSERT T VALUES(1)", the added GO makes the
            // INSERT run as a second batch.
            sql += "\nGO";   // make sure last batch is executed
            try
            {
                // Splitting on both "\n" and "\r" with empty entries removed treats CRLF as one
                // break and drops blank lines. The remaining lines are kept untrimmed.
                foreach (string line in sql.Split(new string[2] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A separator must be GO alone on its line, in any case, with surrounding
                    // spaces allowed; "GO 2" stays in the batch as SQL text.
                    if (line.ToUpperInvariant().Trim() == "GO")
                    {
                        cmd.CommandText = sqlBatch;
                        try
                        {
                            // Two GO lines in a row give an empty batch, which is skipped.
                            if (!string.IsNullOrEmpty(cmd.CommandText))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            success = false;
                            MessageBox.Show("Command: " + cmd.CommandText + "\r\n\r\nError: " + ex.Message,
                                "SQL Script Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        sqlBatch = string.Empty;
                    }
                    else
                    {
                        // The "\n" is added back so statements that span lines keep their line
                        // breaks.
                        sqlBatch += line + "\n";
                    }
                }
            }
            finally
            {
                conn.Close();
            }

            return success;
        }

        /// <summary>
        /// Tests the server named in the box, not the CYVORIO database. The running password is
        /// tried first; if only the setup password works, sa is switched before success is
        /// reported.
        /// </summary>
        private void btnTestConn_Click(object sender, EventArgs e)
        {
            string conStrSetup =
               "Data Source=" +
               this.txtBxDBServerName.Text +
               ";Persist Security Info=True;User ID=sa;Password=<SA_SETUP_PASSWORD>";

            string conStrRunning =
               "Data Source=" +
               this.txtBxDBServerName.Text +
               ";Persist Security Info=True;User ID=sa;Password=<SA_PASSWORD>";

            if (IsServerConnected(conStrRunning))
            {
                TopMost = true;
                MessageBox.Show("Connection to " + this.txtBxDBServerName.Text + " was SUCCESSFUL!!!", "Checking DB2 Connection", MessageBoxButtons.OK, MessageBoxIcon.None);
                TopMost = false;
            }
            else
            {
                if (IsServerConnected(conStrSetup))
                {
                    // If changeSaLogin fails it shows its own error, and no success message
                    // appears.
                    if (changeSaLogin(conStrSetup))
                    {
                        TopMost = true;
                        MessageBox.Show("Connection to " + this.txtBxDBServerName.Text + " was SUCCESSFUL!!!", "Checking DB Connection", MessageBoxButtons.OK, MessageBoxIcon.None);
                        TopMost = false;
                    }
                }
                else
                {
                    TopMost = true;
                    MessageBox.Show(txtBxDBServerName.Text + " SQL Express Database not running or not accessible.", "Checking Server Connection", MessageBoxButtons.OK,MessageBoxIcon.Error);
                    TopMost = false;
                }
            }
        }

        /// <summary>
        /// Opens connStr, sets sa's default database to CYVORIO, switches the session to it and
        /// sets sa's password to the running one. The statements run one by one with no
        /// transaction, so a failure after the first one leaves the earlier changes in place; the
        /// error is shown and false is returned.
        /// </summary>
        private bool changeSaLogin(string connStr)
        {
            bool change = false;

            try
            {
                using (SqlConnection conn = new SqlConnection(connStr))
                {
                    conn.Open();
                    string strSQLChange =
                            "ALTER LOGIN [sa] WITH DEFAULT_DATABASE=[cyvorio]";
                    SqlCommand com = new SqlCommand(strSQLChange, conn);
                    com.ExecuteNonQuery();

                    com.CommandText = "USE [cyvorio]";
                    com.ExecuteNonQuery();

                    com.CommandText =
                        "ALTER LOGIN [sa] WITH PASSWORD=N'<SA_PASSWORD>'";
                    com.ExecuteNonQuery();
                    change = true;
                }
            }
            catch (Exception ex)
            {
                TopMost = true;
                MessageBox.Show(ex.Message, "Checking Server Connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
                TopMost = false;
            }

            return change;
        }

        /// <summary>
        /// Returns whether Open succeeds. A SqlException, for a wrong password, an unreachable
        /// server or a missing catalog, gives false; other exceptions, such as one from a malformed
        /// connection string, propagate to the caller.
        /// </summary>
        private bool IsServerConnected(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                // The wait cursor covers the attempt and is restored in finally on every path.
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    connection.Open();
                    return true;
                }
                catch (SqlException)
                {
                    return false;
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// The folder picker opens only when the registry server name matches this computer's name
        /// or is localhost, ignoring case and surrounding spaces, because the dialog can show only
        /// local folders.
        /// </summary>
        private void btnBkBrowse_Click(object sender, EventArgs e)
        {
            // This uses the COMPUTERNAME environment variable, while the other checks use
            // Environment.MachineName.
            String thisComputer = Environment.GetEnvironmentVariable("COMPUTERNAME");
            String sDBServer = Convert.ToString(regkeyServerOpt.GetValue("ServerName"));

            if (thisComputer.ToUpper().Trim() == sDBServer.ToUpper().Trim() ||
                sDBServer.ToUpper().Trim() == "LOCALHOST")
            {
                FolderBrowserDialog folderDialog = new FolderBrowserDialog();

                // The dialog opens in the backup folder itself, with or without a trailing
                // separator.
                folderDialog.SelectedPath = this.txtBxDbBkPath.Text;

                DialogResult result = folderDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    // The chosen folder is written to the registry at once, without waiting for
                    // Save.
                    this.txtBxDbBkPath.Text = folderDialog.SelectedPath;
                    regkeyServerOpt.Close();
                    regkeyServerOpt =
                       Registry.CurrentUser.CreateSubKey
                       ("Software\\SalesApplication\\Config\\DB_Server");
                    regkeyServerOpt.SetValue("DB_Backup_Path", txtBxDbBkPath.Text, RegistryValueKind.String);
                }
            }
            else
            {
                MessageBox.Show("Since the database is not local, you can't browse " + sDBServer +
                    "'s folders... You can still enter a path manually.  Just make sure the path you enter exists on the server " + sDBServer,
                    "Database Backup Folder", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
        }

        /// <summary>
        /// Backs up CYVORIO to a time-stamped file in the backup folder, using the connection
        /// string from settings rather than the text box. On success it records the file in
        /// settings, refreshes the list and makes the file the restore target.
        /// </summary>
        private void btnBKDB_Click(object sender, EventArgs e)
        {
            Button btnBK = sender as Button;

            /* Backing up properties */
            string connStr = SolroVia.Properties.Settings.Default["CYVORIO_ConnectionString"].ToString();

            Assembly thisExe = Assembly.GetExecutingAssembly();
            String sDBFile = thisExe.GetName().Name;

            // Format "s" gives yyyy-MM-ddTHH:mm:ss. The colons, which are not allowed in Windows
            // file names, become hyphens, giving a name like <assembly
            // name>_DB_Backup_yyyy-MM-ddTHH-mm-ss.bak.
            String timestamp = string.Format("{0:s}", DateTime.Now) + ".bak";
            timestamp = timestamp.Replace(":", "-");
            sDBFile = sDBFile + "_DB_Backup_" + timestamp;

            String sDBPath = txtBxDbBkPath.Text;
            if (sDBPath.EndsWith("\\"))
                sDBPath = sDBPath.Substring(0, sDBPath.Length - 1);

            sDBPath = sDBPath + "\\" + sDBFile;

            String strCmd = "Backup database CYVORIO to disk=@backupPath";
            using (SqlConnection sqlCon = new SqlConnection(connStr))
            {
                SqlCommand sqlComm = new SqlCommand(strCmd,sqlCon);
                // The path goes to the server as a parameter value instead of being spliced into
                // the SQL text.
                sqlComm.Parameters.AddWithValue("@backupPath", sDBPath);
                try
                {
                    sqlCon.Open();
                    sqlComm.ExecuteNonQuery();
                    // The registry and settings are updated only after BACKUP succeeds.
                    regkeyServerOpt.Close();
                    regkeyServerOpt =
                      Registry.CurrentUser.CreateSubKey
                      ("Software\\SalesApplication\\Config\\DB_Server");
                    regkeyServerOpt.SetValue("DB_Backup_Path", txtBxDbBkPath.Text, RegistryValueKind.String);

                    // The full path is appended, so the newest backup is always last in the list.
                    SolroVia.Properties.Settings.Default.DB_BK_FileNames.Add(sDBPath);
                    // A list still at its default is not written by Save until it is assigned back.
                    SolroVia.Properties.Settings.Default["DB_BK_FileNames"] = SolroVia.Properties.Settings.Default.DB_BK_FileNames;
                    SolroVia.Properties.Settings.Default.Save();

                    if (SolroVia.Properties.Settings.Default.DB_BK_FileNames != null)
                    {
                        // Every stored entry is listed here, including the Default_Backup.bak
                        // entry that the tab handler leaves out.
                        this.lstBxBKFiles.Items.Clear();
                        foreach (String item in SolroVia.Properties.Settings.Default.DB_BK_FileNames)
                        {
                            lstBxBKFiles.Items.Add(item);
                        }
                    }
                    this.txtBxDbRestorePath.Text = sDBPath;

                    // The button's own text is "Backup", so a direct click always shows the
                    // messages.
                    if (btnBK.Text != "Restore")
                    {
                        MessageBox.Show("Database Successfully Backup.", "Database Backup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    // Check if it is being call by the Restore button then no need to do anything.
                    if (btnBK.Text != "Restore")
                    {
                        MessageBox.Show(ex.Message, "Database Backup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Index 1 is the Backup/Restore tab. It stays open only when the stored connection string
        /// points at this computer; either way, the label and the backup list are refreshed.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedIndex == 1)
            {
                bool hasSQLServer = IsTheSqlServerHere();
                if (hasSQLServer)
                {
                    tabControl1.SelectedTab = DB_Backup;
                }
                else
                {
                    String sName = Environment.MachineName;
                    MessageBox.Show("This feature is only available if the SQL Server is install on this local computer " + sName + " or localhost");
                    // Selecting the Connection tab raises this event again with index 0, which
                    // does nothing; the rest of this call still runs.
                    tabControl1.SelectedTab = DB_Connection;
                }

                // The label uses the registry server name, which may differ from the name in
                // settings until Save is clicked.
                String sDBServer = Convert.ToString(regkeyServerOpt.GetValue("ServerName"));
                lblBkFolder.Text = "Database Backup Folder On " + sDBServer + ": ";

                if (SolroVia.Properties.Settings.Default.DB_BK_FileNames != null)
                {
                    this.lstBxBKFiles.Items.Clear();
                    foreach (string item in SolroVia.Properties.Settings.Default.DB_BK_FileNames)
                    {
                        // The placeholder entry from the default settings is never shown.
                        if (!String.Equals("Default_Backup.bak", item))
                            lstBxBKFiles.Items.Add(item);
                    }
                }

                string dbFile = Convert.ToString(lstBxBKFiles.SelectedItem);

                // After the list is cleared and refilled nothing is selected, so the restore path
                // becomes the last, newest entry whenever there is one.
                if (String.IsNullOrEmpty(dbFile) && lstBxBKFiles.Items.Count > 0)
                {
                    this.txtBxDbRestorePath.Text = Convert.ToString(lstBxBKFiles.Items[lstBxBKFiles.Items.Count - 1]);
                }
            }
        }

        /// <summary>
        /// Restores CYVORIO from the file in the restore box after a Yes answer, connecting with
        /// the typed server name and the running password. On success the application restarts; an
        /// empty path does nothing.
        /// </summary>
        private void btnRestore_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(txtBxDbRestorePath.Text))
            {
                try
                {
                    bool RestoreSuccess = false;

                    DialogResult result = MessageBox.Show(
                        "Are you sure you want to restore the database with the contents of " + txtBxDbRestorePath.Text +
                        "?\r\n\r\nAll your current data is going to be backup and then overwritten with the new database.",
                        "Database Restore", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                    if (result == DialogResult.Yes)
                    {
                        string sCon = "Data Source=" + this.txtBxDBServerName.Text
                            + ";Initial Catalog=CYVORIO;Persist Security Info=True;User ID=sa;Password=<SA_PASSWORD>";
                        using (SqlConnection sqlConn = new SqlConnection(sCon))
                        {
                            // The connection opens on CYVORIO itself and moves to master next, so
                            // the restore does not run from inside the database being replaced.
                            sqlConn.Open(); //Open Connection

                            String sUse = "USE master";
                            SqlCommand sqlComm = new SqlCommand(sUse, sqlConn);
                            // Switching to master first releases this connection's hold on
                            // CYVORIO. Single-user mode with ROLLBACK IMMEDIATE then disconnects
                            // other sessions, which RESTORE needs.
                            sqlComm.ExecuteNonQuery();

                            sUse = "ALTER DATABASE [CYVORIO] SET Single_User WITH ROLLBACK IMMEDIATE";
                            sqlComm = new SqlCommand(sUse, sqlConn);
                            sqlComm.ExecuteNonQuery();

                            String sRest = "RESTORE DATABASE [CYVORIO] FROM DISK = @restorePath WITH REPLACE";
                            sqlComm = new SqlCommand(sRest, sqlConn);
                            sqlComm.Parameters.AddWithValue("@restorePath", txtBxDbRestorePath.Text);
                            try
                            {
                                // WITH REPLACE lets the restore overwrite the existing CYVORIO
                                // even when the backup came from a database with a different name
                                // or files.
                                sqlComm.ExecuteNonQuery();
                            }
                            finally
                            {
                                // The database is returned to multi-user whether or not the
                                // restore succeeds.
                                sUse = "ALTER DATABASE [CYVORIO] SET Multi_User";
                                sqlComm = new SqlCommand(sUse, sqlConn);
                                sqlComm.ExecuteNonQuery();
                            }

                            // This is reached only if RESTORE did not throw; otherwise the
                            // exception passes the finally and goes to the catch below.
                            RestoreSuccess = true;
                        }
                    }
                    if (RestoreSuccess)
                    {
                        // Exit closes the application's forms, and Process.Start launches a new
                        // instance of the executable that opens the restored database.
                        Application.Exit();
                        System.Diagnostics.Process.Start(Application.ExecutablePath);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, a failed restore included, is shown here, and the application
                    // keeps running without a restart.
                    MessageBox.Show(ex.Message, "Database Restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void lstBxBKFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A selection fills the restore box; nothing is restored until the Restore button is
            // clicked.
            if (lstBxBKFiles.SelectedItem != null)
                this.txtBxDbRestorePath.Text = lstBxBKFiles.SelectedItem.ToString();
        }

        /// <summary>
        /// Treats the server as local when the name in the stored connection string, not the text
        /// box, equals this machine's name or localhost, ignoring case. Backup and restore depend
        /// on this check.
        /// </summary>
        private bool IsTheSqlServerHere()
        {
            bool iAmTheOne = false;

            String sName = Environment.MachineName;
            String connStr = SolroVia.Properties.Settings.Default["CYVORIO_ConnectionString"].ToString();
            String sDBServer = getServerNameFromConnStr(connStr);

            if (sName.ToUpper() == sDBServer.ToUpper() || sDBServer.ToUpper() == "LOCALHOST")
            {
                iAmTheOne = true;
            }

            return iAmTheOne;
        }

        /// <summary>
        /// Only picks the file path. The restore itself happens in btnRestore_Click.
        /// </summary>
        private void btnBrowseRestore_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.RestoreDirectory = true;
            openFile.Title = "Browse Database Backup Files";
            openFile.DefaultExt = "bak";
            openFile.Filter = "bak files (*.bak)|*.bak|All files (*.*)|*.*";
            // The dialog accepts only files that exist as seen from this computer.
            openFile.CheckFileExists = true;
            openFile.CheckPathExists = true;
            openFile.Multiselect = false;

            // Call the ShowDialog method to show the dialog box.
            DialogResult result = openFile.ShowDialog();

            // Process input if the user clicked OK.
            if (result == DialogResult.OK)
            {
                this.txtBxDbRestorePath.Text = openFile.FileName;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose; the base call disposes
            // the form and its controls in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.DB_Connection = new System.Windows.Forms.TabPage();
            this.tbxLocalCompName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnTestConn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtBxDBServerName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.DB_Backup = new System.Windows.Forms.TabPage();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.lstBxBKFiles = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnRestore = new System.Windows.Forms.Button();
            this.btnBKDB = new System.Windows.Forms.Button();
            this.txtBxDbRestorePath = new System.Windows.Forms.TextBox();
            this.btnBkBrowse = new System.Windows.Forms.Button();
            this.lblRestorePath = new System.Windows.Forms.Label();
            this.txtBxDbBkPath = new System.Windows.Forms.TextBox();
            this.lblBkFolder = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.btnBrowseRestore = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.DB_Connection.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.DB_Backup.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.DB_Connection);
            this.tabControl1.Controls.Add(this.DB_Backup);
            this.tabControl1.Location = new System.Drawing.Point(12, 43);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(549, 465);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // DB_Connection
            // 
            this.DB_Connection.Controls.Add(this.tbxLocalCompName);
            this.DB_Connection.Controls.Add(this.label3);
            this.DB_Connection.Controls.Add(this.btnTestConn);
            this.DB_Connection.Controls.Add(this.groupBox1);
            this.DB_Connection.Location = new System.Drawing.Point(4, 22);
            this.DB_Connection.Name = "DB_Connection";
            this.DB_Connection.Padding = new System.Windows.Forms.Padding(3);
            this.DB_Connection.Size = new System.Drawing.Size(541, 439);
            this.DB_Connection.TabIndex = 0;
            this.DB_Connection.Text = "Connection";
            this.DB_Connection.UseVisualStyleBackColor = true;
            // 
            // tbxLocalCompName
            // 
            this.tbxLocalCompName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxLocalCompName.Location = new System.Drawing.Point(147, 31);
            this.tbxLocalCompName.Name = "tbxLocalCompName";
            this.tbxLocalCompName.ReadOnly = true;
            this.tbxLocalCompName.Size = new System.Drawing.Size(285, 13);
            this.tbxLocalCompName.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(26, 31);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(115, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Local Computer Name:";
            // 
            // btnTestConn
            // 
            this.btnTestConn.Location = new System.Drawing.Point(451, 99);
            this.btnTestConn.Name = "btnTestConn";
            this.btnTestConn.Size = new System.Drawing.Size(75, 37);
            this.btnTestConn.TabIndex = 2;
            this.btnTestConn.Text = "Test Connection";
            this.btnTestConn.UseVisualStyleBackColor = true;
            this.btnTestConn.Click += new System.EventHandler(this.btnTestConn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtBxDBServerName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(20, 74);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(418, 84);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Database Connection";
            // 
            // txtBxDBServerName
            // 
            this.txtBxDBServerName.Location = new System.Drawing.Point(176, 34);
            this.txtBxDBServerName.Name = "txtBxDBServerName";
            this.txtBxDBServerName.Size = new System.Drawing.Size(236, 20);
            this.txtBxDBServerName.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(164, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Database server computer name:";
            // 
            // DB_Backup
            // 
            this.DB_Backup.Controls.Add(this.btnBrowseRestore);
            this.DB_Backup.Controls.Add(this.textBox1);
            this.DB_Backup.Controls.Add(this.lstBxBKFiles);
            this.DB_Backup.Controls.Add(this.label2);
            this.DB_Backup.Controls.Add(this.btnRestore);
            this.DB_Backup.Controls.Add(this.btnBKDB);
            this.DB_Backup.Controls.Add(this.txtBxDbRestorePath);
            this.DB_Backup.Controls.Add(this.btnBkBrowse);
            this.DB_Backup.Controls.Add(this.lblRestorePath);
            this.DB_Backup.Controls.Add(this.txtBxDbBkPath);
            this.DB_Backup.Controls.Add(this.lblBkFolder);
            this.DB_Backup.Location = new System.Drawing.Point(4, 22);
            this.DB_Backup.Name = "DB_Backup";
            this.DB_Backup.Padding = new System.Windows.Forms.Padding(3);
            this.DB_Backup.Size = new System.Drawing.Size(541, 439);
            this.DB_Backup.TabIndex = 1;
            this.DB_Backup.Text = "Backup/Restore";
            this.DB_Backup.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(24, 127);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(496, 70);
            this.textBox1.TabIndex = 10;
            this.textBox1.Text = resources.GetString("textBox1.Text");
            // 
            // lstBxBKFiles
            // 
            this.lstBxBKFiles.FormattingEnabled = true;
            this.lstBxBKFiles.Location = new System.Drawing.Point(24, 234);
            this.lstBxBKFiles.Name = "lstBxBKFiles";
            this.lstBxBKFiles.Size = new System.Drawing.Size(496, 95);
            this.lstBxBKFiles.TabIndex = 9;
            this.lstBxBKFiles.SelectedIndexChanged += new System.EventHandler(this.lstBxBKFiles_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 217);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Saved back up files:";
            // 
            // btnRestore
            // 
            this.btnRestore.Location = new System.Drawing.Point(445, 379);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(75, 23);
            this.btnRestore.TabIndex = 6;
            this.btnRestore.Text = "Restore";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // btnBKDB
            // 
            this.btnBKDB.Location = new System.Drawing.Point(445, 80);
            this.btnBKDB.Name = "btnBKDB";
            this.btnBKDB.Size = new System.Drawing.Size(75, 23);
            this.btnBKDB.TabIndex = 3;
            this.btnBKDB.Text = "Backup";
            this.btnBKDB.UseVisualStyleBackColor = true;
            this.btnBKDB.Click += new System.EventHandler(this.btnBKDB_Click);
            // 
            // txtBxDbRestorePath
            // 
            this.txtBxDbRestorePath.Location = new System.Drawing.Point(24, 353);
            this.txtBxDbRestorePath.Name = "txtBxDbRestorePath";
            this.txtBxDbRestorePath.Size = new System.Drawing.Size(496, 20);
            this.txtBxDbRestorePath.TabIndex = 4;
            // 
            // btnBkBrowse
            // 
            this.btnBkBrowse.Location = new System.Drawing.Point(347, 80);
            this.btnBkBrowse.Name = "btnBkBrowse";
            this.btnBkBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBkBrowse.TabIndex = 2;
            this.btnBkBrowse.Text = "Browse...";
            this.btnBkBrowse.UseVisualStyleBackColor = true;
            this.btnBkBrowse.Click += new System.EventHandler(this.btnBkBrowse_Click);
            // 
            // lblRestorePath
            // 
            this.lblRestorePath.AutoSize = true;
            this.lblRestorePath.Location = new System.Drawing.Point(21, 337);
            this.lblRestorePath.Name = "lblRestorePath";
            this.lblRestorePath.Size = new System.Drawing.Size(140, 13);
            this.lblRestorePath.TabIndex = 0;
            this.lblRestorePath.Text = "Database Resotre File Path:";
            // 
            // txtBxDbBkPath
            // 
            this.txtBxDbBkPath.Location = new System.Drawing.Point(24, 54);
            this.txtBxDbBkPath.Name = "txtBxDbBkPath";
            this.txtBxDbBkPath.Size = new System.Drawing.Size(496, 20);
            this.txtBxDbBkPath.TabIndex = 1;
            // 
            // lblBkFolder
            // 
            this.lblBkFolder.AutoSize = true;
            this.lblBkFolder.Location = new System.Drawing.Point(21, 38);
            this.lblBkFolder.Name = "lblBkFolder";
            this.lblBkFolder.Size = new System.Drawing.Size(128, 13);
            this.lblBkFolder.TabIndex = 0;
            this.lblBkFolder.Text = "Database Backup Folder:";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(363, 559);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(461, 559);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(12, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(147, 17);
            this.label4.TabIndex = 5;
            this.label4.Text = "SQL Server Database";
            // 
            // btnBrowseRestore
            // 
            this.btnBrowseRestore.Location = new System.Drawing.Point(347, 379);
            this.btnBrowseRestore.Name = "btnBrowseRestore";
            this.btnBrowseRestore.Size = new System.Drawing.Size(75, 23);
            this.btnBrowseRestore.TabIndex = 11;
            this.btnBrowseRestore.Text = "Browse...";
            this.btnBrowseRestore.UseVisualStyleBackColor = true;
            this.btnBrowseRestore.Click += new System.EventHandler(this.btnBrowseRestore_Click);
            // 
            // ServerForm
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(573, 617);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(589, 656);
            this.Name = "ServerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Database Server";
            this.Load += new System.EventHandler(this.ServerForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.DB_Connection.ResumeLayout(false);
            this.DB_Connection.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.DB_Backup.ResumeLayout(false);
            this.DB_Backup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
