/*
 * Sets the current thread's formatting culture for the span of a using block and restores the
 * previous culture on Dispose; the UI culture is left unchanged.
 */
using System;
using System.Globalization;
using System.Threading;

namespace VelbeRex.Revit.Addin
{
    public class CultureScope : IDisposable
    {
        private readonly CultureInfo originalCulture;

        public CultureScope(string culture)
        {
            this.originalCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = this.originalCulture;
        }
    }
}
