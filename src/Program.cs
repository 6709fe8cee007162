namespace Pendoku
{
#if WINDOWS || XBOX
    static class Program
    {
        public static PendokuGame game;
        static void Main(string[] args)
        {
            using (game = new PendokuGame())
            {
                game.Run();

            }
        }
    }
#endif
}
