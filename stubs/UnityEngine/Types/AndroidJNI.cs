// Stand-in for UnityEngine: AndroidJNI and jvalue, the raw Java bridge. There is no Java VM here:
// no class is found (IntPtr.Zero), calls reach nothing and return empty values, so no Java plug-in
// (such as the store) ever answers.
using System;

namespace UnityEngine
{
    public struct jvalue
    {
        public IntPtr l;
    }

    public sealed class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
        public static IntPtr NewObject(IntPtr clazz, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
        public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
        public static void DeleteGlobalRef(IntPtr obj) { }
        public static void DeleteLocalRef(IntPtr obj) { }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return IntPtr.Zero; }
        public static void SetStaticBooleanField(IntPtr clazz, IntPtr fieldID, bool val) { }
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
        public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return null; }
    }
}
