/*
 * Reads one XML table file into the parts that ContainerBase needs. LoadXml reads a TextAsset from
 * Resources, and LoadXmlAsync reads one from an AssetBundle. Both parse the text and walk the
 * root's direct children, keeping the text of file and lastupdate and building a DTable over the
 * colums and data nodes. SetMetaData then builds a DTable over the whole root, and if its Init
 * fails, UnloadXml drops the tables and nodes. ContainerBase then reads DataTable, DataNode,
 * FileName and LastUpdate and destroys the object.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

namespace SynoVio.Table
{
    public class DTableFile : ScriptableObject
    {
        /// <summary>
        /// These two texts come from the root's file and lastupdate children, and UnloadXml leaves
        /// them as they are.
        /// </summary>
        private string _fileName;
        private string _lastUpdate;
        private XmlNode _dataNode;
        private XmlNode _columNode;
        private XmlElement _mainElement;
        private DTable _dataTable;
        private DTable _columTable;
        private DTable _mainTable;

        /// <summary>
        /// The bundle is searched by the bare name; the Table/ prefix appears only in the error
        /// message. Failure is reported only through the log and by DataTable and DataNode staying
        /// null, which ContainerBase checks.
        /// </summary>
        public System.Collections.IEnumerator LoadXmlAsync(AssetBundle bundle, string strFileName)
        {
            String strFile = "Table/" + strFileName;
            AssetBundleRequest request = bundle.LoadAsync(strFileName, typeof(TextAsset));
            yield return request;
            TextAsset textAsset = request.asset as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("Xml File Load Fail - " + strFile);
                yield break;
            }
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, external DTDs and entities named in the file are not fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(new StringReader(textAsset.ToString()));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                yield break;
            }

            _mainElement = xmlDoc.DocumentElement;

            if (_mainElement == null)
            {
                yield break;
            }

            XmlNodeList lMainNode = _mainElement.ChildNodes;

            for (int i = 0; i < lMainNode.Count; i++)
            {
                XmlNode node = lMainNode[i];

                // Only direct children of the root are matched, by exact name. Other names are
                // skipped, and a repeated name overwrites the earlier value.
                switch (node.Name)
                {
                    case "file":
                        _fileName = node.InnerText;
                        break;
                    case "lastupdate":
                        _lastUpdate = node.InnerText;
                        break;
                    case "colums":
                        _columNode = node;

                        _columTable = ScriptableObject.CreateInstance<DTable>();
                        // The result of Init is not checked here; only the main table's Init in
                        // SetMetaData decides success.
                        _columTable.Init(_columNode);
                        break;
                    case "data":
                        _dataNode = node;

                        _dataTable = ScriptableObject.CreateInstance<DTable>();
                        _dataTable.Init(_dataNode);
                        break;
                }
            }

            // Runs after the walk, so a failure also clears the data and column parts already
            // built.
            if (!SetMetaData())
            {
                UnloadXml();
                yield return 0;
            }
        }
        public bool LoadXml(string strFileName)
        {
            String strFile = "Table/" + strFileName;
            // The path is relative to a Resources folder and is given without an extension.
            TextAsset textAsset = (TextAsset)Resources.Load(strFile, typeof(TextAsset));
            if (textAsset == null)
            {
                Debug.LogError("Xml File Load Fail - " + strFile);
                return false;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(new StringReader(textAsset.ToString()));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }

            _mainElement = xmlDoc.DocumentElement;

            // A document with no root element counts as a failure.
            if (_mainElement == null)
            {
                return false;
            }

            XmlNodeList lMainNode = _mainElement.ChildNodes;

            for (int i = 0; i < lMainNode.Count; i++)
            {
                XmlNode node = lMainNode[i];

                switch (node.Name)
                {
                    case "file":
                        _fileName = node.InnerText;
                        break;
                    case "lastupdate":
                        _lastUpdate = node.InnerText;
                        break;
                    case "colums":
                        _columNode = node;

                        _columTable = ScriptableObject.CreateInstance<DTable>();
                        _columTable.Init(_columNode);
                        break;
                    case "data":
                        _dataNode = node;

                        _dataTable = ScriptableObject.CreateInstance<DTable>();
                        _dataTable.Init(_dataNode);
                        break;
                }
            }

            // On failure the file counts as unreadable, and Load in ContainerBase logs an error
            // and returns false.
            if (!SetMetaData())
            {
                UnloadXml();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Destroys the DTables this object created and clears the node references, so DataTable,
        /// DataNode, ColumnNode and ColumTable read null afterwards.
        /// </summary>
        public void UnloadXml()
        {
			if(_mainTable != null)
			{
				UnityEngine.Object.Destroy(_mainTable);
                _mainTable = null;
			}
			if(_dataTable!=null)
			{
                UnityEngine.Object.Destroy(_dataTable);
                _dataTable = null;
            }
			if(_columTable!=null)
			{
                UnityEngine.Object.Destroy(_columTable);
                _columTable = null;
            }
            _dataNode = null;
            _columNode = null;
        }

        /// <summary>
        /// Its child nodes are the rows that ContainerBase turns into records.
        /// </summary>
        public XmlNode DataNode
        {
            get
            {
                return _dataNode;
            }
        }

        public XmlNode ColumnNode
        {
            get
            {
                return _columNode;
            }
        }

        public DTable DataTable
        {
            get
            {
                return _dataTable;
            }
        }

        public DTable ColumTable
        {
            get
            {
                return _columTable;
            }
        }

        /// <summary>
        /// Builds a DTable over the whole root element; its Init result is the only check on
        /// whether the file is usable.
        /// </summary>
        private bool SetMetaData()
        {
            _mainTable = ScriptableObject.CreateInstance<DTable>();
            if (!_mainTable.Init(_mainElement))
            {
                return false;
            }
            return true;
        }
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }
        public string LastUpdate
        {
            get
            {
                return _lastUpdate;
            }
        }
    }
}
