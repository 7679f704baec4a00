/*
 * Contract for a player-progress object that exposes one parameterless Sync operation.
 */
namespace Core.Gameplay {
    public interface IPlayerProgress {
        void Sync();
    }
}
