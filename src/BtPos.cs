/// <summary>
/// Integer 2D position value with component-wise addition and subtraction and
/// coordinate-by-coordinate equality.
/// </summary>
public struct BtPos
{
	public int _x;
	public int _y;
	public BtPos(int x, int y)
	{
		_x = x;
		_y = y;
	}
	/// <summary>
	/// Sentinel for "no position", with both coordinates at int.MinValue.
	/// </summary>
	public static readonly BtPos kInvalid = new BtPos(int.MinValue, int.MinValue);
	public BtPos Copy()
	{
		return new BtPos{ _x = _x, _y = _y };
	}
	
	public override bool Equals (object obj)
	{
		// The cast needs obj to be a boxed BtPos.
		BtPos oth = (BtPos)obj;
		return oth._x == _x && oth._y == _y;
	}
	
	public override int GetHashCode ()
	{
		
		// Ten times the product of the coordinates: (2,3) gives 60. Equal positions always give
		// equal hashes.
		return _y*10*_x;
	}
	
	public static BtPos operator -(BtPos a, BtPos b)
	{
		return new BtPos(a._x - b._x, a._y - b._y);
	}
	public static BtPos operator +(BtPos a, BtPos b)
	{
		return new BtPos(a._x + b._x, a._y + b._y);
	}
	public static bool operator ==(BtPos a, BtPos b)
	{
		return a._x == b._x && a._y == b._y;
	}
	public static bool operator !=(BtPos a, BtPos b)
	{
		return !(a == b);
	}
}
