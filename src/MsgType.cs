// Kind of a mailbox message.
public enum MsgType
{
	Normal,
}
