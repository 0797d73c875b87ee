/*
 * Grants the world security group full control over two database files: first the copies beside
 * the running program, then any copies in a fixed folder under the common application data folder.
 * The work runs from the form's Load handler, which then ends the application, so the form serves
 * only as a host. Each failure is shown in a message box and does not stop the later steps.
 * Helpers are also present to copy the two files into the data folder and to add or remove rules
 * on files and folders.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic.FileIO;

namespace DBPermissions
{
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated]
    public partial class DBPermissions : Form
    {
        private static readonly Computer computer = new Computer();

        public DBPermissions()
        {
            // The handler is attached before InitializeComponent, so it runs when Application.Run
            // first shows the form.
            Load += new EventHandler(Form1_Load);
            InitializeComponent();
        }

        private static string ApplicationDirectory
        {
            get
            {
                // GetEntryAssembly can return null when no managed entry assembly exists, so the
                // executing assembly serves as the fallback.
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return new AssemblyInfo(assembly).DirectoryPath;
            }
        }

        public string lese_AquaPfad()
        {
            // The path is built by plain string joining and is returned whether or not the folder
            // exists; callers check for it themselves.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\IxvoFen\\Aqua Designer 9.2";
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            AddOurDBFileSecurityFullControl();
            // Exit ends the message loop that Main started, so the program closes as soon as the
            // permissions are set.
            Application.Exit();
        }

        public void copyDBs()
        {
            if (Directory.Exists(lese_AquaPfad()))
            {
                // AllDialogs shows the system's progress and overwrite prompts; with DoNothing, a
                // user cancel returns without an exception.
                computer.FileSystem.CopyFile(ApplicationDirectory + "\\maschinen.mdb", lese_AquaPfad() + "\\maschinen.mdb", UIOption.AllDialogs, UICancelOption.DoNothing);
                computer.FileSystem.CopyFile(ApplicationDirectory + "\\erl_ber.mdb", lese_AquaPfad() + "\\erl_ber.mdb", UIOption.AllDialogs, UICancelOption.DoNothing);
            }
        }

        public void AddOurDBFileSecurityFullControl()
        {
            try
            {
                // Both files share one try block, so if the first call throws, the second file is
                // skipped.
                AddFileSecurity(ApplicationDirectory + "\\maschinen.mdb", "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
                AddFileSecurity(ApplicationDirectory + "\\erl_ber.mdb", "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
            }
            catch (Exception ex)
            {
                MessageBox.Show("AddOurDBFileSecurityFullControl(Directory): " + ex.Message);
            }

            // The maschinen file is handled only inside this block, so it is processed only when
            // erl_ber.mdb also exists in the data folder.
            if (Directory.Exists(lese_AquaPfad()) && File.Exists(lese_AquaPfad() + "\\erl_ber.mdb"))
            {
                try
                {
                    AddFileSecurity(lese_AquaPfad() + "\\erl_ber.mdb", "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("AddOurDBFileSecurityFullControl(erl_ber): " + ex.Message);
                }

                if (File.Exists(lese_AquaPfad() + "\\maschinen.mdb"))
                {
                    try
                    {
                        AddFileSecurity(lese_AquaPfad() + "\\maschinen.mdb", "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("AddOurDBFileSecurityFullControl(maschinen): " + ex.Message);
                    }
                }
            }
        }

        public void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Reads the current ACL, adds a rule and writes the whole ACL back; AddAccessRule
            // merges with any matching rule already present. The account argument is not read; the
            // rule always targets the world SID.
            FileSecurity security = File.GetAccessControl(fileName);
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            FileSystemAccessRule rule = new FileSystemAccessRule(everyone, rights, controlType);
            security.AddAccessRule(rule);
            File.SetAccessControl(fileName, security);
        }

        public void RemoveFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            FileSecurity security = File.GetAccessControl(fileName);
            // Unlike the add methods, the rule here is built from the account name, which is
            // resolved when the rule is created.
            security.RemoveAccessRule(new FileSystemAccessRule(account, rights, controlType));
            File.SetAccessControl(fileName, security);
        }

        public void AddDirectorySecurity(string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            DirectoryInfo directory = new DirectoryInfo(FileName);
            DirectorySecurity security = directory.GetAccessControl();
            SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // With ContainerInherit and ObjectInherit, files and subfolders created below the
            // folder inherit the rule.
            FileSystemAccessRule rule = new FileSystemAccessRule(everyone, Rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, ControlType);
            security.AddAccessRule(rule);
            directory.SetAccessControl(security);
        }

        public void RemoveDirectorySecurity(string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            DirectoryInfo directory = new DirectoryInfo(FileName);
            DirectorySecurity security = directory.GetAccessControl();
            security.RemoveAccessRule(new FileSystemAccessRule(Account, Rights, ControlType));
            directory.SetAccessControl(security);
        }
    }
}
