/*
 * The TraceSource that Program logs through. Mono's System.dll ships TraceSource.TraceInformation
 * with an empty body (built without TRACE), so information messages would never reach the log
 * file; this class sends them through TraceEvent, as the framework's own TraceInformation does.
 */
using System.Diagnostics;

namespace DCAdmin
{
    class AdminTraceSource : TraceSource
    {
        public AdminTraceSource(string name)
            : base(name)
        {
        }

        public new void TraceInformation(string message)
        {
            TraceEvent(TraceEventType.Information, 0, message);
        }
    }
}
