/*
 * Creates one shared T on the first read of Instance and returns that same object afterwards,
 * separately for each type argument.
 */
namespace SimpleFramework
{
    public class Singleton<T> where T : class, new()
    {
        static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new T();
                }
                return mInstance;
            }
        }
    }
}
