namespace VibeType.Core.Interfaces
{
    public interface IUrlLauncher
    {
        /// <summary>
        /// The URL is a plain string and is opened asynchronously.
        /// </summary>
        Task OpenAsync(string url);
    }
}
