/*
 * Keeps a file URL and its size converted from bytes to megabytes, so 3145728 bytes gives 3.
 */
namespace SimpleFramework.Manager
{
    public class UpdateFileInfo
    {
        public string url;
        public double size;     //MB

        public UpdateFileInfo(string url, double bytes)
        {
            this.url = url;
            this.size = bytes / 1024 / 1024;
        }
    }
}
