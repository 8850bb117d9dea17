// Stand-in for IL2CPP interop: on this plain runtime an IL2CPP type is the managed type itself.
using System;

namespace Il2CppInterop.Runtime
{
    public static class Il2CppType
    {
        public static Type Of<T>() => typeof(T);
    }
}
