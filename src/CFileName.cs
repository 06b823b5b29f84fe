/*
 * Wraps one full path and derives its folder and bare file name with System.IO.Path.
 */
using System.IO;

namespace SELVARIA
{
    /// <summary>
    /// Example: for C:\Data\log.tar.gz, GetPath gives C:\Data\ with the separator appended, and
    /// GetFileNameWE gives log.tar, since only the last extension is cut.
    /// </summary>
    public class CFileName
    {
        private string m_sFullName;
        //============================================================================
        public CFileName(string _sFullName)
            => m_sFullName = _sFullName;
        //============================================================================
        public string GetFullName()
            => m_sFullName;
        //============================================================================
        public string GetPath()
            => Path.GetDirectoryName(m_sFullName) + Path.DirectorySeparatorChar;
        //============================================================================
        public string GetFileNameWE()
            => Path.GetFileNameWithoutExtension(m_sFullName);
        //============================================================================
    }
}
