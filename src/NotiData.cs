/*
 * Carries one worker result to its callback: an event name and its payload.
 */
namespace SimpleFramework.Manager
{
    public class NotiData
    {
        public string evName;
        public object evParam;

        public NotiData(string name, object param)
        {
            evName = name;
            evParam = param;
        }
    }
}
