/*
 * Lists the local transcription model variants that ILocalWhisperService.SetModel accepts.
 */
namespace VibeType.Core.Enums
{
    public enum LocalModelType
    {
        Tiny,
        Base,
        Small,
        Medium,
        LargeV3,
        DistilMediumEn,
        DistilLargeV3
    }
}
