/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
namespace VibeType.Core;

public class Class1
{
    public Class1()
    {
    }
}
