/*
 * Defines a generic plugin contract whose Execute takes any number of arguments and returns a T.
 */
using System;
namespace WELRITO.PlugFrame
{
    public interface IWriteFrequencyPlug<T>
    {
        string Version { get; }
        string Name { get; }
        T Execute(params object[] objs);
    }
}
