// Stand-in for the absent DRARAVAN engine's KeyboardInput (the console chat pad); declared in DRARAVAN because MonoGame has its own KeyboardInput.
namespace DRARAVAN
{
    /// <summary>
    /// The chat pad's input, handed to Screen.OnPlayerInput. No chat pad exists here, so it carries nothing.
    /// </summary>
    public class KeyboardInput
    {
    }
}
