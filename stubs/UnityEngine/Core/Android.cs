// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass (engine not available here): the player runs as WindowsPlayer, where Java is not available.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        static UnityException NoJava() { return new UnityException("AndroidJavaObject is only available on Android"); }
        public void Call(string methodName, params object[] args) { throw NoJava(); }
        public T Call<T>(string methodName, params object[] args) { throw NoJava(); }
        public void CallStatic(string methodName, params object[] args) { throw NoJava(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(); }
        public T GetStatic<T>(string fieldName) { throw NoJava(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
