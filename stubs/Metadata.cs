// Stand-in for the Windows Runtime (see README.md): the metadata attributes the component's types
// carry. They describe a type to the runtime and do nothing on .NET.
using System;

namespace Windows.Foundation.Metadata
{
    /// <summary>
    /// Here None is 0; Windows numbers InvalidMarshaling 0 and None, Agile, Standard 1 to 3.
    /// </summary>
    public enum MarshalingType
    {
        None,
        Agile,
        Standard,
        InvalidMarshaling
    }

    /// <summary>
    /// Here STA is 0; Windows numbers InvalidThreading 0 and STA, MTA, Both 1 to 3.
    /// </summary>
    public enum ThreadingModel
    {
        STA,
        MTA,
        Both,
        InvalidThreading
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MarshalingBehaviorAttribute : Attribute
    {
        public MarshalingBehaviorAttribute(MarshalingType behavior)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ThreadingAttribute : Attribute
    {
        public ThreadingAttribute(ThreadingModel model)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StaticAttribute : Attribute
    {
        public StaticAttribute(Type type, uint version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class VersionAttribute : Attribute
    {
        public VersionAttribute(uint version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivatableAttribute : Attribute
    {
        public ActivatableAttribute(uint version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ExclusiveToAttribute : Attribute
    {
        public ExclusiveToAttribute(Type typeName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public sealed class GuidAttribute : Attribute
    {
        public GuidAttribute(uint a, ushort b, ushort c, byte d, byte e, byte f, byte g, byte h, byte i, byte j, byte k)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OverloadAttribute : Attribute
    {
        public OverloadAttribute(string method)
        {
        }
    }
}
