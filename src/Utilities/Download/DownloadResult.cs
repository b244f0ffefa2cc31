/*
 * Outcome of one download: whether it completed, its HTTP status, and any exception.
 */
using System;
using System.Net;

namespace BraviLor.Scripts.Utilities.Download
{
    public class DownloadResult
    {
        public bool IsCompleted;
        public HttpStatusCode StatusCode;
        public Exception Exception;
    }
}
