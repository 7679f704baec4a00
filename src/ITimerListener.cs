/// <summary>
/// One method, OnTimerFinished, called when the timer it is registered with ends.
/// </summary>
public interface ITimerListener
{
    void OnTimerFinished();
}
