using System;
using UnityEngine;
using PriveLio.Diagnostics;

namespace BMCommon
{
    public static class BMTool
    {
        /// <summary>
        /// An index in [0, count) that stays the same for this install (from its id): A/B groups, data sets.
        /// </summary>
        public static int GetUniqueIndex(int count)
        {
            Debugger.Assert(count > 0, "BMTool.GetUniqueIndex count > 0 : " + count);
            if (count <= 0)
                return 0;

            uint hash = 2166136261;
            foreach (char c in PriveLio.Profile.ADID)
                hash = (hash ^ c) * 16777619;

            return (int)(hash % (uint)count);
        }
    }

    public static class Share
    {
        /// <summary>Opens a mail to the maker about this app.</summary>
        public static void SendFeedback()
        {
            string subject = string.Format("Block! Hexa Puzzle feedback ({0}, {1})",
                PriveLio.Context.BMPlatform.bundleIdentifier, PriveLio.Profile.ADID);
            Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(subject));
        }
    }
}
