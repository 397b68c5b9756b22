/*
 * Plays start, LLM-start and stop cues, stops playback, and asynchronously plays an audio file
 * given by path.
 */
using System.Threading.Tasks;

namespace VibeType.Core.Interfaces
{
    public interface ISoundService
    {
        void PlayStartSound();
        void PlayLlmStartSound();
        void PlayStopSound();
        void StopPlayback();
        Task PlayAudioFile(string path);
    }
}
