namespace VibeType.Core.Interfaces
{
    public interface IGameDetectionService
    {
        /// <summary>
        /// A plain synchronous check the caller can poll before acting.
        /// </summary>
        bool IsGameRunning();
    }
}
