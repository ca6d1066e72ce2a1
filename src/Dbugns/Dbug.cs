using System;
using System.Diagnostics;

namespace dlytmusic.Dbugns
{
    public static class Dbug
    {
        #region Debug output

        // Writes one debug line. A line given with no args is written as it is, so the braces
        // of a youtube-dl output line are not read as a format.
        public static void wline(string format, params object[] args)
        {
            Debug.WriteLine(args.Length == 0 ? format : String.Format(format, args));
        }

        #endregion
    }
}
