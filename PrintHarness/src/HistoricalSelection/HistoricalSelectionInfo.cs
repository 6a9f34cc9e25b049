/*
 * Keeps a most-recently-used list of DocSelectionInfo entries, capped near MaxDocCount, and saves
 * and loads it as a gzipped XML file through a shared static StorageManager.
 * GetHistoricalSelection creates that manager on first use and must run before Save, because only
 * it assigns the manager. Both the indexer and InsertFront move the matching entry to index 0, so
 * even a plain lookup reorders the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revit.PrintHarness.PHUtility;
using Revit.PrintHarness.PHUtility.XmlStorage;
using System.IO;

namespace Revit.PrintHarness.HistoricalSelection
{
    public class HistoricalSelectionInfo
    {
        /// <summary>
        /// Upper bound on stored documents, enforced by the trimming in InsertFront.
        /// </summary>
        private const int MaxDocCount = 100;

        /// <summary>
        /// the historcal documents that should be showed in the up-left of HistoricalDlg
        /// </summary>
        public List<DocSelectionInfo> HistoricalDocuments
        {
            get { return m_historicalDocuments; }
            set { m_historicalDocuments = value; }
        }
        
        /// <summary>
        /// Save it to a xml file
        /// </summary>
        /// <returns>true, when save successfully. else false.</returns>
        public bool Save()
        {
            // Relies on the static manager that GetHistoricalSelection sets up; calling Save
            // before that reaches a null manager.
            return m_storageManager.Save(this);
        }

        #region 

        private List<DocSelectionInfo> m_historicalDocuments = new List<DocSelectionInfo>();

        private static StorageManager<HistoricalSelectionInfo> m_storageManager;
        #endregion;

        public static HistoricalSelectionInfo GetHistoricalSelection()
        {
            // The manager is static and built once, so every later call reuses the same path and
            // gzip XML storage.
            if (m_storageManager == null)
            {
                m_storageManager = new StorageManager<HistoricalSelectionInfo>(
                    PHAppInfo.HistSelectionDataFullName,
                    new GZipXmlStorage<HistoricalSelectionInfo>()
                    );
            }

            HistoricalSelectionInfo info = null;
            // Loading is skipped when no file exists yet; a missing file or a null load result
            // both yield a new empty history.
            if (File.Exists(PHAppInfo.HistSelectionDataFullName))
            {
                info = m_storageManager.Load();
            }
            
            if (info == null)
                info = new HistoricalSelectionInfo();

            return info;   
        }

        /// <param name="docProjInfoId">unique id, combined with doc-path and doc-modified time</param>
        public DocSelectionInfo this[string docProjInfoId]
        {
            get
            {
                // Not a pure read: a found entry is moved to index 0; an unknown id returns null
                // and leaves the order unchanged.
                return GetAndMoveFront(docProjInfoId);
            }
        }

        public void InsertFront(DocSelectionInfo docInfo)
        {
            if (m_historicalDocuments.Count > MaxDocCount)
            {
                // Example: with 101 entries, deleteCount is 2 and indices 99 and 100 are removed,
                // leaving 99; the insert below then makes 100.
                int deleteCount = m_historicalDocuments.Count - MaxDocCount + 1;
                m_historicalDocuments.RemoveRange(MaxDocCount - 1, deleteCount);
            }

            // An entry with the same id is first moved to the front and then overwritten by the
            // new object, so ids stay unique and the newest data wins.
            if (GetAndMoveFront(docInfo.DocProjectInfoId) != null)
            {
                m_historicalDocuments[0] = docInfo;
                return;
            }

            m_historicalDocuments.Insert(0, docInfo);
        }

        /// <summary>
        /// Linear search by id; index ends equal to Count when no entry matches.
        /// </summary>
        private DocSelectionInfo GetAndMoveFront(string docId)
        {
            int index = 0;
            foreach (DocSelectionInfo info in m_historicalDocuments)
            {
                if (info.DocProjectInfoId == docId)
                    break;

                index++;
            }

            if (index < m_historicalDocuments.Count)
            {
                DocSelectionInfo docInfo = m_historicalDocuments[index];
                // Shifts each earlier entry down one slot. Example: [A,B,C] with C found becomes
                // [A,B,B], then [A,A,B], and finally [C,A,B].
                for (; index > 0; index--)
                {
                    m_historicalDocuments[index] = m_historicalDocuments[index - 1];
                }

                m_historicalDocuments[index] = docInfo;
                return docInfo;
            }
            else
            {
                return null;
            }
        }
    }
}
