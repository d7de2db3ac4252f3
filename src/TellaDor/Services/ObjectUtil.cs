namespace TellaDor.Services
{
    /// <summary>
    /// Null checks that also treat a destroyed Unity object as null.
    /// </summary>
    public static class ObjectUtil
    {
        public static bool IsNull(object obj)
        {
            return obj is UnityEngine.Object unityObject ? !unityObject : obj == null;
        }

        public static bool IsNotNull(object obj)
        {
            return !IsNull(obj);
        }
    }
}
