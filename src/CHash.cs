/*
 * Turns a byte array into its MD5 digest, written as 32 lowercase hex characters with two per byte
 * via x2.
 */
using System.Security.Cryptography;
using System.Text;

namespace SELVARIA
{
    public class CHash
    {
        //============================================================================
        public string GetMD5(byte[] _pData)
        {
            StringBuilder sb = new StringBuilder();

            using (MD5 pMD5 = MD5.Create())
                foreach (byte b in pMD5.ComputeHash(_pData))
                    sb.Append(b.ToString("x2"));

            return sb.ToString();
        }
        //============================================================================
    }
}
