/*
 * Declares what every table holder must provide: synchronous and coroutine-style load and reload,
 * an index existence check, unload, and a list of the files that were loaded. The async variants
 * return IEnumerator, so callers can run them as Unity coroutines, and they take a MonoBehaviour
 * and an AssetBundle alongside the file name. LoadFile records, for each loaded file, its full
 * source name, a short name and a last-update string.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace SynoVio.Table
{
    /// <summary>
    /// 共通部分.
    /// </summary>
    public abstract class CargoBase
    {
        /// <summary>
        /// As a struct, an element read from a List&lt;LoadFile&gt; is a copy, so changing one of
        /// its fields means storing the element back into the list.
        /// </summary>
        public struct LoadFile
        {
            public string _sourceFileName;     //!< ロードファイルのフル名.
            public string _fileName;           //!< ロードファイル名（ファイル更新に使用）.
            public string _lastUpdate;         //!< 最終更新日.
        }

        private List<LoadFile> _loadFiles = null;     //!< ロードしたファイル名（リロードに使います）.
        /// <summary>
        /// Holds 0 until a caller assigns TableIndex.
        /// </summary>
        private int _tableIndex = 0;        //!< ロードテーブルインデックス.
        /// <summary>
        /// The setter accepts any int without a range check; IsExistIndex is the declared way to
        /// test whether an index is present.
        /// </summary>
        public int TableIndex { set{ _tableIndex = value; } get{ return( _tableIndex );} }

        //--------------------------------------------------
        /// <summary>
        /// 指定のインデックスが存在しているか確認.
        /// </summary>
        /// <param name="index">インデックス番号</param>
        /// <returns>true:存在している / false:存在していない</returns>
        //--------------------------------------------------
        public abstract bool IsExistIndex( int index );
        //--------------------------------------------------
        /// <summary>
        /// エレメント情報のロード.
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ロードの成功・失敗</returns>
        //--------------------------------------------------
        public abstract bool Load(string fileName);
        //--------------------------------------------------
        /// <summary>
        /// 非同期エレメント情報のロード.
        /// bundleもしくはfileNameのどちらかを使用する。bundleが優先となる。
        /// </summary>
        /// <param name="bundle">bundle</param>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ロードの成功・失敗</returns>
        //--------------------------------------------------
        public abstract IEnumerator LoadAsync( MonoBehaviour behaviour , AssetBundle bundle , string fileName );
        //--------------------------------------------------
        /// <summary>
        /// エレメント情報のリロード.
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ロードの成功・失敗</returns>
        //--------------------------------------------------
        public abstract bool ReLoad(string fileName);
        //--------------------------------------------------
        /// <summary>
        /// 非同期エレメント情報のリロード.
        /// </summary>
        /// <param name="behaviour"></param>
        /// <param name="bundle"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        //--------------------------------------------------
        public abstract IEnumerator ReLoadAsync( MonoBehaviour behaviour , AssetBundle bundle , string fileName );
        //--------------------------------------------------
        /// <summary>
        /// テーブルの削除.
        /// </summary>
        //--------------------------------------------------
        public abstract void Unload();
        //--------------------------------------------------
        /// <summary>
        /// ロードファイル名を取得.
        /// </summary>
        /// <returns></returns>
        //--------------------------------------------------
        public abstract List<LoadFile> GetLoadFiles();

    }
}
