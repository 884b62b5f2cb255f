namespace com.dallato.app
{
    // 截取一段时间的录音
    public delegate void CutRecordingEventHandler();
}
