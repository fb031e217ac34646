/// <summary>
/// Game events for the analytics SDK in the activity.
/// </summary>
public class UMMgr : MonoSingleton<UMMgr>
{
    public void UseItem(string item)
    {
        Utils.CallActivity("useItem", item);
    }

    public void FailLevel(int level)
    {
        Utils.CallActivity("failLevel", level);
    }
}
