using System;

namespace ElriLia.Model.Shared.ProgramInfo;

/// <summary>
/// The index mask of a program (its renew mask) and its language code.
/// </summary>
public class ProgramMask
{
    public ProgramMask(string mask, byte language)
    {
        Mask = mask ?? string.Empty;
        Language = language;
    }

    public string Mask { get; }

    public byte Language { get; }

    public bool ContainsUnicode(string part) => Mask.Contains(part, StringComparison.Ordinal);
}
