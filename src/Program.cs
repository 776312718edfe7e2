using System;

namespace DRARAVAN.AvatarWarfare
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (AvatarWarfareGame game = new AvatarWarfareGame())
            {
                game.Run();
            }
        }
    }
}
