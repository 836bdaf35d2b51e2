/*
 * Pairs an upload request with its work item so async callbacks recover both.
 */
using System.Net;

namespace Facebook
{
    class HttpWebRequestData
    {
        internal HttpWebRequest Request;
        internal WebWorkItem Item;
    }
}
