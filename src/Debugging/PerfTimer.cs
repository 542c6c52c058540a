/*
 * Measures a span of code: the stopwatch starts in the constructor, and Dispose stops it and logs
 * the label with the elapsed time. Wrapping code in a using block therefore logs how long that
 * block took.
 */
using System;
using System.Diagnostics;

namespace IxriLia.Debugging
{
    public class PerfTimer : IDisposable
    {
        readonly string m_Text;

        Stopwatch m_Stopwatch = null;

        public PerfTimer(string text)
        {
            m_Text = text;
            m_Stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            m_Stopwatch.Stop();
            // ElapsedMilliseconds is a whole number, so the "0.00" format always prints .00 (for
            // example "12.00ms").
            UnityEngine.Debug.Log($"<color=maroon>Profiled {m_Text}: {m_Stopwatch.ElapsedMilliseconds:0.00}ms</color>");
        }
    }
}
