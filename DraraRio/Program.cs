using System;
using System.Windows.Forms;
using System.IO;
using System.Net;
using CommonClasses;
namespace DraraRio {
	/// <summary>
	/// This module contains the Program class that is initiated when the application is run.
	/// </summary>
	static class Program {
		/// <summary>
		/// Held open for the whole process lifetime; the exclusive handle is the single-instance
		/// lock, so it must never be closed or collected while the app runs.
		/// </summary>
		private static FileStream fs;

		
		/// <summary>
		/// the application checks whether its lock file is being used by another instance of it 
		/// if it is being used it displays a message otherwise it prepares the configuration tables and variables
		/// and starts the login form 
		/// </summary>
		[STAThread]
		static void Main() {
			bool isFirstInstance = true;
			Application.SetCompatibleTextRenderingDefault(false);
            try {
                // FileShare.None makes a second copy fail to open the same file, which marks it as
                // a duplicate instance; the lock does the same where sharing is not enforced
                // between processes (Mono).
                fs = new FileStream(Application.StartupPath + "\\QuametecPayMutex.txt", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);  
                fs.Lock(0, 1);
            } catch(Exception) {
                isFirstInstance = false;
            }
            
            if(isFirstInstance == true) {
                try {
                    // Or-assignment adds TLS 1.0, 1.1 and 1.2 without dropping protocols already
                    // enabled.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    configurationData objConfigurationData = new configurationData();
                    objConfigurationData.CheckAppTables();
                    objConfigurationData.SetConfigurationVariables();
                } catch(Exception exc) {
                    // Setup errors are logged only; the login form still opens.
                    FileLogger.AppendLog("Error","Main:CheckSqliteDB",exc.Message);
                }
                
                Application.Run(new frmLogin());  
            }else {//displays a message
                MessageBox.Show("Another instance of Quametec Payment application is already running.","VelneTec", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);   
            }
		}
	}
}
