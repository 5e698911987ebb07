/*
 * Accumulates two static text buffers: a timestamped event log and a timing profile in which each
 * Profile call appends the milliseconds since the previous call.
 */
using System;

namespace GameLibrary
{
    public static class InfoLogger
    {
        public static string LogText = "";
        public static int LastMilliseconds = 0;
        public static string ProfileText = "";
        public static string Log(string text)
        {
            LogText += DateTime.Now.ToString() + ": " + text + Environment.NewLine;
            return LogText;
        }

        public static void ClearProfile()
        {
            ProfileText = "";
        }

        public static void Profile()
        {
            Profile("");
        }

        public static void Profile(string text)
        {
            // A LastMilliseconds of 0 means there was no earlier call, so the profile restarts
            // with the current tick count. Otherwise the label and the gap are appended, e.g.
            // ticks 1000 then 1250 give "label 250". ClearProfile leaves LastMilliseconds set, so
            // clearing does not trigger a restart.
            int milliseconds = Environment.TickCount - LastMilliseconds;
            if(LastMilliseconds == 0)
            {
                ProfileText = "Started (" + Environment.TickCount + ")" + Environment.NewLine;
                LastMilliseconds = Environment.TickCount;
            }
            else
            {
                ProfileText += text + " " + milliseconds + Environment.NewLine;
                LastMilliseconds = Environment.TickCount;
            }
        }
    }
}
