/*
 * Runs CUpdate against a local HttpListener that serves an in-memory zip, or a 404, under a unique
 * application name, into a fresh temp folder holding an old a.txt. xUnit builds a new instance per
 * test, so each test gets its own folder, listener and counters. Dispose closes the listener,
 * which ends the serving thread, and deletes the folder. The Update helper blocks until the
 * completion callback fires and returns its result byte.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using SELVARIA;
using Xunit;

namespace SELVARIA.Tests
{
    public class CUpdateTests : IDisposable
    {
        /// <summary>
        /// A unique name keeps this instance's listener prefix apart from any other registration.
        /// </summary>
        private readonly string m_sAppName = "SelvariaTestApp" + Guid.NewGuid().ToString("N");
        private readonly string m_sFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly HttpListener m_pListener = new HttpListener();
        private byte[] m_pArchive;
        private int m_iRequests;
        private bool m_bStarted;
        private bool m_bMissing;

        public CUpdateTests()
        {
            Directory.CreateDirectory(m_sFolder);
            File.WriteAllText(Path.Combine(m_sFolder, "a.txt"), "old");

            using (var pZip = new ZipFile())
            using (var pStream = new MemoryStream())
            {
                pZip.AddEntry("a.txt", "new a");
                pZip.AddEntry("b.txt", "new b");
                pZip.Save(pStream);
                m_pArchive = pStream.ToArray();
            }

            // Port 0 lets the OS pick a free port; the TcpListener is stopped at once so
            // HttpListener can bind that port.
            var pPort = new TcpListener(IPAddress.Loopback, 0);
            pPort.Start();
            int iPort = ((IPEndPoint)pPort.LocalEndpoint).Port;
            pPort.Stop();

            CUpdate.Server = "http://127.0.0.1:" + iPort + "/files/";
            m_pListener.Prefixes.Add(CUpdate.Server + m_sAppName + "/");
            m_pListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Blocks for the next request; once Dispose closes the listener this throws,
                    // and the catch ends the thread quietly.
                    HttpListenerContext pContext = m_pListener.GetContext();
                    // Incremented on the server thread and read on the test thread.
                    Interlocked.Increment(ref m_iRequests);
                    if (m_bMissing)
                        pContext.Response.StatusCode = 404;
                    else
                    {
                        pContext.Response.ContentLength64 = m_pArchive.Length;
                        pContext.Response.OutputStream.Write(m_pArchive, 0, m_pArchive.Length);
                    }
                    pContext.Response.Close();
                }
            }
            catch (Exception) { }
        }

        private byte Update(string _sMD5)
        {
            // Starting value that the completion callback overwrites.
            byte bResult = 255;
            var pDone = new ManualResetEvent(false);

            CUpdate.Update(m_sAppName, Path.Combine(m_sFolder, m_sAppName + ".exe"), _sMD5, false, "",
                           b => { bResult = b; pDone.Set(); }, () => m_bStarted = true);

            // Fails the test if no result arrives within 30 seconds.
            Assert.True(pDone.WaitOne(30000), "EventComplete was not raised");
            return bResult;
        }

        private string MD5()
        {
            using (var pMD5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(pMD5.ComputeHash(m_pArchive)).Replace("-", "").ToLowerInvariant();
        }

        [Fact]
        public void DownloadsChecksAndUnpacks()
        {
            // Success is 0, with a single request, both files replaced or added, and no ZIP.zip
            // left behind.
            Assert.Equal(0, Update(MD5()));
            Assert.True(m_bStarted);
            Assert.Equal("new a", File.ReadAllText(Path.Combine(m_sFolder, "a.txt")));
            Assert.Equal("new b", File.ReadAllText(Path.Combine(m_sFolder, "b.txt")));
            Assert.False(File.Exists(Path.Combine(m_sFolder, "ZIP.zip")));
            Assert.Equal(1, m_iRequests);
        }

        [Fact]
        public void WrongMD5OrMissingArchiveRetriesThenFails()
        {
            // A digest that does not match makes the updater request again before reporting 1, and
            // the folder is left untouched.
            Assert.Equal(1, Update("0123456789abcdef0123456789abcdef"));
            Assert.True(m_iRequests > 1);
            Assert.Equal("old", File.ReadAllText(Path.Combine(m_sFolder, "a.txt")));
            Assert.False(File.Exists(Path.Combine(m_sFolder, "b.txt")));

            m_iRequests = 0;
            m_bMissing = true;
            Assert.Equal(1, Update(MD5()));
            Assert.True(m_iRequests > 1);
        }

        [Fact]
        public void FailedUnpackIsNoSuccess()
        {
            // A folder named b.txt blocks extracting that file, so unpacking fails partway.
            Directory.CreateDirectory(Path.Combine(m_sFolder, "b.txt"));
            new Thread(CloseErrorBox) { IsBackground = true }.Start();

            Assert.Equal(1, Update(MD5()));
        }

        // The updater shows its error box before it reports; close it as the user would.
        private static void CloseErrorBox()
        {
            while (Application.OpenForms.Count == 0)
                Thread.Sleep(50);

            Form pBox = Application.OpenForms[0];
            // The box belongs to another thread, so Close is marshalled to it with Invoke.
            pBox.Invoke(new Action(pBox.Close));
        }

        public void Dispose()
        {
            m_pListener.Close();
            Directory.Delete(m_sFolder, true);
        }
    }
}
