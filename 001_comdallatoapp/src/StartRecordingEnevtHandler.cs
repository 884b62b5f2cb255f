using System;

namespace com.dallato.app
{
    // 开始录音
    public delegate void StartRecordingEnevtHandler(DateTime startTime);
}
