/*
 * Lazily creates one T for each generic argument on the first Instance call, then returns that
 * object.
 */
namespace SelvaVel
{
    public abstract class SingletonBaseClass<T> where T:class, new()
    {
        private static volatile T _instance;
        private static object _lockObj = new object();

        public static T Instance()
        {
            if (_instance == null)
            {
                lock (_lockObj)
                {
                    // Checked again under the lock so a thread that waited keeps the instance
                    // another thread just created.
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
