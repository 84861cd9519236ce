// What an achievement counts.
public enum AchievementType
{
    none,
    score,
    playedGames,
    undo,
    destroyedRows,
    destroyedCols,
    destroyedDoubles,
    destroyedTriples,
    destroyedQuads
}
