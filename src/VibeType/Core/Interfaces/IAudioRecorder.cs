/*
 * Records from a numbered microphone until StopRecordingAsync returns a string result.
 */
namespace VibeType.Core.Interfaces
{
    public interface IAudioRecorder
    {
        void StartRecording(int deviceNumber = 0);
        Task<string> StopRecordingAsync();
        string[] GetMicrophones();
    }
}
