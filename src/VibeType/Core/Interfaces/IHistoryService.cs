/*
 * Async store of past recordings: add one, list all, delete one by Guid, or clear everything.
 */
using VibeType.Core.Models;

namespace VibeType.Core.Interfaces
{
    public interface IHistoryService
    {
        Task AddRecordingAsync(RecordingModel recording);
        Task<List<RecordingModel>> GetRecordingsAsync();
        Task DeleteRecordingAsync(Guid id);
        Task ClearHistoryAsync();
    }
}
