/*
 * Backs a model viewer. It fills a centre list with buttons for enemies, heroes or equipment and
 * builds the chosen model with AnimationUtil attached. It attaches equipment to named nodes, spins
 * the model from input and plays clips resolved from fight-style data. CurrentEnemy and
 * CurrentHero are set so that at most one is non-null, and mModel is the shared model every other
 * method reads. Init must come before any list is shown. Enemy creation goes through two async
 * loads before OnEnemyCreated fires EnemyCreatedCallback, while hero creation finishes within the
 * selection call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModelController
{
    /// <summary>
    /// Helmet through RightHand are 0 to 2, and COUNT equals 3, the number of slots. NONE sits
    /// after COUNT, outside that range.
    /// </summary>
    public enum EquipmentType
    {
        Helmet = 0,
        LeftHand,
        RightHand,
        COUNT,

        NONE,
    }

    public EnemyData CurrentEnemy { get; private set; }
    public HeroData CurrentHero { get; private set; }

    public System.Action<EnemyData> EnemyCreatedCallback { private get; set; }
    /// <summary>
    /// CreateHero calls this without a null check, so it must be assigned before any hero is
    /// selected.
    /// </summary>
    public System.Action<HeroData> HeroCreatedCallback { private get; set; }

    /// <summary>
    /// Turns accumulated input into degrees in UpdateRotation.
    /// </summary>
    private static readonly float mskRotationSpeed = 5f;

    /// <summary>
    /// Unscaled accumulated yaw input, set by ProcessInput and zeroed by ResetRotation.
    /// </summary>
    private float mUpRotation = 0f;
    private GameObject mModel;
    private GameObject mHelmet;
    private GameObject mLeftEquipment;
    private GameObject mRightEquipment;
    private UIGrid mCenterList;
    private GameObject mCenterListRoot;
    /// <summary>
    /// Slot name stored by OnSelectEquipment and matched by OnEquipmentSelected when an item is
    /// picked.
    /// </summary>
    private string mEquipmentTypeBeingChanged = null;

    public void Init()
    {
        mCenterListRoot = HdResources.Instantiate<GameObject>("Core/Prefabs/ModelViewer/CenterList");
        Utils.SetParent(mCenterListRoot.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
        SetCenterListActive(false);
    }

    public void Destroy()
    {
        Utils.DestroyGameObject(mCenterListRoot);
    }

    /// <summary>
    /// SetCenterListActive(true) replaces mCenterList with a fresh grid, so these buttons never
    /// pile up on an earlier list. Each button passes the enemy Id to OnEnemySelected.
    /// </summary>
    public void OnSelectEnemy(UIImageButton button, string data)
    {
        SetCenterListActive(true);

        UIButton selectButtonPrefab = HdResources.LoadAndGetComponent<UIButton>("Core/Prefabs/ModelViewer/Button");
        foreach (var entry in Singleton<HdEnemyDataManager>.Instance.DataList)
        {
            UIButton button1 = Object.Instantiate(selectButtonPrefab) as UIButton;
            button1.GetComponentInChildren<UILabel>().text = entry.Id;
            Utils.SetParent(button1.transform, mCenterList.transform);
            button1.SetDelegate(OnEnemySelected, entry.Id);
        }
    }

    /// <summary>
    /// Only "LeftHand" and "RightHand" get a Weapon and Shield filter. For any other slot name the
    /// array stays empty, Contains matches nothing and the list shows no buttons.
    /// </summary>
    public void OnSelectEquipment(UIImageButton button, string equipmentType)
    {
        mEquipmentTypeBeingChanged = equipmentType;

        SetCenterListActive(true);

        ItemEquippable.EquipType[] equipTypes = new ItemEquippable.EquipType[0];
        if (equipmentType == "LeftHand" || equipmentType == "RightHand")
        {
            equipTypes = new ItemEquippable.EquipType[] { ItemEquippable.EquipType.Weapon, ItemEquippable.EquipType.Shield };
        }

        UIButton selectButtonPrefab = HdResources.LoadAndGetComponent<UIButton>("Core/Prefabs/ModelViewer/Button");
        foreach (var itemData in Singleton<HdItemDataManager>.Instance.DataList)
        {
            if (equipTypes.Contains(ItemData.GetEquipType(itemData)))
            {
                UIButton button1 = Object.Instantiate(selectButtonPrefab) as UIButton;
                button1.GetComponentInChildren<UILabel>().text = itemData.ObjectID;
                Utils.SetParent(button1.transform, mCenterList.transform);
                button1.SetDelegate(OnEquipmentSelected, itemData.ObjectID);
            }
        }

        mCenterList.Reposition();
    }

    /// <summary>
    /// Adds skinned and static meshes, then divides each index count by three. A mesh with 36
    /// indices counts as 12 triangles. A mesh shared by two renderers is counted twice.
    /// </summary>
    public int CalculateTriangleCount()
    {
        if (mModel == null)
            return 0;

        var meshes = new List<Mesh>();
        meshes.AddRange(mModel.GetComponentsInChildren<SkinnedMeshRenderer>().Select(x => x.sharedMesh));
        meshes.AddRange(mModel.GetComponentsInChildren<MeshFilter>().Select(x => x.sharedMesh));
        return meshes.Select(x => x.triangles.Length / 3).Sum();
    }

    /// <summary>
    /// Each activation rebuilds the grid and resets the scroll panel, so the list always opens
    /// empty and at its start.
    /// </summary>
    public void SetCenterListActive(bool active)
    {
        NGUITools.SetActive(mCenterListRoot, active);
        if (active == true)
        {
            var bgList = mCenterListRoot.transform.Find("CenterListBg");
            CreateChildList(ref mCenterList, bgList);

            bgList.GetComponent<UIDraggablePanel>().ResetPosition();
        }
    }

    /// <summary>
    /// The enemy is checked first. The hero's clip path comes from combat data keyed by its fight
    /// style as a string. With neither set, nothing plays.
    /// </summary>
    public void PlayAnimation(string clipName)
    {
        if (CurrentEnemy != null)
        {
            mModel.GetComponent<AnimationUtil>().Play(CurrentEnemy.EnemyFightStyle.GetAnimClipPath(clipName));
        }
        else if (CurrentHero != null)
        {
            var combatData = Main.Instance.playerProfile.PlayerManager.PlayerCombatDataManager.GetDataById(CurrentHero.FightStyle.ToString());
            string animClipPath = combatData.GetAnimClipPath(clipName);
            mModel.GetComponent<AnimationUtil>().Play(animClipPath);
        }
    }

    /// <summary>
    /// Looks the clip up by the bare name on the model's Animation component, so that name must
    /// already exist there.
    /// </summary>
    public float GetAnimationLength(string clipName)
    {
        var clip = mModel.animation.GetClip(clipName);
        return clip.length;
    }

    /// <summary>
    /// Only motion that is mostly horizontal spins the model. For a delta of (4, 1) at sensitivity
    /// 3, mUpRotation drops by 12, which becomes -60 degrees in UpdateRotation. A press that starts
    /// off the UI also closes an open list.
    /// </summary>
    public void ProcessInput(Vector2 inputDeltaMotion, bool inputInitiatedthisFrame, float sensitivity = 3f)
    {
        if (Mathf.Abs(inputDeltaMotion.x) > Mathf.Abs(inputDeltaMotion.y))
            mUpRotation -= sensitivity * inputDeltaMotion.x;

        if (inputInitiatedthisFrame)
        {
            if (NGUITools.GetActive(mCenterListRoot))
            {
                SetCenterListActive(false);
            }
        }
    }

    public void ResetRotation()
    {
        mUpRotation = 0f;
    }

    /// <summary>
    /// Parents first and then applies the local transform, so childTransform is relative to the
    /// attach node.
    /// </summary>
    private static void AttachToModel(GameObject baseModel, GameObject childModel, string attachPoint, HdSQT childTransform)
    {
        Utils.SetParent(childModel.transform, GetNode(attachPoint, baseModel).transform);
        Utils.SetLocal(childModel.transform, childTransform);
    }

    /// <summary>
    /// Returns the first transform under rootNode, in GetComponentsInChildren order, whose
    /// GameObject name matches exactly. Returns null when nothing matches or the root is null.
    /// </summary>
    private static GameObject GetNode(string nodeName, GameObject rootNode)
    {
        if (rootNode == null)
            return null;

        Transform[] rootNodeChildrenTransforms = rootNode.GetComponentsInChildren<Transform>()
                                                    .Where(x => x != rootNode)
                                                    .ToArray();

        foreach (Transform childT in rootNodeChildrenTransforms)
        {
            if (childT.gameObject.name == nodeName)
                return childT.gameObject;
        }

        return null;
    }

    /// <summary>
    /// child is passed by ref so the caller's field points at the new grid. Destroying the old grid
    /// removes its buttons with it.
    /// </summary>
    private void CreateChildList(ref UIGrid child, Transform parent)
    {
        if (child != null)
            Object.Destroy(child.gameObject);

        child = (Object.Instantiate(HdResources.Load("Core/Prefabs/ModelViewer/Items")) as GameObject).GetComponent<UIGrid>();
        Utils.SetParent(child.transform, parent);

        child.Reposition();
    }

    /// <summary>
    /// Also used by OnResetPressed with a null button to rebuild the current enemy. ClearAll runs
    /// once LoadFightStyle returns, whether or not its callback has run by then.
    /// </summary>
    public void OnEnemySelected(UIButton button, string buttonID, string data)
    {
        Utils.DestroyGameObject(mModel);

        Main.Instance.CurrentGameMode.EnemyFightStyleDataManager.LoadFightStyle(Singleton<HdEnemyDataManager>.Instance.GetEntry(data), () =>
        {
            CreateEnemyAsync(data);
        });

        Singleton<ResourceManager>.Instance.ClearAll();

        SetCenterListActive(false);
    }

    /// <summary>
    /// Wraps the single id in a one-item list for the batch loader.
    /// </summary>
    private void CreateEnemyAsync(string id)
    {
        var idList = new List<string>(1);
        idList.Add(id);
        Singleton<HdEnemyDataManager>.Instance.LoadEnemiesAsync(idList, OnEnemyCreated);
    }

    /// <summary>
    /// Equip parents each item under mModel, so destroying the model also destroys its equipment.
    /// Slots with an empty path are skipped.
    /// </summary>
    private void OnEnemyCreated(EnemyData currentEnemy, object userData)
    {
        CurrentEnemy = currentEnemy;
        CurrentHero = null;

        if (mModel != null)
            GameObject.Destroy(mModel);

        mModel = HdResources.Instantiate<GameObject>(CurrentEnemy.EnemyVisual.EnemyBody);
        mModel.AddComponent<EventListener>();
        mModel.AddComponent<AnimationUtil>();

        if (CurrentEnemy.EnemyVisual.EnemyHelmet != string.Empty)
        {
            Equip(ref mHelmet, CurrentEnemy.EnemyVisual.EnemyHelmet, EquipmentType.Helmet);
        }

        if (CurrentEnemy.EnemyVisual.EnemyLeftHand != string.Empty)
        {
            Equip(ref mLeftEquipment, CurrentEnemy.EnemyVisual.EnemyLeftHand, EquipmentType.LeftHand);
        }

        if (CurrentEnemy.EnemyVisual.EnemyRightHand != string.Empty)
        {
            Equip(ref mRightEquipment, CurrentEnemy.EnemyVisual.EnemyRightHand, EquipmentType.RightHand);
        }

        if (EnemyCreatedCallback != null)
            EnemyCreatedCallback(CurrentEnemy);
    }

    /// <summary>
    /// Any slot name other than the three cases does nothing beyond closing the list.
    /// </summary>
    private void OnEquipmentSelected(UIButton button, string buttonID, string equipmentID)
    {
        SetCenterListActive(false);

        switch (mEquipmentTypeBeingChanged)
        {
            case "Helmet":
                {
                    ChangeEquipment(ref mHelmet, equipmentID, EquipmentType.Helmet);
                }
                break;

            case "LeftHand":
                {
                    ChangeEquipment(ref mLeftEquipment, equipmentID, EquipmentType.LeftHand);
                }
                break;

            case "RightHand":
                {
                    ChangeEquipment(ref mRightEquipment, equipmentID, EquipmentType.RightHand);
                }
                break;
        }
    }

    /// <summary>
    /// Needs a model to attach to. The old item in the slot is destroyed before the new one is
    /// made, and the first path of the first asset info is used. An item that is not an
    /// ItemEquippable logs an error and leaves the slot unchanged.
    /// </summary>
    private void ChangeEquipment(ref GameObject currentEquipmentBeingChanged, string equipmentID, EquipmentType equipmentType)
    {
        if (mModel == null)
        {
            HdDebug.Warning("There's no model in the scene to attach to");
            return;
        }

        var data = Singleton<HdItemDataManager>.Instance.GetDataById(equipmentID);
        ItemEquippable itemEquippable = data as ItemEquippable;

        if (itemEquippable != null)
        {
            Object.Destroy(currentEquipmentBeingChanged);
            Equip(ref currentEquipmentBeingChanged, itemEquippable.AssetInfo[0].Paths[0], equipmentType);
        }
        else
        {
            HdDebug.Error("Attaching equipment failed");
        }
    }

    /// <summary>
    /// The slot picks the node name. COUNT and NONE leave attachPoint empty. The new object gets a
    /// default-constructed HdSQT as its local transform under that node.
    /// </summary>
    private void Equip(ref GameObject currentEquipmentBeingChanged, string equipmentPath, EquipmentType equipmentType)
    {
        currentEquipmentBeingChanged = HdResources.Instantiate<GameObject>(equipmentPath);

        HdSQT xForm = new HdSQT();
        string attachPoint = string.Empty;
        switch (equipmentType)
        {
            case EquipmentType.Helmet:
                {
                    attachPoint = "pos_helmet";
                }
                break;

            case EquipmentType.LeftHand:
                {
                    attachPoint = "pos_L_hand";
                }
                break;

            case EquipmentType.RightHand:
                {
                    attachPoint = "pos_R_hand";
                }
                break;
        }

        AttachToModel(mModel, currentEquipmentBeingChanged, attachPoint, xForm);
    }

    public void OnSelectHero(UIImageButton button, string data)
    {
        SetCenterListActive(true);

        UIButton selectButtonPrefab = HdResources.LoadAndGetComponent<UIButton>("Core/Prefabs/ModelViewer/Button");
        foreach (var entry in Singleton<HdHeroDataManager>.Instance.DataList)
        {
            UIButton button1 = Object.Instantiate(selectButtonPrefab) as UIButton;
            button1.GetComponentInChildren<UILabel>().text = entry.ObjectId;
            Utils.SetParent(button1.transform, mCenterList.transform);
            button1.SetDelegate(OnHeroSelected, entry.ObjectId);
        }
    }

    /// <summary>
    /// Unlike the enemy path, the model exists by the time CreateHero returns, and ClearAll runs
    /// after it is built.
    /// </summary>
    public void OnHeroSelected(UIButton button, string buttonID, string data)
    {
        SetCenterListActive(false);
        Utils.DestroyGameObject(mModel);
        CreateHero(data);

        Singleton<ResourceManager>.Instance.ClearAll();
    }

    /// <summary>
    /// The hero's model is the first asset path of its DefaultModel item, read as an ItemArmor. No
    /// equipment is attached here.
    /// </summary>
    private void CreateHero(string id)
    {
        CurrentEnemy = null;
        CurrentHero = Singleton<HdHeroDataManager>.Instance.GetDataById(id);

        var item = (Singleton<HdItemDataManager>.Instance.GetDataById(CurrentHero.DefaultModel) as ItemArmor);
        mModel = HdResources.Instantiate<GameObject>(item.AssetInfo[0].Paths[0]);
        mModel.AddComponent<EventListener>();
        mModel.AddComponent<AnimationUtil>();

        HeroCreatedCallback(CurrentHero);
    }

    /// <summary>
    /// Sets an absolute rotation about world up each frame. mUpRotation -12 becomes -60 degrees.
    /// </summary>
    public void UpdateRotation()
    {
        if (mModel == null)
            return;

        mModel.transform.rotation = Quaternion.AngleAxis(mUpRotation * mskRotationSpeed, Vector3.up);
    }
}
