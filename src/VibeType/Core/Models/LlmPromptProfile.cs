/*
 * A named LLM prompt with its own hotkey string, where each new instance gets a fresh Guid.
 */
namespace VibeType.Core.Models
{
    public class LlmPromptProfile
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;
        public string Hotkey { get; set; } = string.Empty;
        public string Prompt { get; set; } = string.Empty;
    }
}
