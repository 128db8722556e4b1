/*
 * Exception types for the batch download. CommServiceException derives from
 * BatchMultyDownloadException and accepts only a BatchMultyDownloadException as its inner
 * exception.
 */
using System;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class BatchMultyDownloadException: Exception
    {
        public BatchMultyDownloadException(string message, Exception innerException) : base(message, innerException){}
    }

    public class CommServiceException : BatchMultyDownloadException
    {
        public CommServiceException(string message, BatchMultyDownloadException innerException) : base(message, innerException){}
    }
}
