using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;

internal sealed class CharSequenceBuffer
    {
    private readonly IReadOnlyList<char> characters;

    public CharSequenceBuffer(IReadOnlyList<char> characters)
        {
        this.characters = characters;
        }

    public IReadOnlyList<char> GetCharacters()
        {
        return characters;
        }
    }
