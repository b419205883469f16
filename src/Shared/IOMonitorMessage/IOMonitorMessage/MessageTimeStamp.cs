/*
 * Turns a nanosecond count, given as text, into a wall-clock DateTime and formats it. A static
 * reference time marks the wall-clock moment at which the performance counter was zero. It is
 * worked out once from the counter and the current clock, and each timestamp adds its count to it.
 * The original text is kept for exact string matching, while comparisons use the derived DateTime.
 */
namespace Agilent.TMFramework.InstrumentIO.Tracing
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Security;

    internal class MessageTimeStamp
    {
        /// <summary>
        /// MinValue means not yet computed. The first constructor call fills it in, and all later
        /// instances share it.
        /// </summary>
        private static DateTime m_dtReference = DateTime.MinValue;

        private int m_year;
        private int m_month;
        private int m_date;
        private int m_hour;
        private int m_minute;
        private int m_second;
        private int m_ns;
        private int m_msec;
        private string m_showTime = "00:00:00.000";
        private string m_tsString;
        private DateTime m_dateTime = DateTime.MinValue;

        [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceCounter", CharSet = CharSet.Ansi), SuppressUnmanagedCodeSecurity]
        internal static extern int QueryPerformanceCounter(ref Int64 lpPerformanceCount);

        [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceFrequency", CharSet = CharSet.Ansi), SuppressUnmanagedCodeSecurity]
        internal static extern int QueryPerformanceFrequency(ref Int64 lpFrequency);

        /// <summary>
        /// Counter divided by frequency gives the seconds since the counter's zero point.
        /// Subtracting that from Now gives the clock time at that zero point. For example, a
        /// counter of 5,000,000 at a frequency of 10,000,000 is 0.5 s, so the reference is Now
        /// minus 0.5 s.
        /// </summary>
        private static void CalculateReferenceDateTime()
        {
            Int64 startTime = 0;
            Int64 frequency = 0;

            QueryPerformanceFrequency(ref frequency);
            QueryPerformanceCounter(ref startTime);

            double timeInSecond = (double)startTime / frequency;

            Int64 timeCount = (Int64)(timeInSecond * TimeSpan.TicksPerSecond);
            TimeSpan ts = new TimeSpan(timeCount);

            m_dtReference = DateTime.Now.Subtract(ts);
        }

        /// <summary>
        /// Initialize the value date/time
        /// </summary>
        /// <param name="s">string formated m_tick value
        /// numbers that cannot be parsed are left at 0
        /// </param>
        internal MessageTimeStamp(String s)
        {
            char[] charSeparators = new char[] { '-', ' ', '\t', ':', '.' };

            if (m_dtReference == DateTime.MinValue)
            {
                CalculateReferenceDateTime();
            }
            m_tsString = s;
            // s must be integer text, or long.Parse throws. Dividing by 100 turns nanoseconds into
            // 100 ns ticks: "1500000000" becomes 15,000,000 ticks, which is 1.5 s after the
            // reference.
            m_dateTime = m_dtReference.Add(new TimeSpan(long.Parse(s) / 100)); 

            // The invariant format splits on the separators into seven parts (year, month, day,
            // hour, minute, second and fraction), which is why at least seven are expected.
            string dateTimeString = m_dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo);
            string[] strResult = dateTimeString.Split(charSeparators);
            if (strResult.Length >= 7)
            {
                try
                {
                    m_year = int.Parse(strResult[0]);
                    m_month = int.Parse(strResult[1]);
                    m_date = int.Parse(strResult[2]);
                    m_hour = int.Parse(strResult[0]);
                    m_minute = int.Parse(strResult[1]);
                    m_second = int.Parse(strResult[2]);
                    m_ns = int.Parse(strResult[3]);
                    m_msec = m_ns / 1000000;
                }
                catch { } // if any issues above, values start at 0
                m_showTime = m_hour.ToString("00") + ":" + m_minute.ToString("00") + ":"
                    + m_second.ToString("00") + "." + m_ns.ToString("000");
            }
        }

        internal string InputTimeStampString
        {
            get
            {
                return m_tsString;
            }
        }

        internal DateTime TimeStamp
        {
            get
            {
                return m_dateTime;
            }
        }

        internal string DateString
        {
            get
            {
                return m_dateTime.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
            }
        }

        internal string DateTimeString
        {
            get
            {
                return m_dateTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)", DateTimeFormatInfo.InvariantInfo);
            }
        }
        internal string TimeString
        {
            get
            {
                return m_dateTime.ToString("HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo);
            }
        }

        /// <summary>
        /// Comparison is at tick resolution, so counts less than 100 ns apart can compare equal.
        /// For example, "1000" and "1050" both give 10 ticks.
        /// </summary>
        internal bool SameTime(MessageTimeStamp entryTime)
        {
            return (m_dateTime.CompareTo(entryTime.TimeStamp) == 0);
        }

        internal int CompareTime(MessageTimeStamp entryTime)
        {
            return m_dateTime.CompareTo(entryTime.TimeStamp);
        }
    }
}
