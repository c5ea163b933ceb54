/*
 * Pairs an entity with a flag telling whether that entity was removed.
 */
using PixelCrash.Entities;

namespace PixelCrash.GameModes
{
    struct EntityCommand
    {
        public Entity Entity;
        public bool Removed;

        public EntityCommand(Entity entity, bool removed)
        {
            Entity = entity;
            Removed = removed;
        }
    }   
}
