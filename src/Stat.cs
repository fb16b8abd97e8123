/*
 * A float stat made of a base value plus additive modifiers. For example, base 10 with modifiers 2
 * and -3 gives 9. Zero modifiers are never stored. RemoveModifier removes only one matching entry,
 * so duplicates stack.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Stat
{
    public float baseValue;

    List<float> modifiers = new List<float>();

    /// <summary>
    /// Gets the entire modified value of this stat.
    /// </summary>
    public float GetValue()
    {
        float finalValue = baseValue;

        modifiers.ForEach(x => finalValue += x);

        return finalValue;
    }

    public void AddModifier(float _modifier)
    {
        if (_modifier != 0)
            modifiers.Add(_modifier);
    }

    public void RemoveModifier(float _modifier)
    {
        if (_modifier != 0)
            modifiers.Remove(_modifier);
    }
}
