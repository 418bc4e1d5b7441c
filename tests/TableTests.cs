/*
 * xUnit tests that write small XML tables to disk under the program's base directory, load them
 * through the Rec and Recs types, and check lookups, enumeration, reload merges, failure cases,
 * unloading and single-row parsing. Row and Doc build the XML text. Write, Table and Bundle put it
 * in a folder and return what the loaders are given. Files stay on disk between tests, and each
 * test uses its own file name, so no test reads another test's table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using SynoVio.Interface;
using SynoVio.Table;
using UnityEngine;
using Xunit;

namespace SynoVio.Table.Tests
{
    public class Rec : IContainer<DDataRow>
    {
        public int Index;
        public string Name;
        public float Val;
        public int[] Arr;

        public void DoField( DDataRow row )
        {
            row.GetData( out Index , "index" );
            row.GetStringData( out Name , 8 , "name" );
            row.GetData( out Val , "val" );
            row.GetArrayData( out Arr , 2 , "arr" );
        }
        public int getidx()
        {
            return Index;
        }
    }

    /// <summary>
    /// The source name is passed in, so each test binds its container to its own file.
    /// </summary>
    public class Recs : ContainerBase<Rec>
    {
        private string _source;
        public Recs( string source )
        {
            _source = source;
        }
        public override string SourceFileName
        {
            get{
                return _source;
            }
        }
    }

    public class TableTests
    {
        /// <summary>
        /// For example, Row(3, "x") gives index 3, name x, val 1.5 and arr values 3 and 6, so every
        /// array read with size 2 fits.
        /// </summary>
        static string Row( int index , string name , string val = "1.5" )
        {
            return "<row><index>" + index + "</index><name>" + name + "</name><val>" + val + "</val><arr><value0>"
                + index + "</value0><value1>" + index * 2 + "</value1></arr></row>";
        }
        /// <summary>
        /// The lastupdate text comes back as the load file's _lastUpdate, which is how the reload
        /// tests tell the first read from the second.
        /// </summary>
        static string Doc( string rows , string update = "u1" )
        {
            return "<table><file>f</file><lastupdate>" + update + "</lastupdate><colums><index>int</index></colums><data>"
                + rows + "</data></table>";
        }
        /// <summary>
        /// Only the bare name is returned: TextAsset.Read matches name.* in the folder, so the .xml
        /// extension is never passed to a load.
        /// </summary>
        static string Write( string folder , string name , string xml )
        {
            string dir = Path.Combine( AppContext.BaseDirectory , folder );
            Directory.CreateDirectory( dir );
            File.WriteAllText( Path.Combine( dir , name + ".xml" ) , xml );
            return name;
        }
        static string Table( string name , string xml )
        {
            return Write( "Resources/Table" , name , xml );
        }
        /// <summary>
        /// The bundle is the folder itself, so a LoadAsync for a name finds folder/name.xml.
        /// </summary>
        static AssetBundle Bundle( string folder , string name , string xml )
        {
            Write( folder , name , xml );
            return AssetBundle.CreateFromFile( Path.Combine( AppContext.BaseDirectory , folder ) );
        }

        [Fact]
        public void LoadReadsRowsAndKeepsTheFirstRecordOfAnIndex()
        {
            // Table numbers use dot decimals, which a comma-decimal culture must not change.
            CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
            // Fetch reads one row element directly, without a table file. This checks float array
            // parsing while the current culture uses a comma as the decimal separator.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( "<row><arr><value0>0.5</value0></arr></row>" );
            float[] floats;
            ScriptableObject.CreateInstance<DTable>().Fetch( doc.DocumentElement ).GetArrayData( out floats , 1 , "arr" );
            Assert.Equal( 0.5f , floats[0] );

            // Index 1 appears twice, and the later "dup" row must not replace "one". That is why
            // the count below is 2, not 3.
            Recs recs = new Recs( Table( "load" , Doc( Row( 1 , "one" , "2.5" ) + Row( 2 , "two" ) + Row( 1 , "dup" ) ) ) );
            Assert.True( ContainerBase<Rec>.LoadContainer( recs ) );

            Rec one = (Rec)recs.Find( 1 );
            Assert.Equal( "one" , one.Name );
            Assert.Equal( 2.5f , one.Val );
            Assert.Equal( new[] { 1 , 2 } , one.Arr );
            Assert.Equal( new[] { 2 , 4 } , ((Rec)recs.Find( 2 )).Arr );
            Assert.Equal( 2 , recs.Count() );
            Assert.True( recs.IsExistIndex( 2 ) );
            Assert.False( recs.IsExistIndex( 3 ) );
            Assert.Null( recs.Find( 3 ) );
            List<int> keys = new List<int>();
            // The keys are expected in the order the rows were read, and each value must be the
            // same object that Find returns.
            Dictionary<int, object>.Enumerator it = recs.GetEnumrator();
            while( it.MoveNext() )
            {
                Assert.Same( recs.Find( it.Current.Key ) , it.Current.Value );
                keys.Add( it.Current.Key );
            }
            Assert.Equal( new[] { 1 , 2 } , keys );
        }

        [Fact]
        public void GetHandsBackTheRecordOfAnIndex()
        {
            Recs recs = new Recs( Table( "get" , Doc( Row( 1 , "one" ) ) ) );
            // Load is called with the name directly, not through LoadContainer.
            Assert.True( recs.Load( "get" ) );

            object value;
            Assert.True( recs.Get( 1 , out value ) );
            Assert.Same( recs.Find( 1 ) , value );
            // For a missing index, Get returns false and sets the out value to null.
            Assert.False( recs.Get( 2 , out value ) );
            Assert.Null( value );
        }

        [Fact]
        public void LoadAsyncReadsATableFromABundle()
        {
            AssetBundle bundle = Bundle( "bundle-load" , "items" , Doc( Row( 5 , "five" ) ) );
            Recs recs = new Recs( "items" );
            MonoBehaviour behaviour = new MonoBehaviour();
            // The coroutine has finished when StartCoroutine returns, so the records can be
            // checked at once. Exactly one load-file entry is expected, named after the source.
            behaviour.StartCoroutine( ContainerBase<Rec>.LoadContainerAsync( behaviour , bundle , recs ) );

            Assert.Equal( "five" , ((Rec)recs.Find( 5 )).Name );
            Assert.Equal( "items" , Assert.Single( recs.GetLoadFiles() )._sourceFileName );
        }

        /// <summary>
        /// Loads a record, has reload merge a changed table given as text, and checks the merge.
        /// </summary>
        static void AssertReloadMerges( string name , Action<Recs, string> reload )
        {
            Recs recs = new Recs( Table( name , Doc( Row( 1 , "old" ) ) ) );
            Assert.True( recs.Load( name ) );
            Rec old = (Rec)recs.Find( 1 );

            // The new table changes row 1's name and value, adds row 2 and carries the update mark
            // u2.
            reload( recs , Doc( Row( 1 , "new" , "9" ) + Row( 2 , "added" ) , "u2" ) );

            // The record object is the same one as before the reload, so the merge refreshes it in
            // place. A single load-file entry with u2 means the reload replaced the entry rather
            // than adding one.
            Assert.Same( old , recs.Find( 1 ) );
            Assert.Equal( "new" , old.Name );
            Assert.Equal( 9f , old.Val );
            Assert.Equal( "added" , ((Rec)recs.Find( 2 )).Name );
            Assert.Equal( "u2" , Assert.Single( recs.GetLoadFiles() )._lastUpdate );
        }

        [Fact]
        public void ReLoadRefreshesRecordsInPlace()
        {
            // The same file name is written over with the changed table before ReLoad reads it.
            AssertReloadMerges( "reload" , ( recs , xml ) => Assert.True( recs.ReLoad( Table( "reload" , xml ) ) ) );
        }

        [Fact]
        public void ReLoadAsyncRefreshesRecordsFromABundle()
        {
            AssertReloadMerges( "reload-async" , ( recs , xml ) =>
            {
                // The bundle folder holds the changed table under the source name, which
                // ReLoadAsync is given.
                AssetBundle bundle = Bundle( "bundle-reload" , "reload-async" , xml );
                MonoBehaviour behaviour = new MonoBehaviour();
                behaviour.StartCoroutine( recs.ReLoadAsync( behaviour , bundle , "reload-async" ) );
            } );
        }

        [Fact]
        public void LoadFailsOnAMissingTableMalformedXmlOrNoData()
        {
            Recs recs = new Recs( "none" );
            Assert.False( recs.Load( "no-such-table" ) );
            // Unparsable XML and a table without data both make Load return false.
            Assert.False( recs.Load( Table( "malformed" , "<table><data>" ) ) );
            Assert.False( recs.Load( Table( "nodata" , "<table><file>f</file></table>" ) ) );
            // The empty row has no index tag. Its read throws, and Load lets the exception through
            // instead of returning false. None of the failures leaves a load-file entry behind.
            Assert.Throws<InvalidOperationException>( () => recs.Load( Table( "emptyrow" , Doc( "<row/>" ) ) ) );
            Assert.Empty( recs.GetLoadFiles() );
        }

        [Fact]
        public void UnloadClearsRecordsAndLoadFiles()
        {
            Recs recs = new Recs( Table( "unload" , Doc( Row( 1 , "one" ) ) ) );
            Assert.True( recs.Load( "unload" ) );
            recs.Unload();

            Assert.Equal( 0 , recs.Count() );
            Assert.Null( recs.Find( 1 ) );
            Assert.Empty( recs.GetLoadFiles() );
        }

        [Fact]
        public void UnloadXmlClearsTheTables()
        {
            // The table file is loaded on its own, without a container.
            DTableFile file = ScriptableObject.CreateInstance<DTableFile>();
            Assert.True( file.LoadXml( Table( "unloadxml" , Doc( Row( 1 , "one" ) ) ) ) );
            Assert.NotNull( file.ColumTable );
            file.UnloadXml();

            Assert.Null( file.ColumTable );
            Assert.Null( file.DataTable );
        }

        [Fact]
        public void RowReadsThrowOnMissingTagLongStringOrWrongArraySize()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( Row( 1 , "longname" ) );
            DDataRow row = ScriptableObject.CreateInstance<DTable>().Fetch( doc.DocumentElement );

            Assert.Throws<InvalidOperationException>( () => row.GetData( out int _ , "missing" ) );
            Assert.Throws<InvalidOperationException>( () => row.GetStringData( out string _ , 7 , "name" ) );
            Assert.Throws<InvalidOperationException>( () => row.GetArrayData( out int[] _ , 3 , "arr" ) );
            Assert.Throws<InvalidOperationException>( () => row.GetArrayData( out float[] _ , 1 , "arr" ) );
        }

        [Fact]
        public void GetNodeFindsANestedNode()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( Doc( Row( 7 , "seven" ) ) );

            DTable table = ScriptableObject.CreateInstance<DTable>();
            // GetNode searches below the document element, so it reaches the name tag inside data
            // and row. A tag that does not exist gives null.
            Assert.Equal( "seven" , table.GetNode( doc.DocumentElement , "name" ).InnerText );
            Assert.Null( table.GetNode( doc.DocumentElement , "nothing" ) );
        }
    }
}
