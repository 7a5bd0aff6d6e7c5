using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// String conversions used by the configuration layer.
    /// </summary>
    public static class StringExtensions
    {
        private const string DateTimeDetailsFormat = "yyyyMMddHHmmss";

        /// <summary>The plain text of a SecureString; null for null.</summary>
        public static string AsString(this SecureString value)
        {
            if (value == null)
            {
                return null;
            }
            var pointer = IntPtr.Zero;
            try
            {
                pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(pointer, value.Length);
            }
            finally
            {
                if (pointer != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(pointer);
                }
            }
        }

        /// <summary>SHA-512 of the UTF-8 bytes as upper-case hex; null for null.</summary>
        public static string Sha512(this string value)
        {
            if (value == null)
            {
                return null;
            }
            using (var sha = SHA512.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Parses "yyyyMMddHHmmss" (invariant culture); DateTime.MinValue when the text is
        /// missing or does not match.
        /// </summary>
        public static DateTime StringDateToDateTimeDetails(this string value)
        {
            DateTime result;
            if (value != null &&
                DateTime.TryParseExact(value.Trim(), DateTimeDetailsFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }
    }
}
