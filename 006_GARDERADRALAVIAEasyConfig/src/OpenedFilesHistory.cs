/*
 * Keeps a most-recent-first list of file paths, capped at FileMaxCount entries. Re-adding a path
 * moves it to the front instead of duplicating it. RecentFiles hands out a copy, so callers can't
 * change the stored list.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     最近打开的文件列表
    /// </summary>
    public class OpenedFilesHistory
    {
        #region Fields

        private const int FileMaxCount = 10;

        private readonly List<string> _recentFiles;

        #endregion

        #region Properties

        public List<string> RecentFiles
        {
            get { return new List<string>(_recentFiles); }
        }

        #endregion

        #region Constructors

        public OpenedFilesHistory()
        {
            _recentFiles = new List<string>();
        }

        public OpenedFilesHistory(IEnumerable<string> files)
        {
            _recentFiles = new List<string>(files);
        }

        #endregion

        #region Methods

        public void AddFileToHistory(string filePath)
        {
            RemoveFileFromHistory(filePath);
            // When the list is full, the last and oldest entry is dropped before the new path is
            // inserted at the front.
            if (_recentFiles.Count == FileMaxCount)
            {
                _recentFiles.RemoveAt(9);
            }
            _recentFiles.Insert(0, filePath);
        }

        public void RemoveFileFromHistory(string filePath)
        {
            // Only the first exact, case-sensitive match is removed. Paths that aren't in the list
            // are ignored.
            for (int i = 0; i < _recentFiles.Count; i++)
            {
                if (_recentFiles[i] == filePath)
                {
                    _recentFiles.RemoveAt(i);
                    break;
                }
            }
        }
        public void ClearHistory()
        {
            _recentFiles.Clear();
        }

        #endregion
    }
}
