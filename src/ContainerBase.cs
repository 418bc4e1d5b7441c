/*
 * Holds a table of records keyed by an integer index, built from XML table files. Load and
 * LoadAsync read a file through a DTableFile. Each child of its data node becomes a DDataRow
 * through DTable.Fetch, and a new T fills itself from that row with DoField. The record is stored
 * under the key returned by getidx, and keys already present are skipped. ReLoad and ReLoadAsync
 * share ReLoadFile, which refills records whose key already exists instead of skipping them. Each
 * path records the file in _loadFiles and destroys its DTableFile once done.
 */
using System.Collections;
using System.Collections.Generic;
using SynoVio.Interface;
using UnityEngine;
using System;

namespace SynoVio.Table
{
    public class ContainerBase<T> : CargoBase where T : class, IContainer<DDataRow>, new()
    {
        /// <summary>
        /// Records keyed by getidx; every value is a T created by this class, stored as object, so
        /// callers cast it back.
        /// </summary>
        protected Dictionary<int, object> _dicItem;
        /// <summary>
        /// Load and LoadAsync append an entry on each call, while ReLoadFile replaces the entry
        /// with the same source name.
        /// </summary>
        protected List<LoadFile >    _loadFiles;
        public ContainerBase()
        {
            _dicItem = new Dictionary<int, object>();
            _loadFiles = new List<LoadFile>();
        }
        ~ContainerBase()
        {
        }
        /// <summary>
        /// Overriding classes supply the file name that LoadContainer and LoadContainerAsync pass
        /// to Load and LoadAsync.
        /// </summary>
        public virtual string SourceFileName
        {
            get{
                return "";
            }
        }
        public override List<LoadFile> GetLoadFiles()
        {
            return _loadFiles;
        }
        /// <summary>
        /// Same lookup as Find, but also reports whether the key exists; a missing key gives false
        /// and a null value.
        /// </summary>
        public bool Get(int index,out object value)
        {
            if (_dicItem.ContainsKey(index))
            {
                value = _dicItem[index];
                return true;
            }
            value = null;
            return false;
        }
        /// <summary>
        /// Returns the stored record, or null when the key is absent; the caller casts the result
        /// to T.
        /// </summary>
        public object Find(int index)
        {
            if (_dicItem.ContainsKey(index))
            {
                return _dicItem[index];
            }
            return null;
        }
        public int Count()
        {
            return _dicItem.Count;
        }
        public override bool IsExistIndex(int index)
        {
            if (_dicItem.ContainsKey(index))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Coroutine run on behaviour: it waits for the bundle read and then fills records as Load
        /// does. If the read failed, DataTable and DataNode are null, so it logs "no Data" and adds
        /// no LoadFile entry.
        /// </summary>
        public override IEnumerator LoadAsync(MonoBehaviour behaviour, AssetBundle bundle, string fileName)
        {
            DTableFile file = ScriptableObject.CreateInstance<DTableFile>();
            yield return behaviour.StartCoroutine(file.LoadXmlAsync(bundle, fileName));
            DTable table = file.DataTable;
            System.Xml.XmlNode node = file.DataNode;
            if (table == null || node == null)
            {
                Debug.LogError("no Data");
                UnityEngine.Object.Destroy(file);
            }
            else
            {
                System.Xml.XmlNodeList lNode = node.ChildNodes;

                for (int i = 0; i < lNode.Count; i++)
                {
                    // Each child of the data node becomes one record; Fetch throws if the row
                    // cannot be set up.
                    DDataRow row = table.Fetch(lNode[i]);
                    T op = new T();
                    op.DoField(row);
                    // The row is released only after DoField has read it.
                    row.Release();

                    // The first row wins: rows with indexes 5, 7, 5 leave two records, and the
                    // second 5 is dropped.
                    if (!_dicItem.ContainsKey(op.getidx()))
                    {
                        _dicItem[op.getidx()] = op;
                    }
                }
                var fi = new LoadFile();
                fi._sourceFileName = fileName;
                fi._fileName = file.FileName;
                fi._lastUpdate = file.LastUpdate;
                _loadFiles.Add(fi);
                UnityEngine.Object.Destroy(file);
                file = null;
            }
        }
   
        /// <summary>
        /// Synchronous form that reads from Resources. It returns false when the XML cannot be read
        /// or has no data, adding nothing. It returns true after this file's records are added.
        /// </summary>
        public override bool Load(string fileName)
        {
            DTableFile file = ScriptableObject.CreateInstance<DTableFile>();
            if (!file.LoadXml(fileName))
            {
                Debug.LogError("DContainerBase Load xml file error!!");
                UnityEngine.Object.Destroy(file);
                return false;
            }
            DTable table = file.DataTable;
            System.Xml.XmlNode node = file.DataNode;
            if (table == null || node == null)
            {
                Debug.LogError("no Data");
                UnityEngine.Object.Destroy(file);
                return false;
            }
            System.Xml.XmlNodeList lNode = node.ChildNodes;

            for (int i = 0; i < lNode.Count; i++)
            {
                DDataRow row = table.Fetch(lNode[i]);
                T op = new T();
                op.DoField(row);
                row.Release();


                if (!_dicItem.ContainsKey(op.getidx()))
                {
                    _dicItem[op.getidx()] = op;
                }
            }
            {
                // This entry is appended even if the same source name is already listed, so
                // loading one file twice leaves two entries.
                LoadFile fi = new LoadFile();
                fi._sourceFileName = fileName;
                fi._fileName = file.FileName;
                fi._lastUpdate = file.LastUpdate;
                _loadFiles.Add(fi);
            }
            UnityEngine.Object.Destroy(file);
            file = null;
            return true;
        }
        /// <summary>
        /// The result of ReLoadFile is ignored, so a failed read shows only as a logged error.
        /// </summary>
        public override IEnumerator ReLoadAsync(MonoBehaviour behaviour, AssetBundle bundle, string fileName)
        {
            DTableFile file = ScriptableObject.CreateInstance<DTableFile>();
            yield return behaviour.StartCoroutine(file.LoadXmlAsync(bundle, fileName));
            ReLoadFile(file, fileName);
        }
        /// <summary>
        /// Returns false if the file cannot be read, otherwise whatever ReLoadFile returns.
        /// </summary>
        public override bool ReLoad(string fileName)
        {
            DTableFile file = ScriptableObject.CreateInstance<DTableFile>();
            if (!file.LoadXml(fileName))
            {
                Debug.LogError("DContainerBase Load xml file error!!");
                UnityEngine.Object.Destroy(file);
                return false;
            }
            return ReLoadFile(file, fileName);
        }
        /// <summary>
        /// Merges a loaded file into the records for ReLoad and ReLoadAsync.
        /// </summary>
        private bool ReLoadFile(DTableFile file, string fileName)
        {
            DTable table = file.DataTable;
            System.Xml.XmlNode node = file.DataNode;
            if (table == null || node == null)
            {
                Debug.LogError("no Data");
                UnityEngine.Object.Destroy(file);
                return false;
            }

            System.Xml.XmlNodeList lNode = node.ChildNodes;

            for (int i = 0; i < lNode.Count; i++)
            {
                DDataRow row = table.Fetch(lNode[i]);
                T op = new T();
                op.DoField(row);
                // Unlike Load, an existing record with this index is refilled in place by DoField,
                // so the object callers already hold is the one updated and the new op is dropped.
                int idx = op.getidx();
                if (!_dicItem.ContainsKey(idx))
                {
                    _dicItem[idx] = op;
                }
                else
                {
                    T op2 = (T)_dicItem[idx];
                    op2.DoField(row);
                }
                // Released after both branches, because either branch reads the row.
                row.Release();
            }

            {
                bool bFind = false;
                // Keeps one LoadFile per source name: a match gets the new file name and
                // last-update text, otherwise a new entry is appended.
                for (int i = 0; i < _loadFiles.Count; i++)
                {
                    if(_loadFiles[i]._sourceFileName == fileName)
                    {
                        LoadFile fi = new LoadFile();
                        fi._sourceFileName = fileName;
                        fi._fileName = file.FileName;
                        fi._lastUpdate = file.LastUpdate;
                        _loadFiles[i] = fi;
                        bFind = true;
                        break;
                    }
                }
                if (!bFind)
                {
                    LoadFile fi = new LoadFile();
                    fi._sourceFileName = fileName;
                    fi._fileName = file.FileName;
                    fi._lastUpdate = file.LastUpdate;
                    _loadFiles.Add(fi);
                }
            }
            UnityEngine.Object.Destroy(file);
            file = null;
            return true;
        }
        /// <summary>
        /// Empties both the records and the file list; objects already handed out remain with their
        /// holders.
        /// </summary>
        public override void Unload()
        {
            _loadFiles.Clear();
        	_dicItem.Clear();
        }

        /// <summary>
        /// Returns false for a null container, otherwise the result of loading the file named by
        /// its SourceFileName.
        /// </summary>
        public static bool LoadContainer(ContainerBase<T> container)
        {
            if (container == null)
            {
                return false;
            }
            return container.Load(container.SourceFileName);
        }
        /// <summary>
        /// Coroutine form; a null container is logged and the coroutine ends at once.
        /// </summary>
        public static IEnumerator LoadContainerAsync(MonoBehaviour behaviour,AssetBundle bundle,ContainerBase<T> container)
        {
            if (container == null)
            {
                Debug.LogError("DContainerBase - LoadContainer - container is null");
            }
            else
            {
                yield return behaviour.StartCoroutine(container.LoadAsync(behaviour,bundle,container.SourceFileName));                
            }
        }

        /// <summary>
        /// The enumerator runs over the live dictionary, so adding or removing records while
        /// enumerating invalidates it, as with any Dictionary enumerator.
        /// </summary>
        public Dictionary<int, object>.Enumerator GetEnumrator()
        {
            return _dicItem.GetEnumerator();
        }
    }
}
