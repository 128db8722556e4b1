/*
 * Exception raised when generating a wave file's cfg or dat fails.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class WaveFileException : Exception
    {
        public WaveFileException(string message)
            : base(message)
        { }
    }
}
