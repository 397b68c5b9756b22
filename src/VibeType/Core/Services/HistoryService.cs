/*
 * Keeps the recording history as a JSON list in history.json in the data folder, newest first.
 * Each change reads the whole file, edits the list and rewrites it, and deleting entries also
 * deletes their audio files; a missing file reads as an empty list.
 */
using System.Text.Json;
using VibeType.Core.Interfaces;
using VibeType.Core.Models;

namespace VibeType.Core.Services;

public class HistoryService : IHistoryService
{
    private static string HistoryPath => Path.Combine(SettingsService.DataFolder, "history.json");

    public async Task AddRecordingAsync(RecordingModel recording)
    {
        var recordings = await GetRecordingsAsync();
        recordings.Insert(0, recording);
        await SaveAsync(recordings);
    }

    public async Task<List<RecordingModel>> GetRecordingsAsync() =>
        File.Exists(HistoryPath) ? JsonSerializer.Deserialize<List<RecordingModel>>(await File.ReadAllTextAsync(HistoryPath)) ?? new() : new();

    public Task DeleteRecordingAsync(Guid id) => RemoveAsync(r => r.Id == id);

    public Task ClearHistoryAsync() => RemoveAsync(_ => true);

    private async Task RemoveAsync(Predicate<RecordingModel> match)
    {
        var recordings = await GetRecordingsAsync();
        // Audio files are deleted before the entries are removed, so a failing delete leaves the
        // history file unchanged.
        recordings.FindAll(match).ForEach(r => File.Delete(r.AudioPath));
        recordings.RemoveAll(match);
        await SaveAsync(recordings);
    }

    private static async Task SaveAsync(List<RecordingModel> recordings)
    {
        Directory.CreateDirectory(SettingsService.DataFolder);
        await File.WriteAllTextAsync(HistoryPath, JsonSerializer.Serialize(recordings, SettingsService.JsonOptions));
    }
}
