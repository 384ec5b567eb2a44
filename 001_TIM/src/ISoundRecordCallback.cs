/*
 * Notified with file name, size and fileTime when sound recording stops.
 */
namespace TIM
{
    public interface ISoundRecordCallback
    {
        void OnStopRecordingCallabck(string fileName, long size, int fileTime);
    }
}
