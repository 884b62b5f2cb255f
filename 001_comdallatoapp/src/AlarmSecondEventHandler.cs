namespace com.dallato.app
{
    /// <summary>
    /// Raised with the current value as a plain int; the shown code gives it no unit or range.
    /// </summary>
    public delegate void AlarmSecondEventHandler(int current);
}
