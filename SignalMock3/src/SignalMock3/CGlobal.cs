/*
 * Turns Base64 text back into a UTF-8 string; malformed input makes Convert throw FormatException.
 */
using System;
using System.Text;

namespace SignalMock3
{
    class CGlobal
    {
        public static string Base64Decode(string strEncoded)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(strEncoded));
        }
    }
}
