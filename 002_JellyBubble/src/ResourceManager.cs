using System.IO;
using UnityEngine;

/// <summary>
/// Loads the data that ships with the game by its Resources path ("CommonData/gamedata"): the
/// .bytes or .pb file of that name under 002_JellyBubble/Resources gives a TextAsset, anything
/// else null. The folder is looked for upward from the running program.
/// </summary>
public class ResourceManager
{
	private static ResourceManager _instance = null;
	public static ResourceManager instance {
		get {
			if( _instance == null )
				_instance = new ResourceManager();
			return _instance;
		}
	}
	
	private static readonly string[] _extensions = { ".bytes", ".pb" };
	
	private string _root = null;
	
	public ResourceManager()
	{
		for( DirectoryInfo dir = new DirectoryInfo( System.AppContext.BaseDirectory ); dir != null; dir = dir.Parent )
		{
			string path = Path.Combine( dir.FullName, "002_JellyBubble", "Resources" );
			if( Directory.Exists( path ) )
			{
				_root = path;
				break;
			}
		}
	}
	
	public Object Load( string path )
	{
		if( _root == null )
			return null;
		
		foreach( string ext in _extensions )
		{
			string file = Path.Combine( _root, path + ext );
			if( File.Exists( file ) )
				return new TextAsset( File.ReadAllBytes( file ) );
		}
		return null;
	}
}

// EOF
