/*
 * Immutable output of LLM text processing: the resulting text and the tokens used.
 */
namespace VibeType.Core.Models
{
    public record LlmResult(string Text, int TokensUsed);
}
