using UnityEngine;

/// <summary>
/// Loads what ships with the game by its Resources path ("CommonData/gamedata") through the
/// engine's Resources.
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
	
	public Object Load( string path )
	{
		return Resources.Load( path );
	}
}

// EOF
