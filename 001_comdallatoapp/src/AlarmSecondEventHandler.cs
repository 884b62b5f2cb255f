namespace com.dallato.app
{
    /// <summary>
    /// Raised with the current value as a plain int.
    /// </summary>
    public delegate void AlarmSecondEventHandler(int current);
}
