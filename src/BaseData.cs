/*
 * Reads table cells out of one XML element: Init stores the element, and each getter looks up a
 * named child under it, trims its inner text and hands it back. Init must succeed before any
 * getter runs, since every getter reads through _mainNode. The public getters check each string
 * against a caller's length limit and let an array have fewer entries than requested. The
 * protected ones, used by DDataRow, skip length checks and demand an exact entry count. Every
 * failure inside a getter, such as a missing tag, a wrongly named child, or too many or too long
 * entries, surfaces as InvalidOperationException rather than a return value.
 */
using System;
using UnityEngine;
using System.Xml;

namespace SynoVio.Table
{
    /// <summary>
    /// OBJセル構造共通.
    /// </summary>
    public class BaseData : ScriptableObject
    {
        /// <summary>
        /// Set by Init and shared by all getters; stays null until Init receives a non-null node.
        /// </summary>
        protected XmlNode _mainNode = null;     //!< 読み込みデータノード.

        //--------------------------------------------------
        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="node">読み込みデータノード</param>
        /// <returns>ture:成功 / false:失敗</returns>
        //--------------------------------------------------
        public bool Init( XmlNode node )
        {
            // A null node leaves any earlier _mainNode unchanged and reports failure.
            if( node == null )
            {
                return(false);
            }
            // The node is stored before the child check, so a childless node is still kept even
            // though Init returns false.
            _mainNode = node;
            if( !_mainNode.HasChildNodes )
            {
                return(false);
            }
            return( true );
        }
        //--------------------------------------------------
        /// <summary>
        /// 破棄.
        /// </summary>
        //--------------------------------------------------
        public void Release()
        {
            //Destroy that was used in OBJ cell data acquisition.
            Destroy(this);
        }
        //--------------------------------------------------
        /// <summary>
        /// 文字列の取得.
        /// </summary>
        /// <param name="strDest">String to acquire</param>
        /// <param name="destSize">取得（大きさ）</param>
        /// <param name="name">タグ名</param>
        //--------------------------------------------------
        public void GetStringData( out string strDest , int destSize , string name )
        {
            // The XmlNode indexer returns the first child element with this name, or null when
            // none exists.
            XmlNode node = _mainNode[name];
            if( node == null )
            {
                throw new System.InvalidOperationException();
            }
            strDest = node.InnerText.Trim();
            // Length is measured after trimming: with destSize 4, the text " abcd " passes as
            // "abcd" while "abcde" throws.
            if( strDest.Length > destSize)
            {
                throw new System.InvalidOperationException();
            }
        }
        //--------------------------------------------------
        /// <summary>
        /// 配列文字列の取得.
        /// (xmlノードの中に、各value[x]でタグを分けて作成されている前提)
        /// </summary>
        /// <param name="strDest">String to acquire</param>
        /// <param name="destSize">取得（大きさ）</param>
        /// <param name="arraySize">配列数</param>
        /// <param name="name">タグ名</param>
        //--------------------------------------------------
        public void GetArrayStringData( out string[] strDest , int destSize , int arraySize , string name )
        {
            //Each xml node is processed.
            XmlNode node = _mainNode[name];
            if( node == null )
            {
                throw new System.InvalidOperationException();
            }
            if( !node.HasChildNodes )
            {
                throw new System.InvalidOperationException();
            }
            XmlNodeList nodeList = node.ChildNodes;
            // Fewer children than arraySize is allowed, but the array is still sized arraySize, so
            // with arraySize 5 and three value tags, slots 3 and 4 stay null.
            if( nodeList.Count > arraySize )
            {
                throw new System.InvalidOperationException();
            }
            strDest = new string[arraySize];
            for ( int nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++ )
            {
                // Every child's name must contain "value" somewhere, as value0 or value1 do; a
                // comment node or any other-named child makes the whole read throw.
                XmlNode tagNode = nodeList[nodeIndex];
                //There is a tag that is called"value".
                if( !tagNode.Name.Contains("value") )
                {
                    throw new System.InvalidOperationException();
                }
                //Acquisition string
                strDest[nodeIndex] = tagNode.InnerText.Trim();
                // Each entry is held to the same destSize limit, measured after trimming.
                if( strDest[nodeIndex].Length > destSize)
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
        //--------------------------------------------------
        /// <summary>
        /// 文字列の取得.(tagの大きさは見ない).
        /// </summary>
        /// <param name="strDest">String to acquire</param>
        /// <param name="name">タグ名</param>
        //--------------------------------------------------
        protected void _GetData( out string strDest , string name )
        {
            // Same lookup as GetStringData but with no length limit; DDataRow parses the trimmed
            // text this returns.
            XmlNode node = _mainNode[name];
            if( node == null )
            {
                throw new InvalidOperationException();
            }
            strDest = node.InnerText.Trim();
        }
        //--------------------------------------------------
        /// <summary>
        /// 文字列の取得.(tagの大きさは見ない).
        /// </summary>
        /// <param name="strDest">String to acquire</param>
        /// <param name="name">タグ名</param>
        //--------------------------------------------------
        protected void _GetArrayData( string[] strDest , int arraySize , string name )
        {
            // The caller supplies strDest already allocated and it is filled in place, so its
            // length must be at least arraySize for the loop below to stay in range.
            XmlNode node = _mainNode[name];
            if( node == null )
            {
                throw new InvalidOperationException();
            }
            if( !node.HasChildNodes )
            {
                throw new InvalidOperationException();
            }
            XmlNodeList nodeList = node.ChildNodes;
            // Unlike GetArrayStringData the count must match exactly, so arraySize 0 can never
            // pass, because a childless node has already thrown above.
            if( nodeList.Count != arraySize )
            {
                throw new InvalidOperationException();
            }
            for ( int nodeIndex = 0; nodeIndex < nodeList.Count; nodeIndex++ )
            {
                XmlNode tagNode = nodeList[nodeIndex];
                //There is a tag that is called"value".
                if( !tagNode.Name.Contains("value") )
                {
                    throw new InvalidOperationException();
                }
                //Acquisition string
                strDest[nodeIndex] = tagNode.InnerText.Trim();
            }
        }
    }
}
