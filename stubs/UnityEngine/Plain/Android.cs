// Stands in for Unity's Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java here, so a call or field read that gives a Java object gives a plain one, and one that gives a value gives its default (0: PERMISSION_GRANTED).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Plain<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Plain<T>(); }
        public T GetStatic<T>(string fieldName) { return Plain<T>(); }

        static T Plain<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
