/*
 * Keeps communication log lines in a fixed-size ring of 1600-byte blocks inside a named
 * memory-mapped region, then exports them in write order to a text file. Write overwrites one
 * block per call and advances _logPosition, wrapping to 0 and setting _isFull after the last slot.
 * Export reads through a second, read-only view of the same named region, starting from the oldest
 * block once the ring has wrapped.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Text;
    using System.Threading;

    internal class CommLogFileAccessor : IDisposable
    {
        private const long BlockByteCount = 100 * 16;

        private readonly MemoryMappedFile _mappedFile;
        private readonly MemoryMappedViewAccessor _viewAccessor;
        private readonly int _maxLogCount;

        private int _logPosition;
        private bool _isFull;

        public CommLogFileAccessor(string filePath, int maxLogCount = 10240)
        {
            _maxLogCount = maxLogCount;
            _logPosition = 0;
            _isFull = false;
            // With the default count the region is 1600 * 10240 = 16,384,000 bytes; because it is
            // opened by name, accessors in the process using this name share the same blocks.
            _mappedFile = MemoryMappedFile.CreateOrOpen("MappedLog", BlockByteCount * _maxLogCount);
            _viewAccessor = _mappedFile.CreateViewAccessor();
        }

        public void Write(string content)
        {
            var list = new byte[100 * 16];
            // Two bytes hold the length prefix, so (1600 - 2) / 2 = 799 UTF-16 characters fit;
            // longer content is cut to its first 799 characters.
            var maxCharCount = (int)((BlockByteCount - 2) / 2);
            if (content.Length > maxCharCount)
            {
                content = content.Substring(0, maxCharCount);
            }
            var num = Encoding.Unicode.GetByteCount(content);
            // The byte count is stored high byte first: a 799-character line gives 1598 bytes, so
            // bytes 0 and 1 become 6 and 62.
            list[0] = (byte)(num / 256);
            list[1] = (byte)(num % 256);
            Encoding.Unicode.GetBytes(content, 0, content.Length, list, 2);
            // The whole 1600-byte block is written, so its trailing zeros erase any longer entry
            // that previously occupied this slot.
            _viewAccessor.WriteArray(_logPosition * BlockByteCount, list, 0, (int)BlockByteCount);
            _viewAccessor.Flush();
            if (_logPosition == _maxLogCount - 1)
            {
                _logPosition = 0;
                _isFull = true;
            }
            else
            {
                _logPosition++;
            }
        }

        public void Clear()
        {
            // Only the indices are reset; the old bytes stay in the region until later writes
            // overwrite them.
            _logPosition = 0;
            _isFull = false;
        }

        public void Export(string filePath, CancellationToken token)
        {
            using (var mappedFile = MemoryMappedFile.OpenExisting(
                "MappedLog", MemoryMappedFileRights.Read))
            using (var viewAccessor = mappedFile.CreateViewAccessor(0, BlockByteCount * _maxLogCount, MemoryMappedFileAccess.Read))
            using (var writer = new StreamWriter(filePath))
            {
                byte[] blockBytes = new byte[100 * 16];
                if (_isFull)
                {
                    // Once wrapped, slot _logPosition holds the oldest entry, so output runs from
                    // there to the end and then from 0 up to _logPosition.
                    for (int logIndex = _logPosition; logIndex < _maxLogCount; logIndex++)
                    {
                        token.ThrowIfCancellationRequested();
                        WriteLogToFile(viewAccessor, writer, blockBytes, logIndex);
                    }
                }

                for (int logIndex = 0; logIndex < _logPosition; logIndex++)
                {
                    token.ThrowIfCancellationRequested();
                    WriteLogToFile(viewAccessor, writer, blockBytes, logIndex);
                }
            }
        }

        private void WriteLogToFile(MemoryMappedViewAccessor accessor, StreamWriter writer, byte[] blockBytes, int logIndex)
        {
            accessor.ReadArray(logIndex * BlockByteCount, blockBytes, 0, (int)BlockByteCount);
            var length = blockBytes[0] * 256 + (int)blockBytes[1];
            writer.WriteLine(Encoding.Unicode.GetString(blockBytes, 2, length));
        }

        public void Dispose()
        {
            _viewAccessor.Dispose();
            _mappedFile.Dispose();
        }
    }
}
