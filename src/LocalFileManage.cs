/*
 * Reads, writes, checks and deletes files under the app's persistent data folder, resolving each
 * name as that folder plus "/" plus an optional sub-path and the name. Loads run in one of two
 * ways: on the calling thread, where they return bytes or call an onLoadEndCb, or on a new thread
 * through LoadThread, which calls onLoadAsyncEndCb from that thread. Writes create the target
 * folder first and then report through onWriteEndCb. A missing file is reported as failure with
 * null data rather than as an exception.
 */
using UnityEngine;
using System.IO;
using System.Threading;

public class LocalFileManage : Singleton<LocalFileManage> {
	/// <summary>
	/// Each instance starts its own thread in the constructor and keeps no handle to it, so the
	/// stored callback runs on that worker thread rather than on Unity's main thread.
	/// </summary>
	private class LoadThread {
		private string _path;
		private string _name;
		private object _obj;
		private object _waitSsync;
		private LocalFileManage.onLoadAsyncEndCb _endFunc;

		public LoadThread( string path, string name, object obj, object wait_async, onLoadAsyncEndCb onEndCbFunc ){
			_path = path;
			_name = name;
			_obj = obj;
			_waitSsync = wait_async;
			_endFunc = onEndCbFunc;

			Thread thd = new Thread (new ThreadStart(loadAsync));
			thd.Start ();
		}

		void loadAsync(){
			byte[] loadingData	= null;
			bool isSuccess = false;
			// _path already carries the trailing slash added by requestLoadAsync; a missing file
			// yields isSuccess false with null data.
			if (File.Exists( _path+_name )) {
				loadingData = File.ReadAllBytes( _path+_name );
				isSuccess = true;
			}

			if (_endFunc != null) {
				_endFunc (isSuccess, _name, loadingData, _obj, _waitSsync);
			}
		}
	}

	string path	= UnityEngine.Application.persistentDataPath;
	public string Path { get { return path; } }

	// delegate
	public delegate void onLoadEndCb(bool isSuccess, string name, byte[] loadingData);
	public delegate void onLoadAsyncEndCb(bool isSuccess, string name, byte[] loadingData, object obj, object wait_async);
	public delegate void onWriteEndCb(bool isSuccess, string name);
	
	public LocalFileManage(){
	}

	public void setup(MonoBehaviour belong){
	}

	public bool isFile(string name){
		return File.Exists(path+"/"+name);
	}

	/// <summary>
	/// add_path is joined directly to name, so it must end with a separator: add_path "img/" and
	/// name "a.png" check persistentDataPath/img/a.png.
	/// </summary>
	public bool isFile(string add_path, string name){
		return File.Exists(path+"/"+add_path+name);
	}

	public bool isDirectory(string name){
		return Directory.Exists(path+"/"+name);
	}

	// 読み込み
	public void requestLoad( string name, LocalFileManage.onLoadEndCb onEndCbFunc ){
		load( name, onEndCbFunc );
	}

	/// <summary>
	/// The image and sound loaders share the byte-returning load, which returns null when the file
	/// is absent.
	/// </summary>
	public byte[] requestLoadImage( string add_path, string name ){
		return load( add_path+name );
	}

	public byte[] requestLoadSound( string add_path, string name ){
		return load( add_path+name );
	}

	/// <summary>
	/// Returns at once without waiting. obj and wait_async are not used here and are handed back
	/// unchanged to the callback so the caller can match the result to its request.
	/// </summary>
	public void requestLoadAsync(string add_path, string name, object obj, object wait_async, onLoadAsyncEndCb onEndCbFunc ){
		new LoadThread(path+"/"+add_path, name, obj, wait_async, onEndCbFunc); 
	}

	void load(string name, LocalFileManage.onLoadEndCb onEndCbFunc){
		bool isSuccess = false;
		byte[]  loadingData = null;

		if(isFile(name)){
			loadingData	= File.ReadAllBytes( path + "/" + name );
			isSuccess	= true;
		}

		if( onEndCbFunc != null ){
			onEndCbFunc( isSuccess, name, loadingData );
		}
	}

	byte[] load(string name){
		byte[]  loadingData = null;

		if(isFile(name)){
			loadingData	= File.ReadAllBytes( path + "/" + name );
		}

		return loadingData;
	}

	// 書き込み
	public void requestWrite (string name, byte [] data, LocalFileManage.onWriteEndCb onEndCbFunc)
	{
		write(string.Empty, name, data, onEndCbFunc);
	}

	public void requestWrite (string add_path, string name, byte [] data, LocalFileManage.onWriteEndCb onEndCbFunc)
	{
		write(add_path, name, data, onEndCbFunc);
	}

	public void requestWriteStringToByte( string name, string str, onWriteEndCb onEndCbFunc ){
		write (string.Empty, name, Common.ChangeStringToByteUTF8 (str), onEndCbFunc);
	}

	/// <summary>
	/// Creates the folder before writing, since WriteAllBytes does not create missing folders. The
	/// callback only runs if the write did not throw, so it always receives true.
	/// </summary>
	void write (string add_path, string name, byte [] data,  LocalFileManage.onWriteEndCb onEndCbFunc)
	{
		if (!Directory.Exists (path + "/" + add_path)) {
			Directory.CreateDirectory (path + "/" + add_path);
		}

		File.WriteAllBytes (path + "/" + add_path + name, data);
		if( onEndCbFunc != null ){
			onEndCbFunc( true, name );
		}
	}

	// debug
	public void showFolderList( string folder_name ){
		DirectoryInfo Folder = new DirectoryInfo( path+"/"+folder_name );
		DebugLogger.Log( "{"+Folder.FullName+"}\r\n" );
		foreach( DirectoryInfo item in Folder.GetDirectories() ){
			DebugLogger.Log( "["+item.FullName+"]\r\n" );
		}
		foreach( FileInfo item in Folder.GetFiles() ){
			DebugLogger.Log( item.FullName+"\r\n" );
		}
	}

	/// <summary>
	/// Deletes only the files directly inside the folder, leaving subfolders and the folder itself
	/// in place; a missing folder does nothing.
	/// </summary>
	public void deleteFolderAll( string folder_name ){
		if( isDirectory( folder_name ) ){
			DirectoryInfo Folder = new DirectoryInfo( path+"/"+folder_name );

			foreach( FileInfo item in Folder.GetFiles() ){
				File.Delete( item.FullName );
			}
		}
	}

	public void deleteFile( string file_name ){
		if( isFile( file_name ) ){
			File.Delete( path+"/"+file_name );
		}
	}
};
