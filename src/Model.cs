/*
 * Shows the current player's character model under a spawn point, sets a blood decal per body part
 * by remaining health, and loops one animation. Init must run before UnparentModel or Rotate,
 * because it fills _body. The spawner object is shared with the player manager, so Destroy only
 * detaches and deactivates it and does not free it.
 */
using UnityEngine;


[System.Serializable]
public class Model
{
    public string _animation;
    public float _animationTime;
    public Texture2D _bloodTexture0;
    public Texture2D _bloodTexture1;
    public Texture2D _bloodTexture2;
    public Texture2D _bloodTexture3;

    private ModelSpawner _modelSpawner;
    private GameObject _body;

    private float _baseHp;
    private float _currentHp;
    private Transform _spawnPoint;

    private Animation mAnimation;

    /// <summary>
    /// The spawner comes from the current player, not from owner or visual. Textures are set before
    /// AnimationUtil.Init and Play. The clip path is a fixed folder plus the "p_ws@" prefix plus
    /// _animation.
    /// </summary>
    public void Init(GameObject owner, PlayerConfig.PlayerVisual visual, Transform spawnPoint, float curHp, float baseHp, bool applyDamageTexture)
    {
        _modelSpawner = Main.Instance.playerProfile.PlayerManager.CurrentPlayer.Model;
        _modelSpawner.SetActive(true, true);

        _baseHp = baseHp;
        _currentHp = curHp;
        _spawnPoint = spawnPoint;

        _body = _modelSpawner.ModelInstance;
        _body.transform.parent = _spawnPoint;
        Utils.ResetXform(_body.transform);

        if (applyDamageTexture)
        {
            SetDamageTexture();
        }

        _modelSpawner.AnimationUtil.Init();

        _modelSpawner.AnimationUtil.Play("BundleData/Animations/Hero/Generic/WeaponAndShield/p_ws@" + _animation, _animationTime, WrapMode.Loop);
    }

    public void UnparentModel()
    {
        _body.transform.parent = null;
    }

    public void Destroy()
    {
        if (_modelSpawner != null)
        {
            _modelSpawner.SetParent(null);
            _modelSpawner.SetActive(false, true);
        }
    }

    public void EquipItem(ItemEquippable item)
    {
    }

    /// <summary>
    /// Adds angle to the body's current local yaw, so repeated calls accumulate.
    /// </summary>
    public void Rotate(float angle)
    {
        Vector3 euler = _body.transform.localEulerAngles;
        euler.y += angle;

        _body.transform.localEulerAngles = euler;
    }

    /// <summary>
    /// Calls run from the highest threshold down, so the last call whose threshold is met decides
    /// the final decal. Example with base 100 and current 50: the body passes 100, 85 and 65 but
    /// not 45, so it ends on _bloodTexture2; the head passes 100, 80 and 60 but not 40, so it ends
    /// on _bloodTexture3.
    /// </summary>
    private void SetDamageTexture()
    {
        if (Singleton<HdPlatform>.Instance.ViolenceEnabled)
        {
            Transform model1 = _modelSpawner.ModelBodyInstance.transform;
            Transform model2 = _modelSpawner.ModelHeadInstance.transform;

            DamageLevel(1.00f, 0, model1, _bloodTexture0);
            DamageLevel(1.00f, 0, model2, _bloodTexture0);
            DamageLevel(0.85f, 0, model1, _bloodTexture1);
            DamageLevel(0.80f, 0, model2, _bloodTexture2);
            DamageLevel(0.65f, 0, model1, _bloodTexture2);
            DamageLevel(0.60f, 0, model2, _bloodTexture3);
            DamageLevel(0.45f, 0, model1, _bloodTexture2);
            DamageLevel(0.40f, 0, model2, _bloodTexture3);
            DamageLevel(0.25f, 0, model1, _bloodTexture3);
            DamageLevel(0.20f, 0, model2, _bloodTexture3);
        }
    }

    /// <summary>
    /// dmgHp is a fraction of base HP, scaled here to an absolute value. With 0.85 and base 200 the
    /// threshold is 170, so the texture applies when current HP is 170 or less. Only material slot
    /// materialIndex changes, and a missing model is skipped.
    /// </summary>
    private void DamageLevel(float dmgHp, int materialIndex, Transform model, Texture2D tex)
    {
        if (model != null)
        {
            dmgHp *= _baseHp;
            if (_currentHp <= dmgHp)
            {
                model.renderer.materials[materialIndex].TrySetTexture("_DecalMap", tex);
            }
        }
    }
}
