/*
 * Finds the next free call ID in two numbering forms by scanning upward from a given start and
 * skipping any string already in the caller's list. The 1327 form is a 3-digit NP followed by a
 * 4-digit UN. The 1343 form is the first three characters of a template ID, then a 4-digit FN,
 * then a GN of 2 or 3 digits. Each public method scans from the caller's start first; if that
 * finds nothing, it scans again from a fixed start and returns an empty string when both scans
 * fail. The class holds no state besides its shared instance, so callers pass their growing list
 * of used IDs on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;

namespace WELRITO.TableAddHandle
{
    public class MPTCallHelp
    {
        public MPTCallHelp() { }
        private static MPTCallHelp _instance = null;
        private static object _thisLock = new object();
        /// <summary>
        /// Creates the shared instance on first use. The second null check inside the lock stops
        /// two threads that both saw null from each creating one.
        /// </summary>
        public static MPTCallHelp Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new MPTCallHelp();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Scans from the caller's start first; when nothing free remains from there, it scans
        /// again from NP 0 and UN 1. After a successful first scan, the same scan runs again with
        /// the same arguments to produce the returned value.
        /// </summary>
        public string FindAvaliableID1327(int startNP, int startUN, List<string> ExistIds)
        {
            if (string.IsNullOrEmpty(HelpFindAvaliableID1327(startNP, startUN, ExistIds)))
            {
                return HelpFindAvaliableID1327(0, 1, ExistIds);
            }
            else
            {
                return HelpFindAvaliableID1327(startNP, startUN, ExistIds);
            }
        }

        /// <summary>
        /// Returns the first 7-character ID not in ExistIds; for example, np 12 and un 345 give
        /// "0120345". NP runs up to 127 and UN up to 8100. Every NP scans UN from startUN rather
        /// than from 1, so a start of (5, 8000) only tries units 8000–8100 in NPs 5–127, and the
        /// fallback in FindAvaliableID1327 reaches the lower units.
        /// </summary>
        private string HelpFindAvaliableID1327(int startNP, int startUN, List<string> ExistIds)
        {
            for (int np = startNP; np <= 127; np++)
            {
                for (int un = startUN; un <= 8100; un++)
                {
                    string id = np.ToString().PadLeft(3, '0') + un.ToString().PadLeft(4, '0');

                    if (!ExistIds.Contains(id))
                    {
                        return id;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 从startFN开始查找可用ID
        /// </summary>
        /// <param name="CallIdPb"></param>
        /// <param name="startFN"></param>
        /// <param name="startGN"></param>
        /// <param name="endFN"></param>
        /// <param name="endGN"></param>
        /// <param name="ExistIds"></param>
        /// <returns></returns>
        public string FindAvaliableID1343(ParamBase CallIdPb, int startFN, int startGN, int endFN, int endGN, List<string> ExistIds)
        {
            // The first scan runs from the caller's FN and GN up to endFN and endGN.
            string id = HelpFindAvaliableID1343(CallIdPb, startFN, startGN, endFN, endGN, ExistIds);
            if (string.IsNullOrEmpty(id))
            {
                // When nothing is free, the second scan covers FN 2001–6050. It starts GN at the
                // floor for the ID's type and length: group IDs use 90 (9 characters) or 900
                // (other lengths), private IDs use 20 or 200. Any other DialIdType keeps the
                // caller's startGN.
                if (CallIdPb.DialIdType == DialIdType.Group)
                {
                    startGN = CallIdPb.UiValue.Length == 9 ? 90 : 900;
                }
                else if (CallIdPb.DialIdType == DialIdType.Private)
                {
                    startGN = CallIdPb.UiValue.Length == 9 ? 20 : 200;
                }

                return HelpFindAvaliableID1343(CallIdPb, 2001, startGN, 6050, endGN, ExistIds);
            }
            return id;
        }

        /// <summary>
        /// Builds each ID from the template's first three characters, a 4-digit FN, and a GN padded
        /// to 2 digits for 9-character templates or 3 digits otherwise. For example, prefix "200",
        /// FN 2001 and GN 95 give "200200195". Returns the first ID missing from ExistIds, or empty
        /// if none is free. A template UiValue shorter than three characters makes Substring throw.
        /// </summary>
        private string HelpFindAvaliableID1343(ParamBase CallIdPb, int startFN, int startGN, int endFN, int endGN, List<string> ExistIds)
        {
            int len = 3;
            if (CallIdPb.UiValue.Length == 9)
            {
                len = 2;
            }

            for (int FN = startFN; FN <= endFN; FN++)
            {
                // Only the first FN starts at the given startGN. Each later FN restarts at the
                // floor that matches endGN (999→900, 99→90, 899→200, 89→20); any other endGN keeps
                // the previous startGN.
                if (FN > startFN)
                {
                    if (endGN == 999)
                    {
                        startGN = 900;
                    }
                    else if (endGN == 99)
                    {
                        startGN = 90;
                    }
                    else if (endGN == 899)
                    {
                        startGN = 200;
                    }
                    else if (endGN == 89)
                    {
                        startGN = 20;
                    }
                }
                for (int SN = startGN; SN <= endGN; SN++)
                {
                    string id = CallIdPb.UiValue.Substring(0, 3) + FN.ToString().PadLeft(4, '0') + SN.ToString().PadLeft(len, '0');

                    if (!ExistIds.Contains(id))
                    {
                        return id;
                    }
                }
            }
            return string.Empty;
        }
    }
}
