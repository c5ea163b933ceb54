/*
 * Creates enemies for a room. SpawnBoss places a fixed EndBoss at the room's default centre under
 * BossAI. SpawnEnemy draws size, speed, position, AI timing and loot from the room's hazard,
 * random source and colour. Every AI gets its own MersenneTwister seeded from the room's
 * generator, so a room's spawns follow from that generator's state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Indigo.Framework.Xna;
using Indigo.Framework.Random;
using PixelCrash.Graphics;
using PixelCrash.AI;
using PixelCrash.Maps;

namespace PixelCrash.Entities
{
    public static class Spawner
    {
        public static Entity SpawnBoss(Room room)
        {
            int type = 8;
            float speed = 500;
            int size = 128;
            float dmgScalar = .25f;
            DeadPixel boss = new EndBoss(null, Vector2.Zero, speed, type, size, null, 100, dmgScalar);
            boss.AI = new BossAI(boss, Engine.Player, TimeSpan.FromSeconds(1.0), TimeSpan.FromSeconds(2.0), new MersenneTwister(room.Random.Next()));
            ////sets position of spawned object
            boss.SetPosition(new Vector2(Room.DefaultWidth / 2, Room.DefaultHeight / 2));
            boss.Stunnable = false;
            return boss;
        }
        public static Mobile SpawnEnemy(Room room)
        {
            return Spawner.SpawnEnemy(room.Hazard, room.Random, room.Width, room.Height, room.Color);
        }
        public static Mobile SpawnEnemy(int hazard, Random random, int width, int height, Color color)
        {
            //small after crash enemies
            int size = 0;
            //large sized enemies lets give them a chance
            if ((hazard / 4) > 0)
            {
                // Below hazard 4 the size stays 0; otherwise it is drawn from 0 to hazard / 5, so
                // hazard 4 still yields 0 and hazard 10 yields 0, 1 or 2. Sizes of 3 or more keep
                // 32 pixels and a full dmgScalar but get HardAI.
                size = random.Next(hazard / 5 + 1);
            }
            

            float maxChangeSpeed = hazard / 20f;
            float maxMoveSpeed = 250.0f;
            // Speed grows by half of 250 per 20 hazard: hazard 10 gives 0.5, so 250 + 125 × 0.5 =
            // 312.5.
            maxMoveSpeed += (maxMoveSpeed / 2) * maxChangeSpeed;
            int realsize = 32;
            if (size == 2) realsize = 64;
            float dmgScalar = 1.0f;
            if (size == 2) dmgScalar = .5f;
            // Health is 4 + 2 per size step; only size 2 doubles the drawn size to 64 and halves
            // dmgScalar.
            DeadPixel enemy = new DeadPixel(null, Vector2.Zero, maxMoveSpeed, size, realsize, null, 4 + size * 2, dmgScalar);
            Vector2 place = Vector2.Zero;

            // Keeps the whole enemy inside the room; Random.Next throws if the room is narrower or
            // shorter than the enemy.
            place.X = random.Next(width - (int)Math.Ceiling(enemy.Width));
            place.Y = random.Next(height - (int)Math.Ceiling(enemy.Height));
            enemy.SetPosition(place);
            enemy.Color = new Color(1f, 1f, 1f);

            BaseAI enemyAI = null;
            switch (size)
            {
                case 0:
                    // The second interval is stretched by 1 + maxChangeSpeed, so 1.5 s becomes
                    // 2.25 s at hazard 10.
                    enemyAI = new EasyAI(enemy, Engine.Player, TimeSpan.FromSeconds(.5), TimeSpan.FromSeconds(1.5 * (1 + maxChangeSpeed)), new MersenneTwister(random.Next()));
                    break;
                case 1:
                    enemyAI = new MediumAI(enemy, Engine.Player, TimeSpan.FromSeconds(1.0), TimeSpan.FromSeconds(.75 * (1 + maxChangeSpeed)), new MersenneTwister(random.Next()));
                    break;
                default:
                    enemyAI = new HardAI(enemy, Engine.Player, TimeSpan.FromSeconds(1.0), TimeSpan.FromSeconds(3f * (1 + maxChangeSpeed)), new MersenneTwister(random.Next()));
                    break;
            }
            enemy.AI = enemyAI;

            //We start by getting color values between 0-1
            Vector3 rgb = color.ToVector3();
            // Each loop keeps adding drops while its rolls fall under its chance. A channel at 1
            // (chance 0.5) yields one drop on average, and a channel at 0.4 or less (floor 0.2)
            // yields 0.25.
            while (random.NextDouble() < Math.Max(rgb.X / 2, .2f))
                enemy.Loot.Add(new RedPowerUp(null, .1f));
            while (random.NextDouble() < Math.Max(rgb.Y / 2, .2f))
                enemy.Loot.Add(new GreenPowerUp(null, .1f));
            while (random.NextDouble() < Math.Max(rgb.Z / 2, .2f))
                enemy.Loot.Add(new BluePowerUp(null, .1f));
            if (random.NextDouble() < 0.2)
                enemy.Loot.Add(new HealthPowerUp(null));
            return enemy;
        }
    }
}
