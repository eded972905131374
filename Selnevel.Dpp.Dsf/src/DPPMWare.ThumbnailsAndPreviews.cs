using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Selnevel.Dpp.Dsf
{
  ///<summary>
  ///<para>インスタンスを経由せず、直接呼び出して利用する関数群です。</para>
  ///<para>Functions that are called directly to use without going through an instance.</para>
  ///</summary>  
	public partial class DPPMWare
  {
    //直接呼び出し----------------------------------------------
    #region bookmark
    /// <summary>
    /// <para>ブックマークにフォルダを追加する。</para>
    /// <para>Adding a folder to a bookmark.</para>
    /// </summary>
    internal static uint DppMWAddFolderToBookmark(string path)
    {
      IntPtr inPath = IntPtr.Zero;
      try
      {
        inPath = Marshal.StringToHGlobalUni(path);
        var result = NativeMethods.DppMWAddFolderToBookmark(inPath);

        if (IsError(result) == true)
        {
          return result;
        }
      }
      finally
      {
        if (inPath != IntPtr.Zero)
        {
          Marshal.FreeHGlobal(inPath);
          inPath = IntPtr.Zero;
        }
      }
      return 0;
    }

    /// <summary>
    /// <para>ブックマークからフォルダを削除する。</para>
    /// <para>Deleting a folder from a bookmark.</para>
    /// </summary>
  internal static uint DppMWRemoveFolderFromBookmark( string path )
  {
    IntPtr inPath = IntPtr.Zero;
    try
    {
      inPath = Marshal.StringToHGlobalUni( path );
      uint result = NativeMethods.DppMWRemoveFolderFromBookmark( inPath );

      if ( IsError( result ) == true )
      {
        return result;
      }
    }
    finally
    {
      if ( inPath != IntPtr.Zero )
      {
        Marshal.FreeHGlobal( inPath );
        inPath = IntPtr.Zero;
      }
    }
    return 0;
  }
    #endregion

	/// <summary>
	/// <para>コレクションを新規に作成する</para>
	/// <para>Create a new collection</para>
	/// </summary>
  ///　<param name="inCollectionName">
  ///　<para>Collection name</para>
  ///　</param>
  internal static uint DppMWCreateCollection(string inCollectionName)
	{
		IntPtr inName = IntPtr.Zero;

		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);
			var result = NativeMethods.DppMWCreateCollection(inName);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{
			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
		}
		return 0;
	}
	/// <summary>
	/// <para>コレクションを削除する</para>
	/// <para>Delete the collection</para>
	/// </summary>
	internal static uint DppMWDeleteCollection(string inCollectionName)
	{
		IntPtr inName = IntPtr.Zero;
		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);
			var result = NativeMethods.DppMWDeleteCollection(inName);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{
			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
		}
		return 0;
	}
	/// <summary>
	/// <para>コレクション名を変更する</para>
	/// <para>change the collection name</para>
	/// </summary>
	internal static uint DppMWRenameCollection(string inCollectionName, string inNewName)
	{
		IntPtr inName = IntPtr.Zero;
		IntPtr inNewNameIntPtr = IntPtr.Zero;
		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);
			inNewNameIntPtr = Marshal.StringToHGlobalUni(inNewName);

			var result = NativeMethods.DppMWRenameCollection(inName, inNewNameIntPtr);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{

			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
			if (inNewNameIntPtr != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inNewNameIntPtr);
				inNewNameIntPtr = IntPtr.Zero;
			}
		}
		return 0;
	}
	/// <summary>
	/// <para>現時点で作成されている全コレクションのリストを取得する</para>
	/// <para>Get a list of all collections created at this time</para>
	/// </summary>
	internal static uint DppMWGetCollectionList(IntPtr outCollectionNames)
	{
		return NativeMethods.DppMWGetCollectionList(outCollectionNames);
	}
	/// <summary>
	/// <para>指定した名前のコレクションにファイルを追加する</para>
	/// <para>Add file to specified name collection</para>
	/// </summary>
	internal static uint DppMWAddFileToCollection(string inCollectionName, string inFilePath)
	{
		IntPtr inName = IntPtr.Zero;
		IntPtr inPath = IntPtr.Zero;
		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);
			inPath = Marshal.StringToHGlobalUni(inFilePath);

			var result = NativeMethods.DppMWAddFileToCollection(inName, inPath);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{
			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
			if (inPath != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inPath);
				inPath = IntPtr.Zero;
			}
		}
		return 0;
	}

	///<summary>
	///<para>指定した名前のコレクションに複数ファイルを追加する</para>
	///<para>Add multiple files to specified name collection</para>
	///</summary>
	internal static uint DppMWAddFilesToCollection(string inCollectionName, IntPtr inFilePaths)
	{
		IntPtr inName = IntPtr.Zero;
		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);

			var result = NativeMethods.DppMWAddFilesToCollection(inName, inFilePaths);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{
			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
		}
		return 0;
	}
	/// <summary>
	/// <para>指定した名前のコレクションに実体化前の仮想ファイルを1つ追加する</para>
	/// <para>Add one virtual file before materialization to the collection with the specified name</para>
	/// </summary>
	internal static uint DppMWAddCurrentFileToCollection(string inCollectionName, IntPtr inThumbnailHandle, ulong inThumbnailID)
	{
		IntPtr inName = IntPtr.Zero;
		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);
			var result = NativeMethods.DppMWAddCurrentFileToCollection(inName, inThumbnailHandle, inThumbnailID);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{
			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
		}
		return 0;
	}
	/// <summary>
	/// <para>指定した名前のコレクションに実体化前の仮想ファイルを複数追加する</para></summary>
	internal static uint DppMWAddCurrentFilesToCollection(string inCollectionName, IntPtr inThumbnailHandle, ulong[] inThumbnailIDs)
	{
		IntPtr inName = IntPtr.Zero;
		try
		{
			inName = Marshal.StringToHGlobalUni(inCollectionName);
			var result = NativeMethods.DppMWAddCurrentFilesToCollection(inName, inThumbnailHandle, inThumbnailIDs);

			if (IsError(result) == true)
			{
				return result;
			}
		}
		finally
		{
			if (inName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(inName);
				inName = IntPtr.Zero;
			}
		}
		return 0;
	}
	/// <summary>
	/// <para>指定したIDのJPEGファイルに同名のCR2ファイルが存在するかどうかを確認する</para>
	/// <para>Check if JPEG file with specified ID has same name CR2 file</para>
	/// </summary>
	internal static uint DppMWJpegFileHasCR2File(IntPtr inThumbnailHandle, ulong inJpegThumbnailID, out ulong outCR2ThumbnailID)
	{
		var result = NativeMethods.DppMWJpegFileHasCR2File(inThumbnailHandle, inJpegThumbnailID, out outCR2ThumbnailID);
		return result;
	}
	///<summary>
	///<para>指定したIDのCR2ファイルに同名のJPEGファイルが存在するかどうかを確認する</para>
	///<para>Check if CR2 file with specified ID has same name JPEG file</para>
	///</summary>
	internal static uint DppMWCR2FileHasJpegFile(IntPtr inThumbnailHandle, ulong inCR2ThumbnailID, out ulong outJpegThumbnailID)
	{
		var result = NativeMethods.DppMWCR2FileHasJpegFile(inThumbnailHandle, inCR2ThumbnailID, out outJpegThumbnailID);
		return result;
	}
	/// <summary>
	/// リネームを行った際のDPPの状態を更新する
	/// </summary>
	internal static uint DppMWSetRenameResultThumbnailProcess(IntPtr inThumbnailHandle, IntPtr inThumbnailIDArray, IntPtr inNewFilepathArray)
	{
		var result = NativeMethods.DppMWSetRenameResultThumbnailProcess(inThumbnailHandle, inThumbnailIDArray, inNewFilepathArray);
		return result;
	}

	/// <summary>
	/// 任意のサムネイルIDのフルパスと拡張子を取得する
	/// </summary>
	internal static uint DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(IntPtr inThumbnailHandle, ulong inThumbnailID, int inBufferSizeInWChar, out string outFilepath, out ulong outExtensionType)
	{
		outFilepath = String.Empty;
		outExtensionType = 0;

		IntPtr outFilepathRef = IntPtr.Zero;

		try
		{
			outFilepathRef = Marshal.AllocHGlobal(260 * sizeof(char));

			ulong dppExtensionType = 0;
			var result = NativeMethods.DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(inThumbnailHandle, inThumbnailID, PropertyGroupID_FileName, outFilepathRef, out dppExtensionType);
			if (IsError(result) == true)
			{
				return result;
			}

			outFilepath = Marshal.PtrToStringUni(outFilepathRef);
			outExtensionType = dppExtensionType;
		}
		finally
		{
			if (outFilepathRef != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(outFilepathRef);
				outFilepathRef = IntPtr.Zero;
			}
		}

		return 0;
	}

	/// <summary>
	/// <para>データキャッシュを開放する</para>
	/// <para>Release data cache</para>
	/// </summary>
	internal static uint DppMWReleaseCacheEx(IntPtr inThumbnailHandle, uint inParam)
	{
		return NativeMethods.DppMWReleaseCacheEx(inThumbnailHandle, inParam);
	}

	/// <summary>
	/// <para>全スレッドのキャッシュファイルのサイズを取得する(全スレッドのディレクトリサイズの合計）</para>
	/// <para>Get the size of the cache file of all threads (total size of all thread directories)</para>
	/// </summary>
	internal static uint DppMWGetCacheFileSize(IntPtr inThumbnailHandle, out double outSize)
	{
		return NativeMethods.DppMWGetCachedFileSize(inThumbnailHandle, out outSize);
	}

	internal static uint DppMWGetCachedFileSizeEx(IntPtr inThumbnailHandle, uint inParam, out double outSize)
	{
		return NativeMethods.DppMWGetCachedFileSizeEx(inThumbnailHandle, inParam, out outSize);
	}

  /// <summary>
  /// <para>指定したフォルダから（インスタンスを作らず）フォルダ内のファイルをコレクションに登録する</para>
  /// <para>Registers files in a folder in a collection from the specified folder（Not to create instance）</para>
  /// </summary>
  internal static uint DppMWAddAllFilesInFolderToCollection(string inCollectionName, string inName, DppPathAttribute inAttribute )
  {
    IntPtr inCollectionNameIntPtr = IntPtr.Zero;
    IntPtr inNameIntPtr = IntPtr.Zero;
    try
    {
      inCollectionNameIntPtr = Marshal.StringToHGlobalUni( inCollectionName );
      inNameIntPtr = Marshal.StringToHGlobalUni( inName );
      uint result = NativeMethods.DppMWAddAllFilesInFolderToCollection( inCollectionNameIntPtr, inNameIntPtr, inAttribute );

      if ( IsError( result ) == true )
      {
        return result;
      }
    }
    finally
    {
      if ( inCollectionNameIntPtr != IntPtr.Zero )
      {
        Marshal.FreeHGlobal( inCollectionNameIntPtr );
        inCollectionNameIntPtr = IntPtr.Zero;
      }
      if ( inNameIntPtr != IntPtr.Zero )
      {
        Marshal.FreeHGlobal( inNameIntPtr );
        inNameIntPtr = IntPtr.Zero;
      }
    }
    return 0;
  }
  /// <summary>
  /// <para>指定したコレクションからファイルを削除する</para>
  /// <para>Delete files from specified collection</para>
  /// </summary>
  internal static uint DppMWRemoveFileFromCollection(IntPtr inThumbnailHandle, ulong inThumbnailID )
  {
    return NativeMethods.DppMWRemoveFileFromCollection(inThumbnailHandle, inThumbnailID);
  }
  /// <summary>
  /// <para>指定したコレクションから複数ファイルを削除する</para>
  /// <para>Delete multiple files from the specified collection</para>
  /// </summary>
  internal static uint DppMWRemoveFilesFromCollection(IntPtr inThumbnailHandle, ulong[] inThumbnailIDs)
  {
    IntPtr inThumbnailIDsIntPtr = IntPtr.Zero;
    try
    {
      //ULong配列array作成
      uint result = NativeMethods.DppMWCreateNumber64Array(out inThumbnailIDsIntPtr);
      if (IsError(result))
      {
        return result;
      }
      foreach (ulong id in inThumbnailIDs)
      {
        result = NativeMethods.DppMWAddNumber64ArrayItem(inThumbnailIDsIntPtr, id);
        if (IsError(result))
        {
          return result;
        }
      }
      result = NativeMethods.DppMWRemoveFilesFromCollection(inThumbnailHandle, inThumbnailIDsIntPtr);
      if (IsError(result))
      {
        return result;
      }

    }
    finally
    {
      if (inThumbnailIDsIntPtr != IntPtr.Zero)
      {
        DppMWRelease(inThumbnailIDsIntPtr);
        inThumbnailIDsIntPtr = IntPtr.Zero;
      }

    }
    return 0;
  }

  /// <summary>
  /// <para>該当プロセスの最新のスナップショットを作成する</para>
  /// <para>Create the latest snapshot of the process</para>
  /// </summary>
  internal static uint DppMWCreateProcessSnapshot(IntPtr inProcessHandle, ulong inID, out IntPtr outSnapshot)
  {
    return NativeMethods.DppMWCreateProcessSnapshot(inProcessHandle,inID,out outSnapshot);
  }
  /// <summary>
  /// <para>指定した２つのスナップショットの差分を比較する</para>
  /// <para>Compare the difference between two specified snapshots</para>
  /// </summary>
  internal static uint DppMWProcessSnapshotCompare(IntPtr inSnapshot1, IntPtr inSnapshot2, DppProcessSnapshotCompareType inSnapshotCompareType, ref bool outSame )
  {
    return NativeMethods.DppMWProcessSnapshotCompare( inSnapshot1, inSnapshot2, inSnapshotCompareType, ref outSame );
  }

  /// <summary>
  /// <para>対象とするスナップショットに画像の表示位置（AF枠位置）情報を設定する</para>
  /// <para>Set image display position (AF frame position) information to the target snapshot</para>
  /// </summary>
  /// <remarks>
  /// <para>DppMWCreateProcessSnapshot、DppMWCopySnapshotで作成したスナップショットは、
  /// プロセスで処理中の最新の画像の表示位置（AF枠位置）情報が入っていますが、
  /// このAPIを利用すると任意の位置に変更することも可能です。</para>
  /// <para>Snapshots created with DppMWCreateProcessSnapshot and DppMWCopySnapshot outputs the display position (AF frame position) information of the latest image being processed in the process,
  /// You can change it to any position using this API.</para>
  /// </remarks>
  internal static uint DppMWSetAFFrameArrayToSnapshot(IntPtr inSnapshot, IntPtr inAFFrameArray)
  {
    return NativeMethods.DppMWSetAFFrameArrayToSnapshot(inSnapshot, inAFFrameArray);
  }
  /// <summary>
  /// <para>対象とするスナップショットが保持している、画像の表示位置（AF枠位置）情報を取得する</para>
  /// <para> Gets image display position (AF frame position) information that the target snapshot holds</para>
  /// </summary>
  internal static uint DppMWGetAFFrameArrayFromSnapshot(IntPtr inSnapshot, out IntPtr outAFFrameArray)
  {
    return NativeMethods.DppMWGetAFFrameArrayFromSnapshot(inSnapshot, out outAFFrameArray);
  }

  /// <summary>
  /// <para>指定したパスのフォルダを処理対象とするプロセスを作成する。
  /// まだEvfDataを取得する段階ではなく、インスタンスが作成されただけの状態です。</para>
  /// <para>Create a process that targets the folder at the specified path.
  ///  Not yet at the stage of acquiring EvfData, but just an instance is created.</para>
  /// </summary>
  /// <param name="inFolderPath">
  /// <para>対象となるフォルダ : Target folder</para>
  /// </param>
  /// <param name="inAttribute">
  ///  <para>フォルダ属性 : Folder attributes</para>
  /// </param>
  /// <param name="inObjectEventHandler">
  ///  <para>専用のハンドルを生成する : DppObjectEventHandler to request for confirmation.</para>
  /// </param>
  /// <param name="inProcessContext">
  /// <para>アプリケーション側でインスタンス毎に渡したい値の任意のポインタ : Optional pointer to the value you want to pass for each instance on the application side</para>
  /// </param>
  internal static uint DppMWCreateThumbnailProcess(string inFolderPath, DppPathAttribute inAttribute, DppObjectEventHandler inObjectEventHandler, IntPtr inProcessContext, out IntPtr outHandle)
  {
    IntPtr inFolderPathIntPtr = IntPtr.Zero;
    try
    {
      inFolderPathIntPtr = Marshal.StringToHGlobalUni( inFolderPath );
      var result = NativeMethods.DppMWCreateThumbnailProcess( inFolderPathIntPtr, inAttribute, inObjectEventHandler, inProcessContext, out outHandle);

      if (IsError(result) == true)
      {
        return result;
      }
    }
    finally
    {
      if (inFolderPathIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(inFolderPathIntPtr);
        inFolderPathIntPtr = IntPtr.Zero;
      }
    }
    return 0;
  }

  internal static uint DppMWGetThumbnailProcessName( IntPtr inThumbnailHandle, out string folderPathOrCollectionName, out DppPathAttribute attribute )
  {
    folderPathOrCollectionName = String.Empty;
    attribute = DppPathAttribute.Folder;

    IntPtr folderOrCollection = IntPtr.Zero;

    try
    {
      int size = DPP_TRANSFER_BLOCK_SIZE;

      folderOrCollection = Marshal.AllocHGlobal( size );
      ulong tmpAttribute = 0;
      var result = NativeMethods.DppMWGetThumbnailProcessName( inThumbnailHandle, folderOrCollection, (uint)size, out tmpAttribute );
      if ( IsError( result ) == true )
      {
        return result;
      }
      folderPathOrCollectionName = Marshal.PtrToStringUni( folderOrCollection );
      attribute = (DppPathAttribute)(uint)tmpAttribute;
    }
    finally
    {
      if ( folderOrCollection != IntPtr.Zero )
      {
        Marshal.FreeHGlobal( folderOrCollection );
        folderOrCollection = IntPtr.Zero;
      }
    }

    return 0;
  }

  /// <summary>
  /// <para>処理を開始する</para>
  /// <para>Start processing</para>
  /// </summary>
  internal static uint DppMWEnumThumbnail(IntPtr inHandle)
  {
    return NativeMethods.DppMWEnumThumbnail(inHandle);
  }
  /// <summary>
  /// <para>処理を停止する</para>
  /// <para>Stop processing</para>
  /// </summary>
  internal static uint DppMWStopEnumThumbnail(IntPtr inHandle)
  {
    return NativeMethods.DppMWStopEnumThumbnail(inHandle);
  }
  /// <summary>
  /// <para>停止している処理を再開する</para>
  /// <para>Restart the stopped process</para>
  /// </summary>
  internal static uint DppMWResumeEnumThumbnail(IntPtr inHandle)
  {
    return NativeMethods.DppMWResumeEnumThumbnail(inHandle);
  }
	/// <summary>
  /// <para>オブジェクト処理イベントを処理する。処理を開始する際に渡すオブジェクト処理イベントで扱いたいイベントの種類をインスタンス側で決めるため、イベントが発生してもアプリケーションからこのAPIを呼ばれなければ処理は行われない。</para>
  /// <para>Handles object handling events. Since the instance side determines the type of event to be handled by the object handling event passed when starting the process, no processing is performed unless this API is called from the application even if the event occurs.</para>
  /// </summary>
  /// <param name="inHandle">
  /// <para>DppMWCreateThumbnailProcessで生成したハンドル</para>
  /// </param>
  /// <param name="inID">
  /// <para>ファイルを一意に特定するID</para>
  /// </param>
  /// <param name="inViewSize">
  /// <para>実体化する画像のサイズ</para>
  /// </param>
  /// <param name="inTaskContext">
  /// <para>アプリケーション側でオブジェクト処理毎に渡したい値の任意のポインタ</para>
  /// </param>
  /// <param name="inSnapshot">
  /// <para>対象とするスナップショット。NULLの場合、プロセスで処理中の最新の画像を処理します。</para>
  /// </param>
  /// <param name="outImage">
  /// <para>画像バッファのポインタ</para>
  /// </param>
  internal static uint DppMWProcessThumbnailImage(IntPtr inHandle, ulong inID, DppSize inViewSize, IntPtr inTaskContext, IntPtr inSnapshot, out IntPtr outImage)
  {
    return NativeMethods.DppMWProcessThumbnailImage(inHandle, inID, inViewSize, inTaskContext, inSnapshot, out outImage);
  }
  /// <summary>
  /// <para>プロセスが保持しているファイル数を取得する</para>
  /// <para>Get the number of files held by the process</para>
  /// </summary>
  internal static uint DppMWGetThumbnailCount(IntPtr inHandle, ref uint outCount)
  {
    return NativeMethods.DppMWGetThumbnailCount(inHandle, ref outCount);
  }
  /// <summary>
  /// <para>プロセスが保持しているファイルのIDの一覧を取得する</para>
  /// <para>Get a list of IDs of files held by the process</para>
  /// </summary>
  internal static uint DppMWGetThumbnailIDList(IntPtr inHandle, IntPtr array)
  {
    return NativeMethods.DppMWGetThumbnailIDList(inHandle, array);
  }
  /// <summary>
  /// <para>プロセスに保持するファイルのIDの格納配列を並び替える</para>
  /// <para>Rearrange the storage array of IDs of files held in the process</para>
  /// </summary>
  internal static uint DppMWSetDisplayOrderThumbnailIDList(IntPtr inHandle, ulong[] idList)
  {
    if (inHandle == IntPtr.Zero)
    {
      return DPP_ERR_INVALID_HANDLE;
    }

    IntPtr inIdListIntPtr = IntPtr.Zero;

    try
    {
      uint result = NativeMethods.DppMWCreateNumber64Array(out inIdListIntPtr);
      if (IsError(result))
      {
        return result;
      }


      foreach (ulong id in idList)
      {
        result = NativeMethods.DppMWAddNumber64ArrayItem(inIdListIntPtr, id);
        if (IsError(result))
        {
          return result;
        }
      }

      result = NativeMethods.DppMWSetDisplayOrderThumbnailIDList(inHandle, inIdListIntPtr);
      if (IsError(result))
      {
        return result;
      }

    }
    finally
    {
      if (inIdListIntPtr != IntPtr.Zero)
      {
        DppMWRelease(inIdListIntPtr);
        inIdListIntPtr = IntPtr.Zero;
      }

    }
    return 0;
  }

  /// <summary>
  /// <para>オプションの表示領域の設定</para>
  /// <para>Setting the display area of ​​the option</para>
  /// </summary>
  /// <remarks>
  /// <para>オブジェクトイベント APIで設定したサムネイルを画像とし表示する範囲を指定する</para>
  /// <para>Specify the image and the thumbnail set with the object event API as the display range</para>
  /// </remarks>
  internal static uint DppMWSetThumbnailRegionWithIndex(IntPtr inHandle, uint inStartIdx, uint inEndIdx)
  {
    if (inHandle == IntPtr.Zero)
    {
      return DPP_ERR_INVALID_HANDLE;
    }

    return NativeMethods.DppMWSetThumbnailRegionWithIndex(inHandle, inStartIdx, inEndIdx);
  }

  /// <summary>
  /// <para>AFフォーカス対象を示す位置設定</para>
  /// <para>Position setting to indicate AF focus target</para>
  /// </summary>
  /// <remarks>
  /// <para>DppMWSetThumbnailRegionWithIndex()関数にて設定したサムネイル範囲内でフォーカス対象位置を示す情報を設定します。</para>
  /// <para>Set information indicating the focus target position within the thumbnail range set by the DppMWSetThumbnailRegionWithIndex () function.</para>
  /// </remarks>
  internal static uint DppMWThumbnailProcessSetFocusIndex(IntPtr inHandle, uint inIdx)
  {
    if (inHandle == IntPtr.Zero)
    {
      return DPP_ERR_INVALID_HANDLE;
    }

    return NativeMethods.DppMWThumbnailProcessSetFocusIndex(inHandle, inIdx);
  }

  /// <summary>
  /// <para>サムネイルプロセス側でぴん表示する属性を設定する</para>
  /// <para>Set attribute to be displayed on the thumbnail process side</para>
  /// </summary>
  internal static uint DppMWThumbnailProcessSetPinnedImageID(IntPtr inThumbnailHandle, ulong inThumbnailID)
  {
    return NativeMethods.DppMWThumbnailProcessSetPinnedImageID(inThumbnailHandle, inThumbnailID);
  }

  /// <summary>
  /// <para>サムネイルプロセス側で候補表示する属性を設定する</para>
  /// <para>Set the attribute to be displayed as a candidate on the thumbnail process side</para>
  /// </summary>
  internal static uint DppMWThumbnailProcessSetCandidateImageID(IntPtr inThumbnailHandle, ulong inThumbnailID)
  {
    return NativeMethods.DppMWThumbnailProcessSetCandidateImageID(inThumbnailHandle, inThumbnailID);
  }


  /// <summary>
  /// <para>ファイル操作の開始を通知する</para>
  /// <para>Notifies the start of file operation</para>
  /// </summary>
  /// <remarks>
  /// <para>ファイル操作のイベントを受け取りたいスレッド側から呼び出す</para>
  /// <para>Call from the thread side where you want to receive the file operation event</para>
  /// </remarks>
  /// <param name="inProcessHandle">
  /// <para>CreateThumbnailProcessで作成したハンドル : Handle created by CreateThumbnailProcess</para>
  /// </param>
  /// <param name="inFileOperation">
  /// <para>操作の種類</para>
  /// </param>
  /// <param name="FilterMask">
  /// <para>プロセスに保持している処理中のファイルデータをどのタイミングで更新するか DppFileOperationFilterで指定</para>
  /// </param>
  /// <param name="SortKey">
  /// <para>ソートの種類をDppFileIndexSortKeyで指定</para>
  /// </param>
  internal static uint DppMWStartFileOperation(IntPtr inProcessHandle, DppFileOperation inFileOperation, int FilterMask, int SortKey)
  {
    return NativeMethods.DppMWStartFileOperation(inProcessHandle, inFileOperation, FilterMask, SortKey);
  }
  /// <summary>
  /// <para>ファイル操作の終了を通知する</para>
  /// <para>Notification of end of file operation</para>
  /// </summary>
  internal static uint DppMWEndFileOperation(IntPtr inProcessHandle, DppFileOperation inFileOperation, bool inIsCanceled)
  {
    return NativeMethods.DppMWEndFileOperation(inProcessHandle, inFileOperation, inIsCanceled);
  }

  /// <summary>
  /// <para>GPUアクセラレーションを停止する</para>
  /// <para>Stop GPU acceleration</para>
  /// </summary>
  internal static uint DppMWSuspendGPUAcceleration()
  {
    return NativeMethods.DppMWSuspendGPUAcceleration();
  }
  /// <summary>
  /// <para>GPUアクセラレーションを再開する</para>
  /// <para>Resume GPU acceleration</para>
  /// </summary>
  internal static uint DppMWResumeGPUAcceleration()
  {
    return NativeMethods.DppMWResumeGPUAcceleration();
  }
  ///<summary>
  ///<para>ファイルパスからCIPデータを作成</para>
  ///</summary>
  ///<param name="inOriginalRAWFilePath">RAWファイル名。CR2, CR3 ファイルフルパス</param>
  ///<param name="inDLDataFilePath">差分Lens Dataファイル</param>
  ///<param name="outFilePath">差分Lens Dataが適用されたCIPファイル</param>
  internal static uint DppMWOutputCIPFromDLData(string inOriginalRAWFilePath, string inDLDataFilePath, string outFilePath)
  {
    uint result = 0;
    IntPtr inRAWFilePathIntPtr = IntPtr.Zero;
    IntPtr inDLDataFilePathIntPtr = IntPtr.Zero;
    IntPtr outFilePathIntPtr = IntPtr.Zero;
    try
    {
      inRAWFilePathIntPtr = Marshal.StringToHGlobalUni(inOriginalRAWFilePath);
      inDLDataFilePathIntPtr = Marshal.StringToHGlobalUni(inDLDataFilePath);
      outFilePathIntPtr = Marshal.StringToHGlobalUni(outFilePath);
      result = NativeMethods.DppMWOutputCIPFromDLData(inRAWFilePathIntPtr, inDLDataFilePathIntPtr, outFilePathIntPtr);

    }
    finally
    {
      if (inRAWFilePathIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(inRAWFilePathIntPtr);
        inRAWFilePathIntPtr = IntPtr.Zero;
      }
      if (inDLDataFilePathIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(inDLDataFilePathIntPtr);
        inDLDataFilePathIntPtr = IntPtr.Zero;
      }
      if (outFilePathIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(outFilePathIntPtr);
        outFilePathIntPtr = IntPtr.Zero;
      }
    }
    return result;
  }
  /// <summary>
  /// CIP データファイルを作成/取得
  /// </summary>
  internal static uint DppMWSetupCIPFile(string inFilePath)
  {
    uint result = 0;
    IntPtr inFilePathIntPtr = IntPtr.Zero;
    try
    {
      inFilePathIntPtr = Marshal.StringToHGlobalUni(inFilePath);
      result = NativeMethods.DppMWSetupCIPFile(inFilePathIntPtr);

    }
    finally
    {
      if (inFilePathIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(inFilePathIntPtr);
        inFilePathIntPtr = IntPtr.Zero;
      }
    }
    return result;
  }
  /// <summary>
  /// <para>指定したスレッドが保持する現像情報をツールパレット等の設定に反映させる為のメッセージ受付開始設定</para>
  /// <para>Message reception start setting to reflect the development information held by the specified thread in the tool palette etc.</para>
  /// </summary>
  internal static uint DppMWEnterGetPropertySyncMode(IntPtr inProcessHandle, ulong inThumbnailID)
  {
    return NativeMethods.DppMWEnterGetPropertySyncMode(inProcessHandle, inThumbnailID);
  }
  /// <summary>
  /// <para>指定したスレッドが保持する現像情報をツールパレット等の設定に反映させる為のメッセージ受付終了設定</para>
  /// <para>Message reception end setting for reflecting the development information held by the specified thread in the tool palette etc</para>
  /// </summary>
  internal static uint DppMWLeaveGetPropertySyncMode(IntPtr inProcessHandle, ulong inThumbnailID)
  {
    return NativeMethods.DppMWLeaveGetPropertySyncMode(inProcessHandle, inThumbnailID);
  }

  /// <summary>
  /// <para>ツールパレットのパレットタブに対して、指定したIDの現像情報を反映させる</para>
  /// <para>Reflect the indicated information to the palette tab of the tool palette</para>
  /// </summary>
  internal static uint DppMWSetupToolPaletteTabSettings(IntPtr inProcessHandle, ulong inThumbnailID, DppToolPaletteTabID inTabID)
  {
    return NativeMethods.DppMWSetupToolPaletteTabSettings(inProcessHandle, inThumbnailID, inTabID);
  }
  /// <summary>
  /// <para>ツールパレットのパレットタブにコピーした現像設定が反映可能かどうかを確認する</para>
  /// <para>Check whether the copied development setting is applicable to the palette tab of the tool palette</para>
  /// </summary>
  internal static uint DppMWCanPasteToolPaletteTabSettings(DppToolPaletteTabID inTabID, out bool outCanPaste)
  {
    return NativeMethods.DppMWCanPasteToolPaletteTabSettings(inTabID, out outCanPaste);
  }

  /// <summary>
  /// <para>指定したツールパレットのタブの現像情報を取得する。</para>
  /// <para>Get the development information of the specified tool palette tab.</para>
  /// </summary>
  internal static uint DppMWGetToolPaletteTabSettings(DppToolPaletteTabID inTabID, IntPtr outRecipe)
  {
    return NativeMethods.DppMWGetToolPaletteTabSettings(inTabID, outRecipe);
  }

  /// <summary>
  /// <para>プロパティを取得しに行けるか否かを確認する</para>
  /// <para>Check whether the property can be requested or not</para>
  /// </summary>
  /// <param name="inProcessHandle">
  /// <para>CreateThumbnailProcessで作成したハンドル : Handle created by CreateThumbnailProcess</para>
  /// </param>
  /// <param name="inThumbnailID">
  /// <para>対象サムネイルID : Target thumbnail ID</para>
  /// </param>
  /// <param name="canReturnProperty">
  /// <para>プロパティ要求を投げられる状態か : Is it possible to throw a property request?</para>
  /// </param>
  /// <remarks>
  /// <para>プロパティ要求を送ってもいい時には、インスタンス側からPROPERTY_REQUEST_OBJECT_EVENTが投げられ、DppMWRequestPropertyを投げられる。</para>
  /// <para>When it is possible to send property requests, PROPERTY_REQUEST_OBJECT_EVENT is thrown from the instance side, and DppMWRequestProperty can be thrown.</para>
  /// </remarks>
  internal static uint DppMWCanReturnProperty( IntPtr inProcessHandle, ulong inThumbnailID, out bool canReturnProperty )
  {
    canReturnProperty = false;
    int tmpCanReturnProperty = 0;
    uint result = NativeMethods.DppMWCanReturnProperty( inProcessHandle, inThumbnailID, out tmpCanReturnProperty );
    if ( IsError( result ) == true )
    {
      return result;
    }

    canReturnProperty = ( tmpCanReturnProperty == 1 );
    return 0;
  }
  /// <summary>
  /// <para>プロパティ要求をインスタンス側に知らせる</para>
  /// <para>Notify the instance side of the property request</para>
  /// </summary>
  /// <param name="inProcessRef">
  /// <para>CreateThumbnailProcessで作成したハンドル : Handle created by CreateThumbnailProcess</para>
  /// </param>
  /// <param name="inThumbnailID">
  /// <para>対象サムネイルID : Target thumbnail ID</para>
  /// </param>
  internal static uint DppMWRequestProperty(IntPtr inProcessRef, ulong inThumbnailID)
  {
    return NativeMethods.DppMWRequestProperty(inProcessRef, inThumbnailID);
  }

  /// <summary>
  /// <para>プレビュー画像のサイズの事前読み込みの有効/無効設定 : Enable / disable setting of preload of preview image size</para>
  /// </summary>
  internal static uint DppMWEnablePreviewPreload(IntPtr inThumbnailHandle, bool inEnablePreviewPreload)
  {
    return NativeMethods.DppMWEnablePreviewPreload(inThumbnailHandle, inEnablePreviewPreload);
  }
  /// <summary>
  /// <para>[RAWガンマ変換関連] 現像状態のRAWガンマ情報を表示用RAWガンマ情報に変換する</para>
  /// <para>[RAW gamma conversion related] Convert RAW gamma information in development state to RAW gamma information for display</para>
  /// </summary>
  internal static uint DppMWConvertRawGammaInfoToDisplay(IntPtr inProcessHandle, ulong inThumbnailID, DppRawGammaInfo inDevelopGamma, out DppDispRawGammaInfo outDisplayGamma)
  {
    outDisplayGamma = new DppDispRawGammaInfo();
    IntPtr inDevelopGammaIntPtr = IntPtr.Zero;
    IntPtr outDisplayGammaIntPtr = IntPtr.Zero;
    try
    {
      inDevelopGammaIntPtr = Marshal.AllocHGlobal(10240);
      outDisplayGammaIntPtr = Marshal.AllocHGlobal(10240);

      Marshal.StructureToPtr(inDevelopGamma, inDevelopGammaIntPtr, true);

      uint result = NativeMethods.DppMWConvertRawGammaInfoToDisplay(inProcessHandle, inThumbnailID, inDevelopGammaIntPtr, outDisplayGammaIntPtr);
      if (IsError(result) == true)
      {
        return result;
      }

      outDisplayGamma = (DppDispRawGammaInfo)Marshal.PtrToStructure(outDisplayGammaIntPtr, typeof(DppDispRawGammaInfo));

    }
    finally
    {
      if (inDevelopGammaIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(inDevelopGammaIntPtr);
        inDevelopGammaIntPtr = IntPtr.Zero;
      }
      if (outDisplayGammaIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(outDisplayGammaIntPtr);
        outDisplayGammaIntPtr = IntPtr.Zero;
      }
    }
    return 0;
  }
  /// <summary>
  /// <para>[RAWガンマ変換関連] 表示用RAWガンマ情報を現像用RAWガンマ情報に変換する</para>
  /// <para>[RAW gamma conversion related] Convert RAW gamma information for display into RAW gamma information for development</para>
  /// </summary>
  internal static uint DppMWConvertRawGammaInfoToDevelop(IntPtr inProcessHandle, ulong inThumbnailID, DppRawGammaParam inChangedParam, double inModifiedValue, bool inIsLinkMid, ref DppDispRawGammaInfo ioDisplayGamma, out DppRawGammaInfo outDevelopGamma)
  {
    outDevelopGamma = new DppRawGammaInfo();
    IntPtr ioDisplayGammaIntPtr = IntPtr.Zero;
    IntPtr outDevelopGammaIntPtr = IntPtr.Zero;
    try
    {
      ioDisplayGammaIntPtr = Marshal.AllocHGlobal(10240);
      outDevelopGammaIntPtr = Marshal.AllocHGlobal(10240);

      Marshal.StructureToPtr(ioDisplayGamma, ioDisplayGammaIntPtr, true);

      uint result = NativeMethods.DppMWConvertRawGammaInfoToDevelop(inProcessHandle, inThumbnailID, inChangedParam, inModifiedValue, inIsLinkMid, ioDisplayGammaIntPtr, outDevelopGammaIntPtr);
      if (IsError(result) == true)
      {
        return result;
      }

      outDevelopGamma = (DppRawGammaInfo)Marshal.PtrToStructure(outDevelopGammaIntPtr, typeof(DppRawGammaInfo));
      ioDisplayGamma = (DppDispRawGammaInfo)Marshal.PtrToStructure(ioDisplayGammaIntPtr, typeof(DppDispRawGammaInfo));

    }
    finally
    {
      if (ioDisplayGammaIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(ioDisplayGammaIntPtr);
        ioDisplayGammaIntPtr = IntPtr.Zero;
      }
      if (outDevelopGammaIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(outDevelopGammaIntPtr);
        outDevelopGammaIntPtr = IntPtr.Zero;
      }
    }
    return 0;
  }

  /// <summary>
  /// <para>[RAWヒストグラム関連] RAWヒストグラムを計算する</para>
  /// <para>[RAW Histogram Related] Calculate RAW histogram</para>
  /// </summary>
  internal static uint DppMWCalculateRawHistogram(IntPtr inProcessHandle, ulong inThumbnailID, uint inHistogramWidth, double[] outHistogram)
  {
    IntPtr outHistogramIntPtr = IntPtr.Zero;
    try
    {
      outHistogramIntPtr = Marshal.AllocHGlobal(outHistogram.Length * sizeof(double));

      uint result = NativeMethods.DppMWCalculateRawHistogram(inProcessHandle, inThumbnailID, inHistogramWidth, outHistogramIntPtr);
      if (IsError(result) == true)
      {
        return result;
      }

      Marshal.Copy(outHistogramIntPtr, outHistogram, 0, outHistogram.Length);

    }
    finally
    {
      if (outHistogramIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(outHistogramIntPtr);
        outHistogramIntPtr = IntPtr.Zero;
      }
    }

    return 0;
  }

  /// <summary>
  /// <para>[YRGBヒストグラム関連] YRGBヒストグラムを計算する</para>
  /// <para>[YRGB histogram related] Calculate YRGB histogram</para>
  /// </summary>
  internal static uint DppMWCalculateYRGBHistogram(IntPtr inProcessHandle, ulong inThumbnailID, uint inHistogramWidth, uint inHistogramHeight, uint inIsModifiedHistogram, byte[] outHistogramY, byte[] outHistogramR, byte[] outHistogramG, byte[] outHistogramB)
  {
    IntPtr outHistogramYIntPtr = Marshal.AllocHGlobal( outHistogramY.Length );
    IntPtr outHistogramRIntPtr = Marshal.AllocHGlobal( outHistogramR.Length );
    IntPtr outHistogramGIntPtr = Marshal.AllocHGlobal( outHistogramG.Length );
    IntPtr outHistogramBIntPtr = Marshal.AllocHGlobal( outHistogramB.Length );

    try
    {
      uint result = NativeMethods.DppMWCalculateYRGBHistogram( inProcessHandle, inThumbnailID, inHistogramWidth, inHistogramHeight, inIsModifiedHistogram, outHistogramYIntPtr, outHistogramRIntPtr, outHistogramGIntPtr, outHistogramBIntPtr );
      if (IsError(result) == true)
      {
        return result;
      }

      Marshal.Copy( outHistogramYIntPtr, outHistogramY, 0, outHistogramY.Length );
      Marshal.Copy( outHistogramRIntPtr, outHistogramR, 0, outHistogramR.Length );
      Marshal.Copy( outHistogramGIntPtr, outHistogramG, 0, outHistogramG.Length );
      Marshal.Copy( outHistogramBIntPtr, outHistogramB, 0, outHistogramB.Length );

    }
    finally
    {
      Marshal.FreeHGlobal( outHistogramYIntPtr );
      Marshal.FreeHGlobal( outHistogramRIntPtr );
      Marshal.FreeHGlobal( outHistogramGIntPtr );
      Marshal.FreeHGlobal( outHistogramBIntPtr );
    }
    return 0;
  }
	/// <summary>
	/// <para>指定したフルビュー座標のRGB値を求める</para>
	/// <para>Find RGB value of specified full view coordinates</para>
	/// </summary>
	internal static uint DppMWGetFullviewRGB(IntPtr inProcessHandle, ulong inThumbnailID, DppPoint inFullviewImagePoint, out DppRGB dppRGB)
  {
    dppRGB = new DppRGB();
    IntPtr outRgbIntPtr = IntPtr.Zero;
    try
    {
      outRgbIntPtr = Marshal.AllocHGlobal(sizeof(int) * 8);

      uint result = NativeMethods.DppMWGetFullviewRGB(inProcessHandle, inThumbnailID, inFullviewImagePoint, outRgbIntPtr);
      if (IsError(result) == true)
      {
        return result;
      }
      dppRGB = (DppRGB)Marshal.PtrToStructure(outRgbIntPtr, typeof(DppRGB));

    }
    finally
    {
      if (outRgbIntPtr != IntPtr.Zero)
      {
        Marshal.FreeHGlobal(outRgbIntPtr);
        outRgbIntPtr = IntPtr.Zero;
      }
    }
    return 0;
  }
	/// <summary>
	/// <para>プレビュー画像を扱うプロセスを作成する</para>
	/// <para>Create a process that handles preview images</para>
	/// </summary>
	internal static uint DppMWCreatePreviewProcess(IntPtr inThumbnailHandle, ulong inID, DppObjectEventHandler inObjectEventHandler, IntPtr inProcessContext, out IntPtr outPreviewHandle)
	{
		return NativeMethods.DppMWCreatePreviewProcess(inThumbnailHandle, inID, inObjectEventHandler, inProcessContext, out outPreviewHandle);
	}
  /// <summary>
  /// <para>指定したハンドルが処理対象とするプロセスと同じプロセスを扱うプロセスを作成する</para>
  /// <para>Create a process that handles the same process as the process to be handled by the specified handle</para>
  /// </summary>
  internal static uint DppMWCopyPreviewProcess(IntPtr inParentPreviewHandle, DppObjectEventHandler inObjectEventHandler, IntPtr inProcessContext, out IntPtr outPreviewHandle)
  {
    return NativeMethods.DppMWCopyPreviewProcess(inParentPreviewHandle, inObjectEventHandler, inProcessContext ,out outPreviewHandle);
  }
  /// <summary>
  /// <para>プレビュー画像を扱うプロセスのビューサイズを指定する</para>
  /// <para>Specify the view size of the process that handles the preview image</para>
  /// </summary>
  internal static uint DppMWSetPreviewProcessType(IntPtr inPreviewHandle, DppPreviewProcessType inPreviewProcessType )
  {
    return NativeMethods.DppMWSetPreviewProcessType(inPreviewHandle, inPreviewProcessType);
  }
  /// <summary>
  /// <para>指定したプレビュー画像処理プロセスが保持しているプレビュー生成時の間引き画像のキャッシュの利用可否を切り替える</para>
  /// <para>Switches the availability of the cache of the image-subtracted image at preview generation held by the specified preview image processing process</para>
  /// </summary>
  internal static uint DppMWEnablePreviewImageCache(IntPtr inPreviewHandle, bool inEnableCache)
  {
    return NativeMethods.DppMWEnablePreviewImageCache(inPreviewHandle, inEnableCache);
  }
  /// <summary>
  /// <para>プレビュー画像の情報を取得し、次に取得するプレビュー画像を準備する</para>
  /// <para>Get information of preview image and prepare preview image to get next</para>
  /// </summary>
  internal static uint DppMWRequestPreviewSetup(IntPtr inPreviewHandle)
  {
    return NativeMethods.DppMWRequestPreviewSetup(inPreviewHandle);
  }
  /// <summary>
  /// <para>プレビュー ウィンドウ内の画素値計算(RGB、YRGB等)の要求時に連続して取得する必要があるデータの取得の指示する</para>
  /// <para>Instructs to get data that needs to be acquired continuously when requesting pixel value calculation (RGB, YRGB, etc.) in the preview window</para>
  /// </summary>
  internal static uint DppMWRequestAdditionalPreviewSetup(IntPtr inPreviewHandle, uint inParam)
  {
    return NativeMethods.DppMWRequestAdditionalPreviewSetup(inPreviewHandle, inParam);
  }
  /// <summary>
  /// <para>指定したプレビュー画像を扱うプロセスから作業対象とするサムネイル プロセスの情報を複製する</para>
  /// <para>Duplicate the thumbnail process information to be worked from the process handling the specified preview image</para>
  /// </summary>
  internal static uint DppMWPreviewProcessCopyThumbnailProcessInfo(IntPtr inPreviewHandle, out IntPtr outThumbnailHandle, out ulong outThumbnailID)
  {
    return NativeMethods.DppMWPreviewProcessCopyThumbnailProcessInfo(inPreviewHandle, out outThumbnailHandle, out outThumbnailID);
  }
    }
}
