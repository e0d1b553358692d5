/*
 * Gathers what request capture needs: the HTTP context, a StringBuilder that collects the captured
 * text, a logger, and flags that include or leave out headers, request parameters and form fields.
 */
using ValmeDex.Contracts.Interfaces.Logging;
using System.Text;
using System.Web;

namespace ValmeDex.Contracts.Models.Logging
{
    public class RequestCaptureContext
    {
        public HttpContextBase Context { get; set; }
        public StringBuilder CapturedData { get; set; }
        public IRapidLogger Logger { get; set; }
        public bool EnableHeaders { get; set; }
        public bool EnableRequestParameters { get; set; }
        public bool EnableFormParameters { get; set; }
    }
}
