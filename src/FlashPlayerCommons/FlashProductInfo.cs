/*
 * Holds one product's identity and trial limits. The registry helpers read its GUID, and an
 * extension writes a Guid in braced form.
 */
using System;

namespace FlashPlayerCommons
{
    public class FlashProductInfo
    {
        public string GUID { get; set; }
        public Guid SubGUID { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int Period { get; set; }
        public int RunCount { get; set; }
    }

    public static class GuidExtensions
    {
        public static string ToBracedString(this Guid guid)
        {
            // The "B" format puts braces around the hyphenated hex digits, 38 characters in all.
            return guid.ToString("B");
        }
    }
}
