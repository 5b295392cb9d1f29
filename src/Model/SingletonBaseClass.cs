/*
 * Gives type T one lazily created shared instance via Instance(), using double-checked locking on
 * a volatile field so only the first callers lock.
 */
namespace SelvaVel.Model{

    public abstract class SingletonBaseClass<T> where T : class, new()
    {
        private static volatile T _instance;
        private static object _lockObj = new object();
        public static T Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }
    }

}
