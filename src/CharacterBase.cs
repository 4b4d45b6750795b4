/*
 * The common type of the fight's characters: IPlayerController and IEnemyController inherit it,
 * and PlayerController and EnemyController implement it.
 */
public interface CharacterBase
{
}
