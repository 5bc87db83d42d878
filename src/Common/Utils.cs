/*
 * Offers static helpers for hashing a string, hex-encoding bytes and converting UTC times to the
 * device's local time. It also formats dates for list rows, conversation headers and line expiry,
 * and reads the device locale as a lowercase tag. The date formatters compare against
 * GetCurrentDateTime, so the dates passed in should already be local.
 */
using Android.Runtime;
using Java.Util;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Util;

namespace TelteVio.Common {
    public class Utils {
        /// <summary>
        /// Hashes the UTF-8 bytes of source and returns 64 lowercase hex characters. A null source
        /// throws from GetBytes.
        /// </summary>
        public static string GetSHA256StringHash(string source) {
            string result = String.Empty;

            SHA256 sha256 = SHA256.Create();
            byte[] hashValue = sha256.ComputeHash(Encoding.UTF8.GetBytes(source));
            result = ToHexString(hashValue);

            return result;
        }

        /// <summary>
        /// Null gives null and an empty array gives an empty string. Otherwise each byte becomes
        /// two lowercase hex digits, so 0x0A becomes "0a".
        /// </summary>
        public static string ToHexString(byte[] bytes) {
            if (bytes == null) return null;
            if (bytes.Length == 0) return string.Empty;

            var sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
                sb.Append(bytes[i].ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// Gives the same result as GetLocalizedDateTime(DateTime.UtcNow).
        /// </summary>
        public static DateTime GetCurrentDateTime() {
            DateTime currentTime = DateTime.UtcNow;
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            DateTime convertedTime = TimeZoneInfo.ConvertTimeFromUtc(currentTime, localZone);
            return convertedTime;
        }

        public static DateTime GetLocalizedDateTime(DateTime utcTime) {
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            // ConvertTimeFromUtc treats an Unspecified kind as UTC and throws ArgumentException
            // when the kind is Local.
            DateTime convertedTime = TimeZoneInfo.ConvertTimeFromUtc(utcTime, localZone);
            return convertedTime;
        }

        /// <summary>
        /// Short date of a list row: the time for today, else the day.
        /// </summary>
        public static string DateFormat(DateTime date) {
            // date is compared with today's local date as given, so a time at 09:05 today prints
            // as 09:05.
            if (date.Date == GetCurrentDateTime().Date)
                return date.ToString("HH:mm");
            // In .NET custom formats, '/' and ':' are replaced by the current culture's
            // separators, so the output can differ by device.
            return date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Day header of a conversation, for example "Today" or "Monday, 14 December 2026".
        /// </summary>
        public static string MessageDateFormat(DateTime date) {
            DateTime today = GetCurrentDateTime().Date;
            if (date.Date == today)
                return "Today";
            // The day before today gives "Yesterday". Any other day, future dates included, uses
            // the full day-name format.
            if (date.Date == today.AddDays(-1))
                return "Yesterday";
            return date.ToString("dddd, d MMMM yyyy");
        }

        /// <summary>
        /// Expiry text of a line. A line counts as expired once ValidTo is not in the future, as
        /// in CheckIsNumberExpired.
        /// </summary>
        public static string FormatExpiresLine(DateTime validTo, out bool isExpired) {
            isExpired = validTo <= DateTime.Now;
            // Only the date part is shown, but the comparison also uses the time of day, so a
            // ValidTo earlier today already reads as expired.
            return (isExpired ? "Expired on " : "Expires on ") + validTo.ToString("dd/MM/yyyy");
        }

        public static string GetCurrentLocaleId()
        {
            var details = Locale.Default;
            // Example: a default locale printed as en_US becomes "en-us".
            string fullLocale = details.ToString().Replace("_", "-");
            return fullLocale.ToLower();
        }
    }
}
