namespace TalbeNor
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (LanvaVik game = new LanvaVik())
            {
                game.Run();
            }
        }
    }
#endif
}
