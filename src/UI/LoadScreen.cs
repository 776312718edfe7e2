/*
 * Screen group that shows a 15-second LoadScreenBegin, swaps in an IntroScreen when that finishes,
 * and sets Finished once the intro ends. OnUpdate polls both screens before the base update.
 * Setting _begin to null makes the swap happen only once.
 */
using System;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.UI
{
    public class LoadScreen : ScreenGroup
    {
        public bool Finished = false;

        LoadScreenBegin _begin;
        IntroScreen _intro;

        public LoadScreen(Texture2D loadScreen)
            : base(false)
        {
            _begin = new LoadScreenBegin(loadScreen, TimeSpan.FromSeconds(15));
            PushScreen(_begin);
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            if (_begin != null && _begin.Finished)
            {
                _intro = new IntroScreen();
                PopScreen();
                PushScreen(_intro);
                _begin = null;
            }

            if (_intro != null && _intro.Finished)
            {
                Finished = true;
            }

            base.OnUpdate(game, gameTime);
        }
    }
}
