/*
 * Identifies one localized text by assembly, scope and key, and serves as the dictionary key for
 * language data. Equality compares all three strings, and the hash is built from the
 * "Assembly:Scope.Key" text that the string constructor parses back.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Ralvenor.Localization;

#nullable enable

/// <summary>
/// Represents a key within the language files.
/// </summary>
public struct LocalizerItemKey
{
    public LocalizerItemKey(string assembly, string scope, string key)
    {
        Assembly = assembly;
        Scope = scope;
        Key = key;
    }

    /// <summary>
    /// Parses "Assembly:Scope.Key". For example, "App:Main.Save" gives Assembly "App", Scope "Main"
    /// and Key "Save". The part after the last colon must contain a dot.
    /// </summary>
    public LocalizerItemKey(string fullKey)
    {
        string[] splits = fullKey.Split(":");
        Assembly = splits[0];

        splits = splits.Last().Split(".");

        Scope = splits[0];
        Key = splits[1];
    }

    /// <summary>
    /// Owning assembly.
    /// </summary>
    public string Assembly { readonly get; set; }

    /// <summary>
    /// Scope.
    /// </summary>
    public string Scope { readonly get; set; }

    /// <summary>
    /// Key.
    /// </summary>
    public string Key { readonly get; set; }

    public override string ToString() => @$"{Assembly}:{Scope}.{Key}"; 

    /// <summary>
    /// Keys with equal fields format to the same text, so they get equal hashes, which keeps the
    /// hash consistent with Equals.
    /// </summary>
    public override int GetHashCode() => ToString().GetHashCode();

    public override bool Equals([NotNullWhen(true)] object? obj) => obj is LocalizerItemKey key && Equals(key);

    public bool Equals(LocalizerItemKey other)
    {
        return other.Assembly == Assembly && other.Scope == Scope && other.Key == Key;
    }
}
