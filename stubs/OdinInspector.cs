// Stand-in for Odin Inspector (Sirenix), an inspector add-on, not its code: a plain MonoBehaviour base
// and attributes that only decorate.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour { }

    public enum InfoMessageType { Info }

    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group) { }
    }

    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info) { }
    }

    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, object optionalValue) { }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, object optionalValue) { }
    }
}
