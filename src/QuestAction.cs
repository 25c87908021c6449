/// <summary>
/// Maps the server action names "call", "cheer" and "advise" to the Type enum and holds one
/// action's hero id and type. Any other string, including a different letter case, fails the
/// assertion and gives Invalid.
/// </summary>
public class QuestAction
{
    public enum Type
    {
        Invalid,
        Call,
        Cheer,
        Advise,
    }

    public uint _heroId = 0;
    public Type _type = Type.Invalid;

    public static Type GetActionType(string actionTypeStr)
    {
        Type actionType = Type.Invalid;

        switch (actionTypeStr)
        {
            case "call":
                actionType = Type.Call;
                break;
            case "cheer":
                actionType = Type.Cheer;
                break;
            case "advise":
                actionType = Type.Advise;
                break;
            default:
                Util.Assert(false, string.Empty);
                break;
        }

        return actionType;
    }
}
