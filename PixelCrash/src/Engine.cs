/*
 * A static hub that issues entity IDs from a counter updated with Interlocked operations, and
 * forwards entity add, remove and screen-flash requests to delegates the host installs.
 */
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.Entities;
using PixelCrash.Graphics;

namespace PixelCrash
{
    public static class Engine
    {
        public static int screenWidth;
        public static int screenHeight;

        /// <summary>
        /// The counter starts at -1, so the first GetID returns 0. After SetMinimumID(100), the
        /// next GetID returns 101.
        /// </summary>
        static long curID = -1;

        /// <summary>
        /// Only raises the counter and never lowers it, so IDs issued afterwards stay above the
        /// given value.
        /// </summary>
        public static void SetMinimumID(long id)
        {
            if (id > GetCurrentID())
                Interlocked.Exchange(ref curID, id);
        }
        public static long GetCurrentID()
        {
            return Interlocked.Read(ref curID);
        }

        public static long GetID()
        {
            return Interlocked.Increment(ref curID);
        }


        public static int ScreenWidth { get { return screenWidth; } set { screenWidth = value; } }
        public static int ScreenHeight { get { return screenHeight; } set { screenHeight = value; } }

        public static Player player;
        public static Player Player { get { return player; } set { player = value; } }


        private static AddEntityDelegate addEntity;
        private static DelEntityDelegate delEntity;

        public static AddEntityDelegate AddEntityDelegate
        {
            get { return addEntity; }
            set { addEntity = value; }
        }
        public static DelEntityDelegate DelEntityDelegate
        {
            get { return delEntity; }
            set { delEntity = value; }
        }

        /// <summary>
        /// AddEntity and DelEntity call their delegates without a null check, so both must be
        /// assigned before any entity is added or removed. FlashScreen instead does nothing when
        /// its delegate is unset.
        /// </summary>
        public static void AddEntity(Entity ent)
        {
            addEntity(ent);
        }
        public static void DelEntity(Entity ent)
        {
            delEntity(ent);
        }

        // flash the game screen (for picking up powerups)
        private static FlashScreenDelegate flashScreen;

        public static FlashScreenDelegate FlashScreenDelegate { get { return flashScreen; } set { flashScreen = value; } }

        public static void FlashScreen(Color color)
        {
            if(flashScreen != null)
                flashScreen(color);
        }
    }
}
