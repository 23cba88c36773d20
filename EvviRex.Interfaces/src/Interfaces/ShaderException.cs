/*
 * Defines a shader-related exception with a NoShader flag. Only the two-argument constructor sets
 * the flag, the other constructors leave it false, and it stays publicly settable afterwards.
 */
using System;

namespace EvviRex.Interfaces.Interfaces;

[Serializable]
public class ShaderException : Exception
{
    public ShaderException(string message, bool noShader) : base(message)
    {
        NoShader = noShader;
    }
    public bool NoShader { get; set; }

    public ShaderException()
    {
    }
    public ShaderException(string? message) : base(message)
    {
    }

    public ShaderException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
