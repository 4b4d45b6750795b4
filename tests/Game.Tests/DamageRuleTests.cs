// The trait rule the fight's damage rests on (PlayerStateAttack and EnemyController.ApplyDamage multiply the attack by it).
using Xunit;
using static CombatEnums;

public class DamageRuleTests
{
    [Fact]
    public void EachTraitBeatsOneAndLosesToTheOther()
    {
        Assert.Equal(1f, GetDamageMultipler(Trait.Range, Trait.Range));
        Assert.Equal(1.5f, GetDamageMultipler(Trait.Melee, Trait.Range));
        Assert.Equal(1.5f, GetDamageMultipler(Trait.Magic, Trait.Melee));
        Assert.Equal(0.75f, GetDamageMultipler(Trait.Range, Trait.Melee));
    }
}
