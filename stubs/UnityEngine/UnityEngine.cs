// Stand-in for the Unity engine, not the engine itself: only the members that SynoVio.Table calls,
// plus AssetBundle.CreateFromFile for opening a bundle, so that the library runs on this machine.
// Resources and asset bundles are read from folders on disk; coroutines run to their end at once.
using System;
using System.Collections;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Base of the engine's objects.
    /// </summary>
    public class Object
    {
        //--------------------------------------------------
        /// <summary>
        /// 破棄. Nothing is held for an object here, so nothing is done.
        /// </summary>
        //--------------------------------------------------
        public static void Destroy( Object obj )
        {
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public class TextAsset : Object
    {
        private string _text;

        public TextAsset( string text )
        {
            _text = text;
        }
        public override string ToString()
        {
            return _text;
        }
        //--------------------------------------------------
        /// <summary>
        /// Reads the file folder/name.(any extension).
        /// </summary>
        /// <returns>the file's text, or null when there is none</returns>
        //--------------------------------------------------
        internal static TextAsset Read( string folder , string name )
        {
            string dir = Path.GetDirectoryName( Path.Combine( folder , name ) );
            if( !Directory.Exists( dir ) )
            {
                return null;
            }
            string[] files = Directory.GetFiles( dir , Path.GetFileName( name ) + ".*" );
            if( files.Length == 0 )
            {
                return null;
            }
            return new TextAsset( File.ReadAllText( files[0] ) );
        }
    }

    /// <summary>
    /// Resources: the folder "Resources" beside the running program.
    /// </summary>
    public static class Resources
    {
        public static Object Load( string path , Type systemTypeInstance )
        {
            return TextAsset.Read( Path.Combine( AppContext.BaseDirectory , "Resources" ) , path );
        }
    }

    /// <summary>
    /// An asset bundle kept as a folder on disk.
    /// </summary>
    public class AssetBundle : Object
    {
        private string _folder;

        public static AssetBundle CreateFromFile( string path )
        {
            AssetBundle bundle = new AssetBundle();
            bundle._folder = path;
            return bundle;
        }
        public AssetBundleRequest LoadAsync( string name , Type type )
        {
            return new AssetBundleRequest( TextAsset.Read( _folder , name ) );
        }
    }

    /// <summary>
    /// A bundle load, already finished when it is handed out.
    /// </summary>
    public class AssetBundleRequest
    {
        public AssetBundleRequest( Object loaded )
        {
            asset = loaded;
        }
        public Object asset { get; private set; }
    }

    public class Coroutine
    {
    }

    public class MonoBehaviour : Object
    {
        //--------------------------------------------------
        /// <summary>
        /// Runs the coroutine to its end, and each IEnumerator it yields in turn, before returning.
        /// </summary>
        //--------------------------------------------------
        public Coroutine StartCoroutine( IEnumerator routine )
        {
            while( routine.MoveNext() )
            {
                IEnumerator inner = routine.Current as IEnumerator;
                if( inner != null )
                {
                    StartCoroutine( inner );
                }
            }
            return new Coroutine();
        }
    }

    public static class Debug
    {
        public static void LogError( object message )
        {
            Console.Error.WriteLine( message );
        }
    }
}
