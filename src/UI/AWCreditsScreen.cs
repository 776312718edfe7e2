/*
 * Fills the shared credits screen with its entries in display order. The game's medium font goes
 * to the first two font slots and the small font to the third. Entries marked Header are section
 * titles, and the rest are plain lines.
 */
using DRARAVAN;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace DRARAVAN.AvatarWarfare.UI
{
    public class AWCreditsScreen : CreditsScreen
    {
        public AWCreditsScreen(AvatarWarfareGame game) : base(game._medFont, game._medFont, game._smallFont,  true, false)
        {
            AddCreditsItem("Header 1", ItemTypes.Header);

            AddCreditsItem("Something");
            AddCreditsItem("Something Else");

            AddCreditsItem("AAAbbb");
            // A blank entry spaces one section from the next header.
            AddCreditsItem("  ");

            AddCreditsItem("Another Header", ItemTypes.Header);
            AddCreditsItem("zzzzz");
            AddCreditsItem("adklfj;dkdf");
            AddCreditsItem("dlkjfklsjf");
            AddCreditsItem("  ");

            AddCreditsItem("Header 3", ItemTypes.Header);

            AddCreditsItem("abcdefg");
            AddCreditsItem("hijklmnop");
            AddCreditsItem("qrstuv");
        }
    }
}
