/// <summary>
/// Holds a bounding rectangle and an integer index list, created empty and exposed through
/// getter-only properties.
/// </summary>
public class SpatialSet
{
	private Rectanglef _bbox;
	private BetterList<int> _indices;

	public SpatialSet()
	{
		_bbox = new Rectanglef();
		_indices = new BetterList<int>();
	}

	public Rectanglef BBox
	{
		get { return _bbox; }
	}

	public BetterList<int> Indices
	{
		get { return _indices; }
	}
}
