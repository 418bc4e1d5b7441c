/*
 * Defines an item record that fills its fields from a table row, a container whose source is
 * "items", and a Main that takes one container through load, printing each record and the files it
 * came from, reload from "items_update", and unload. Between reload and unload, a second container
 * is filled from an asset bundle by a coroutine. Every step except the bundle load works on the
 * same items instance, so the last count reflects Unload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SynoVio.Interface;
using SynoVio.Table;
using UnityEngine;

namespace SynoVio.Example
{
    /// <summary>
    /// One row of the item table, as a game defines it.
    /// </summary>
    public class Item : IContainer<DDataRow>
    {
        public int _index;
        public string _name;
        public float _price;
        public int[] _stats;

        /// <summary>
        /// Each read looks up a child tag by name. The tests expect a name longer than 32
        /// characters, or a stats list that does not hold exactly 3 values, to throw
        /// InvalidOperationException.
        /// </summary>
        public void DoField( DDataRow row )
        {
            row.GetData( out _index , "index" );
            row.GetStringData( out _name , 32 , "name" );
            row.GetData( out _price , "price" );
            row.GetArrayData( out _stats , 3 , "stats" );
        }
        public int getidx()
        {
            return _index;
        }
        public override string ToString()
        {
            return _index + " " + _name + " price " + _price + " stats " + string.Join( "," , _stats );
        }
    }

    /// <summary>
    /// The item table, read from Table/items.
    /// </summary>
    public class ItemContainer : ContainerBase<Item>
    {
        public override string SourceFileName
        {
            get{
                return "items";
            }
        }
    }

    public static class Program
    {
        public static void Main()
        {
            ItemContainer items = new ItemContainer();
            // A false result means nothing was loaded, so Main stops before printing.
            if( !ContainerBase<Item>.LoadContainer( items ) )
            {
                return;
            }
            Dictionary<int, object>.Enumerator it = items.GetEnumrator();
            while( it.MoveNext() )
            {
                Console.WriteLine( "item " + it.Current.Value );
            }
            foreach( CargoBase.LoadFile file in items.GetLoadFiles() )
            {
                Console.WriteLine( "loaded " + file._sourceFileName + " (" + file._fileName + ", " + file._lastUpdate + ")" );
            }

            items.ReLoad( "items_update" );
            Console.WriteLine( "reloaded " + items.Find( 1 ) );

            ItemContainer bundled = new ItemContainer();
            MonoBehaviour behaviour = new MonoBehaviour();
            AssetBundle bundle = AssetBundle.CreateFromFile( Path.Combine( AppContext.BaseDirectory , "Bundle" ) );
            // StartCoroutine here runs the routine to its end before it returns, so the count on
            // the next line already includes the bundle's records.
            behaviour.StartCoroutine( ContainerBase<Item>.LoadContainerAsync( behaviour , bundle , bundled ) );
            Console.WriteLine( "bundle items: " + bundled.Count() );

            // Unload drops both the records and the load-file list, so the count printed next is
            // 0.
            items.Unload();
            Console.WriteLine( "after unload: " + items.Count() );
        }
    }
}
