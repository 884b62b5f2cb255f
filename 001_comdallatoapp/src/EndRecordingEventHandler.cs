using System;

namespace com.dallato.app
{
    // 录音结束
    public delegate void EndRecordingEventHandler(DateTime endTime, int totalSecond);
}
