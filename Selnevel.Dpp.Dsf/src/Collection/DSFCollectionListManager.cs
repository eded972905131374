/*
 * Keeps an in-memory list of collection names that mirrors the middleware's collections, and
 * forwards collection operations to the middleware. Create, rename and remove call the middleware
 * first and change the local list only on success; create and remove also raise
 * NotifyCollectionCountChanged with the new count. GetCollectionNameList rebuilds the list from
 * the middleware, so duplicate checks are only as current as the last reload or local change.
 * Adding several files goes through a temporary middleware path array that is released on every
 * exit.
 */
using System;
using System.Collections.Generic;

#region Selnevel API
using Selnevel.Dpp.Dsf.Image;
using Selnevel.Dpp.Dsf.Utility;
using System.Windows.Forms;
#endregion

namespace Selnevel.Dpp.Dsf.Collection
{
    public class DSFCollectionListManager
    {
        #region Properties
        public List<string> CollectionNameList { get; private set; }
        #endregion

        #region Callbacks
        /// <summary>
        /// Starts with a no-op handler, so it can be raised without a null check.
        /// </summary>
        public event Action<int> NotifyCollectionCountChanged = (a) => { };
        #endregion

        #region Methods
        public DSFCollectionListManager()
        {
            CollectionNameList = new List<string>();
        }

        /// <summary>
        /// Both lifecycle methods report success without doing any work.
        /// </summary>
        public uint Initialize()
	    {
		    return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
	    }

        public uint Terminate()
	    {
		    return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
	    }

        public uint CreateCollection(string collectionName)
        {
            // Check it the collectionName is duplicate.
            if (IsDuplicate(collectionName))
            {
                // The name is already in the local list, so 67 is returned and the middleware is
                // not called.
                return 67u;
            }

            uint err = DPPMWare.DppMWCreateCollection(collectionName);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            // The local list changes only after the middleware accepts the name, so a failed
            // create leaves both the list and the count unchanged.
            CollectionNameList.Add(collectionName);

            NotifyCollectionCountChanged(CollectionNameList.Count);

            return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        public uint RenameCollection(string oldCollectionName, string newCollectionName)
        {
            // Check it the collectionName is duplicate.
            if (IsDuplicate(newCollectionName))
            {
                return 67u;
            }

            uint err = DPPMWare.DppMWRenameCollection(oldCollectionName, newCollectionName);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            // The renamed entry keeps its position in the list, and no count notification is
            // raised because the count does not change.
            var index = CollectionNameList.FindIndex(p => p == oldCollectionName);
            CollectionNameList[index] = newCollectionName;

            return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        private bool IsDuplicate(string collectionName)
        {
            var result = CollectionNameList.Find(p => p == collectionName);

            // Find returns the first equal name or null, so this is true exactly when the list
            // already contains the name.
            return (result != null) ? collectionName == result : false;
        }

        public uint RemoveCollection(string collectionName)
        {
            uint err = DPPMWare.DppMWDeleteCollection(collectionName);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            CollectionNameList.Remove(collectionName);

            NotifyCollectionCountChanged(CollectionNameList.Count);

		    return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        public uint AddFolder(string collectionName, string folderPath)
        {
            return DPPMWare.DppMWAddAllFilesInFolderToCollection(collectionName, folderPath, DPPMWare.DppPathAttribute.Folder);
        }

        public uint AddFile(string collectionName, string filePath)
        {
	        return DPPMWare.DppMWAddFileToCollection(collectionName, filePath);
        }

        public uint AddFiles(string name, string[] files)
        {
            IntPtr arrayHandle = IntPtr.Zero;

            uint err = DPPMWare.DppMWCreatePathArray(out arrayHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            try
            {
                // The first path that fails to be added returns its error before
                // DppMWAddFilesToCollection is called. With an empty files array, an empty path
                // array is passed on.
                foreach (var path in files)
                {
                    err = DPPMWare.DppMWAddPathArrayItem(arrayHandle, path);
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                }

                err = DPPMWare.DppMWAddFilesToCollection(name, arrayHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Runs on every return path, including the early returns inside the try, so the
                // path array is released once.
                if (arrayHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(arrayHandle);
                    arrayHandle = IntPtr.Zero;
                }
            }

	        return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        public uint RemoveFiles(DSFImageListManager imageListManager, ulong[] ids)
        {
            // Removal goes through the image list manager's thumbnail process handle rather than a
            // collection name, and the local name list is left untouched.
            return DPPMWare.DppMWRemoveFilesFromCollection(imageListManager.ThumbnailProcessHandle, ids);
        }

        public uint GetCollectionNameList()
        {
            // Cleared up front, so after any failure below the list is empty or holds only the
            // names read so far.
            CollectionNameList.Clear();

            IntPtr array = IntPtr.Zero;
            try
            {
                uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;
                err = DSFUtility.CreateStringArray(out array);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                err = DPPMWare.DppMWGetCollectionList(array);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                int arrayCount = 0;
                err = DSFUtility.GetArrayCount(array, out arrayCount);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                string tempString = string.Empty;
                for (int index = 0; index < arrayCount; index++)
                {
                    err = DSFUtility.CopyStringArrayItem(array, index, out tempString);
                    if (DPPMWare.IsError(err))
                    {
                        // A name that cannot be copied is skipped, so the list may be shorter than
                        // arrayCount: with three names and the second failing, the list holds the
                        // first and the third.
                        continue;
                    }
                    CollectionNameList.Add(tempString);
                }
            }
            finally
            {
                if (array != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(array);
                    array = IntPtr.Zero;
                }
            }

	        return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        /// <summary>
        /// The remaining getters pass straight through to the middleware and never consult the
        /// local list.
        /// </summary>
        public uint GetCollectionFileCount(string collectionName, out uint collectionCount)
        {
            return DPPMWare.DppMWGetCollectionFileCount(collectionName, out collectionCount);
        }

        public uint GetCollectionType(string collectionName, out DPPMWare.DppMWCollectionType collectionType)
        {
            return DPPMWare.DppMWGetCollectionType(collectionName, out collectionType);
        }

        public uint CopyCollectionNameForType(DPPMWare.DppMWCollectionType collectionType, out string collectionName)
        {
            return DPPMWare.DppMWCopyCollectionNameForType(collectionType, out collectionName);
        }
        #endregion
    }
}
