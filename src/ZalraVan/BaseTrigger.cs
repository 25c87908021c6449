namespace ZalraVan
{
    /// <summary>
    /// A battle action scheduled for a time; BtTriggerMgr pulls it each frame until Pull returns
    /// true.
    /// </summary>
    public abstract class BaseTrigger
    {
        public abstract bool Pull();
    }
}
