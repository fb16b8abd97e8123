/*
 * Inspector attribute that stores which serialized member a field's visibility depends on, plus
 * flags for hiding outright and for inverting that condition. It only holds these settings for a
 * property drawer to read. Each constructor sets ConditionalSourceField, HideInInspector and
 * Inverse, and only the three-argument form can make Inverse true. ConditionalSourceField2 is set
 * by no constructor and can only be given as a named argument.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Struct,
   Inherited = true)]
public class ConditionalHideAttribute : PropertyAttribute
{
    public string ConditionalSourceField = string.Empty;
    public string ConditionalSourceField2 = string.Empty;
    public bool HideInInspector = false;
    public bool Inverse = false;

    public ConditionalHideAttribute(string conditionalSourceField)
    {
        ConditionalSourceField = conditionalSourceField;
        HideInInspector = false;
        Inverse = false;
    }

    public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
    {
        ConditionalSourceField = conditionalSourceField;
        HideInInspector = hideInInspector;
        Inverse = false;
    }

    public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector, bool inverse)
    {
        ConditionalSourceField = conditionalSourceField;
        HideInInspector = hideInInspector;
        Inverse = inverse;
    }

    public ConditionalHideAttribute(bool hideInInspector = false)
    {
        ConditionalSourceField = string.Empty;
        HideInInspector = hideInInspector;
        Inverse = false;
    }

}
