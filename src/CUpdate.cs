/*
 * Self-update routine for a named application. Update stores its arguments in static fields and
 * starts an asynchronous download of ARCHIVE from Server plus the application name. On completion,
 * the data must match the expected MD5 string; it is then saved beside the target executable, the
 * user is asked to close the running program, and the archive is extracted over the existing files
 * and deleted, optionally restarting the program. All state is static, so a second Update call
 * replaces the first one's state. Results go through EventComplete: 0 for success, 1 for failure,
 * 2 when the user cancels.
 */
using Ionic.Zip;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SELVARIA
{
    public class CUpdate
    {
        private const string ARCHIVE = "ZIP.zip";
        /// <summary>
        /// Retry limit: another download is started while m_bAttempt is at most 4.
        /// </summary>
        private const byte ATTEMPT = 4;

        /// <summary>
        /// The archive address is Server + application name + "/" + ARCHIVE, so Server must end
        /// with a slash.
        /// </summary>
        public static string Server = "https://updates.example/files/";

        private static WebClient m_pWebClient;
        private static CHash m_pHash;
        private static CFileName m_pFileName;

        private static string m_sAppName;
        private static string m_sMD5;
        private static string m_sPath;
        private static string m_sExecuteArguments;
        private static bool m_bExecuteAfterUpdate;
        /// <summary>
        /// Retries made so far; reset by every Update call.
        /// </summary>
        private static byte m_bAttempt;

        /// <summary>
        /// Receives the download percentage, 0 to 100.
        /// </summary>
        public static EventVoidHandlerByte EventProgress;
        public static EventVoidHandler EventStart;
        public static EventVoidHandlerByte EventComplete;
        //============================================================================
        public static void Update(
            string _sAppName,
            string _sFullPath,
            string _sMD5,
            bool _bExecuteAfterUpdate = false,
            string _sExecuteArguments = "",
            EventVoidHandlerByte _evComplete = null,
            EventVoidHandler _evStart = null,
            EventVoidHandlerByte _evProgress = null)
        {
            m_pHash = new CHash();
            m_pWebClient = new WebClient();
            m_pFileName = new CFileName(_sFullPath);

            m_bAttempt = 0;
            m_sMD5 = _sMD5;
            m_sAppName = _sAppName;
            m_sPath = m_pFileName.GetPath();
            EventProgress = _evProgress;
            EventComplete = _evComplete;
            EventStart = _evStart;

            m_sExecuteArguments = _sExecuteArguments;
            m_bExecuteAfterUpdate = _bExecuteAfterUpdate;

            // The handlers are attached before the download starts, so the completion event cannot
            // be missed.
            m_pWebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnDownloadProgressChanged);
            m_pWebClient.DownloadDataCompleted += new DownloadDataCompletedEventHandler(OnDownloadComplete);
            EventStart?.Invoke();
            UpdateApplication();
        }
        //============================================================================
        private static void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
            => EventProgress?.Invoke((byte)e.ProgressPercentage);
        //============================================================================
        private static void OnDownloadComplete(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                // Because of the &&, e.Result is read only when Error is null; reading it after a
                // failed download throws. A hash mismatch goes to the same retry branch as a
                // download error.
                if (e.Error == null && m_pHash.GetMD5(e.Result) == m_sMD5)
                {
                    // m_sPath and ARCHIVE are joined with no separator added.
                    string sArchive = m_sPath + ARCHIVE;

                    using (FileStream fs = new FileStream(sArchive, FileMode.Create, FileAccess.ReadWrite))
                        using (BinaryWriter writer = new BinaryWriter(fs))
                        {
                            writer.Write(e.Result);
                            writer.Close();

                            fs.Close();
                        }

                    if (CheckProcess())
                        do
                        {
                            // Retry checks the process again; Cancel gives up with code 2 and
                            // leaves the saved archive on disk.
                            if (MessageBox.Show("Shut down the application \"" + m_sAppName + "\" to continue the update!\n\n" +
                                                "Для продолжения обновления завершите работу приложения \"" + m_sAppName + "\"!", "Update",
                                                MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) != DialogResult.Retry)
                            {
                                EventComplete?.Invoke(2);
                                return;
                            }
                        }
                        while (CheckProcess());

                    // Existing files are overwritten. If extraction fails, the error is shown,
                    // code 1 is reported, and the archive is left behind.
                    using (ZipFile zipFile = new ZipFile(sArchive))
                    {
                        try { zipFile.ExtractAll(m_sPath, ExtractExistingFileAction.OverwriteSilently); }
                        catch (Exception ex) //Связано, что приложение у клиента возможно занято!
                        {
                            CPublic.ErrorBox("Update: Error", "An error occurred while installing updates for \"" + m_sAppName + "\": " +
                                              ex.Message + "\"" + "\n\nПри установки обновлений \"" + m_sAppName + "\" возникла ошибка: \"" +
                                              ex.Message + "\"");
                            EventComplete?.Invoke(1);
                            return;
                        }
                    }

                    // A failed deletion is only reported; the update still counts as successful.
                    try { File.Delete(sArchive); }
                    catch (Exception ex)
                    {
                        CPublic.ErrorBox("Update: Error", "An error occurred while deleting update files for \"" + m_sAppName + "\": \"" +
                                          ex.Message + "\"" + "\n\nПри удалении файлов обновлений \"" + m_sAppName + "\" возникла ошибка: " +
                                          ex.Message + "\"");
                    }

                    if (m_bExecuteAfterUpdate)
                    {
                        var pProcess = new Process();
                        pProcess.StartInfo.FileName = m_pFileName.GetFullName();
                        pProcess.StartInfo.Arguments = m_sExecuteArguments;
                        pProcess.Start();
                    }

                    EventComplete?.Invoke(0);
                }
                else if (m_bAttempt > ATTEMPT)
                    EventComplete?.Invoke(1);
                else
                {
                    // Failures seen with m_bAttempt at 0 through 4 each start another download,
                    // and the failure seen at 5 reports code 1, so there are at most six
                    // downloads.
                    UpdateApplication();
                    m_bAttempt++;
                }
            }
            catch (Exception ex)
            {
                // Any other exception ends the update with code 1, including one thrown by
                // DownLoad while starting a retry.
                CPublic.ErrorBox("Update: Error", "Update Error #0.01 for \"" + m_sAppName + "\"\n\"" + ex.Message + "\"");
                EventComplete?.Invoke(1);
            }
        }
        //============================================================================
        private static bool CheckProcess()
        {
            // Process names carry no extension, so each is compared with the value GetFileNameWE
            // returns for the target path.
            foreach (Process process in Process.GetProcesses())
                if (process.ProcessName == m_pFileName.GetFileNameWE())
                    return true;

            return false;
        }
        //============================================================================
        private static void UpdateApplication()
            => DownLoad(Server + m_sAppName + "/" + ARCHIVE);
        //============================================================================
        private static void DownLoad(string _sUri)
        {
            // Only errors raised while starting the download, such as a malformed address, are
            // caught here. Network errors arrive later in OnDownloadComplete through e.Error.
            try { m_pWebClient.DownloadDataAsync(new Uri(_sUri)); }
            catch
            {
                throw new Exception("Don't finded data of the updated application \"" + m_sAppName +"\" on server! Update impossible.\n" +
                                    "На сервере не обнаружены данные для обновляемого приложения \"" + m_sAppName + "\"! Обновление не возможно!");
            }
        }
        //============================================================================
    }
}
