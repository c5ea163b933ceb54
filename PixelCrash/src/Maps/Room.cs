/*
 * Holds one map room at grid position X, Y, with a color, a generator seeded from Seed, and
 * dictionaries of entities keyed by ID. Spawn and SpawnBoss ask Spawner for entities, passing this
 * room, and record each ID in both Entities and Enemies. Width and Height come from the static
 * defaults.
 */
using Indigo.Framework.Random;
using Microsoft.Xna.Framework;
using PixelCrash.Entities;
using System;
using System.Collections.Generic;

namespace PixelCrash.Maps
{
    public class Room
    {
        private Color color;
        private MersenneTwister random;
        private Dictionary<long, Entity> entities;
        private HashSet<long> enemies;
        
        public static int DefaultWidth { get; set; }
        public static int DefaultHeight { get; set; }

        public int Hazard { get; set; }

        public int Seed { get; set; }
        public float Completion { get; set; }

        public int X { get; set; }
        public int Y { get; set; }

        public Room(int x, int y, Color color, int seed)
        {
            X = x;
            Y = y;

            this.color = color;
            Seed = seed;
            random = new MersenneTwister(seed);

            entities = new Dictionary<long, Entity>();
            enemies = new HashSet<long>();
        }

        public void Spawn()
        {
            // Integer division: Hazard 7 gives bonus 2, so the count is drawn from Next(3, 8);
            // Hazard below 3 adds nothing.
            int bonus = Hazard / 3;
            int count = random.Next(3, 6 + bonus);

            // Each call replaces the entity dictionary but keeps adding to the existing enemy set.
            entities = new Dictionary<long, Entity>();
            for (int i = 0; i < count; i++)
            {
                var e = Spawner.SpawnEnemy(this);
                entities[e.ID] = e;
                enemies.Add(e.ID);
            }
        }

        public void SpawnBoss()
        {
            entities = new Dictionary<long, Entity>();
            var e = Spawner.SpawnBoss(this);
            entities[e.ID] = e;
            enemies.Add(e.ID);
        }

        /// <summary>
        /// Every room reports the shared static size, so DefaultWidth must be set before rooms are
        /// measured.
        /// </summary>
        public int Width
        {
            get { return Room.DefaultWidth; }
        }
        public int Height
        {
            get { return Room.DefaultHeight; }
        }

        /// <summary>
        /// Exposes the room's own generator, so any draw by callers shifts later spawn counts.
        /// </summary>
        public Random Random
        {
            get { return random; }
        }
        public Color Color { get { return color; } set { color = value; } }

        public Dictionary<long, Entity> Entities
        {
            get { return entities; }
        }
        public HashSet<long> Enemies
        {
            get { return enemies; }
        }
    }
}
