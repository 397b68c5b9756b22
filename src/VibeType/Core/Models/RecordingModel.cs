/*
 * One history entry for a recording: its time, audio path, transcript, duration, tokens used, and
 * which model produced it, local or not.
 */
namespace VibeType.Core.Models
{
    public class RecordingModel
    {
        /// <summary>
        /// Defaults to a new Guid, the same type IHistoryService.DeleteRecordingAsync takes.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public DateTimeOffset Timestamp { get; set; }
        public string AudioPath { get; set; } = string.Empty;
        public string Transcript { get; set; } = string.Empty;
        public TimeSpan Duration { get; set; }
        public int TokensUsed { get; set; }
        public string ModelName { get; set; } = string.Empty;
        public bool IsLocalModel { get; set; }
    }
}
