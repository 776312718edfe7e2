// Stand-in for the absent DRARAVAN engine's MenuItemElement: one line of a MenuScreen.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A menu line: its text, help description and tag, made by MenuScreen.AddMenuItem.
    /// </summary>
    public class MenuItemElement
    {
        internal MenuItemElement(string text, string description, object tag)
        {
            Text = text;
            Description = description;
            Tag = tag;
            Visible = true;
        }

        internal string Text { get; private set; }

        /// <summary>
        /// Help text of the item (null when added without one).
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The tag given to AddMenuItem.
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// Colour used whether focused or not; null uses the menu's text and selected colours.
        /// </summary>
        public Color? TextColor { get; set; }

        /// <summary>
        /// Hidden items are neither drawn nor focused.
        /// </summary>
        public bool Visible { get; set; }
    }
}
