//-----------------------------------
// Message
//-----------------------------------
public class MsgTitle
{
	public int Code{ get; set; }
	public string Param1{ get; set; }
	public string Param2{ get; set; }
}

public class Message
{
	public bool 		New { get; set; }
	public MsgType 		Type { get; set; }
	public int 			Id { get; set; }
	public long 		Date { get; set; }
	
	/// <summary>
	/// Starts as an empty CommonPrize (Type Invalid, GetParam returning 0), so Prize is non-null
	/// until a caller assigns null.
	/// </summary>
	private CommonPrize _prize = new CommonPrize();
	public CommonPrize	Prize	{ set{_prize = value;} get{return _prize;} }
	
}

public class MessageNormal : Message
{
	/// <summary>
	/// The title is a code with two string parameters, unlike MessageEvent's plain string.
	/// </summary>
	public MsgTitle Title{ get; set; }
}

public class MessageEvent : Message
{
	public string Title{ get; set; }
}
