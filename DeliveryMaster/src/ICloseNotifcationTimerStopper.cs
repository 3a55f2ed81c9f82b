namespace DeliveryMaster
{
    /// <summary>A window whose closing notification timer can be stopped.</summary>
    public interface ICloseNotifcationTimerStopper
    {
        void StopTimer();
    }
}
