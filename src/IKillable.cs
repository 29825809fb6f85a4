// Marks what can be killed; LevelGoal carries it.
public interface IKillable {
}
