/*
 * Platform audio contract with paired start and stop calls for recording and playback.
 */
namespace com.dallato.app
{
    public interface IMedia
    {
        void StartRecord(string fileName);
        void StopRecord();

        void StartPlay(string fileName);
        void StopPlay();
    }
}
