/*
 * Three states a gameplay session can be in: paused, finished or in progress.
 */
namespace Core.Gameplay {
    public enum GameplayState {
        Paused,
        Finished,
        InProgress
    }
}
