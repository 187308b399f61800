// The start: does the Unity player's part (see README).
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
