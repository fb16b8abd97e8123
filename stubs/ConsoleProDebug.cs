// Stand-in for Console Pro, an editor console add-on, not its code: a watch keeps the latest value per
// name and prints nothing.
using System.Collections.Generic;

public static class ConsoleProDebug
{
    static readonly Dictionary<string, string> watches = new Dictionary<string, string>();

    public static void Watch(string _name, string _value)
    {
        watches[_name] = _value;
    }
}
