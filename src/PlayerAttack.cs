/// <summary>
/// Immutable record of one player attack: power, power scratch, attack type, direction, angle,
/// parry angle tolerance and combo attack type. The constructor stores each argument exactly as
/// given. It does no validation, clamping or unit conversion, so an angle or tolerance of any sign
/// or size is kept. Every property only returns its field, so an instance keeps its values for its
/// whole life.
/// </summary>
public class PlayerAttack
{
    private float _attackPower;
    private float _attackPowerScratch;
    private CombatEnums.AttackType _type;
    private CombatEnums.Direction _direction;
    private float _angle;
    private float _parryAngleTolerance;
    private CombatEnums.ComboAttackType mComboAttackType;

    public PlayerAttack(float attackPower, float attackPowerScratch, CombatEnums.AttackType type, CombatEnums.Direction direction, float angle, float parryAngleTolerance, CombatEnums.ComboAttackType comboAttackType)
    {
        _attackPower = attackPower;
        _attackPowerScratch = attackPowerScratch;
        _type = type;
        _direction = direction;
        _angle = angle;
        _parryAngleTolerance = parryAngleTolerance;
        mComboAttackType = comboAttackType;
    }

    public float AttackPower
    {
        get { return _attackPower; }
    }

    public float AttackPowerScratch
    {
        get { return _attackPowerScratch; }
    }

    public CombatEnums.Direction Direction
    {
        get { return _direction; }
    }

    public CombatEnums.AttackType Type
    {
        get { return _type; }
    }

    public float Angle
    {
        get { return _angle; }
    }

    public float ParryAngleTolerance
    {
        get { return _parryAngleTolerance; }
    }

    public CombatEnums.ComboAttackType ComboAttackType
    {
        get { return mComboAttackType; }
    }
}
