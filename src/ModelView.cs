/*
 * Hosts the model viewer's interface and drives a ModelController. Init builds the animation list
 * panel, the selection buttons on the top anchor and the camera and queue controls on the bottom
 * anchor. DoUpdate does nothing until Init has run. After that it sends input either to the
 * UI-camera controls or to model rotation, applies the rotation, advances the animation queue and
 * draws world axes. When the controller reports a new enemy or hero, the animation names for its
 * fight style become buttons, and each button either plays its clip at once or adds it to the
 * queue. mAnimTimeLeft links PlayAnimation to the queue countdown.
 */
using System.Linq;
using UnityEngine;


public class ModelView : MonoBehaviour
{

    private UIGrid mAnimList;
    private GameObject mAnimsRoot;
    private UIButton mSelectBtnPrefab;
    private ModelController mModelController;
    private UIImageButton mHeroSelect;
    private UIImageButton mEnemySelect;
    private UIImageButton mHelmetSelect;
    private UIImageButton mLeftEquipmentSelect;
    private UIImageButton mRightEquipmentSelect;
    private CameraControls mCameraControls;
    /// <summary>
    /// Seconds left in the current clip. PlayAnimation sets it, and it only counts down while the
    /// queue is playing.
    /// </summary>
    private float mAnimTimeLeft = 0f;
    private AnimQueueControls mAnimQueueControls;
    private bool mInitialized = false;

    /// <summary>
    /// Cache filled lazily by Instance and cleared in Destroy.
    /// </summary>
    private static ModelView sInstance = null;

    /// <summary>
    /// The controller's creation callbacks are assigned before any selection button exists. Each
    /// equipment button passes the exact slot string that ModelController's switch matches.
    /// </summary>
    public void Init()
    {
        mAnimsRoot = HdResources.Instantiate<GameObject>("Core/Prefabs/ModelViewer/AnimList");
        Utils.SetParent(mAnimsRoot.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right).transform);
        mSelectBtnPrefab = HdResources.LoadAndGetComponent<UIButton>("Core/Prefabs/ModelViewer/Button");

        mModelController = new ModelController();
        mModelController.Init();
        mModelController.EnemyCreatedCallback = OnEnemyCreated;
        mModelController.HeroCreatedCallback = OnHeroCreated;

        //Top buttons
        mHeroSelect = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/Prefabs/ModelViewer/SelectHero");
        Utils.SetParent(mHeroSelect.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);
        mHeroSelect.SetOnPressed(mModelController.OnSelectHero, string.Empty);
        mEnemySelect = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/Prefabs/ModelViewer/SelectEnemy");
        Utils.SetParent(mEnemySelect.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);
        mEnemySelect.SetOnPressed(mModelController.OnSelectEnemy, string.Empty);

        mHelmetSelect = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/Prefabs/ModelViewer/HelmetSelect");
        Utils.SetParent(mHelmetSelect.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);
        mHelmetSelect.SetOnPressed(mModelController.OnSelectEquipment, "Helmet");
        mLeftEquipmentSelect = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/Prefabs/ModelViewer/LeftEquipmentSelect");
        Utils.SetParent(mLeftEquipmentSelect.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);
        mLeftEquipmentSelect.SetOnPressed(mModelController.OnSelectEquipment, "LeftHand");
        mRightEquipmentSelect = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/Prefabs/ModelViewer/RightEquipmentSelect");
        Utils.SetParent(mRightEquipmentSelect.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);
        mRightEquipmentSelect.SetOnPressed(mModelController.OnSelectEquipment, "RightHand");

        //Bottom buttons
        mCameraControls = new CameraControls();
        mCameraControls.ResetPressedCallback = OnResetPressed;
        var cameraControlsRoot = mCameraControls.Init();
        Utils.SetParent(cameraControlsRoot.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);

        mAnimQueueControls = new AnimQueueControls();
        var animQueueControlsRoot = mAnimQueueControls.Init();
        Utils.SetParent(animQueueControlsRoot.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);

        mInitialized = true;
    }

    /// <summary>
    /// Clearing sInstance makes the next Instance lookup search the scene again.
    /// </summary>
    public void Destroy()
    {
        Utils.DestroyGameObject(mAnimsRoot);
        Utils.DestroyGameObject(mHeroSelect.gameObject);
        Utils.DestroyGameObject(mEnemySelect.gameObject);
        Utils.DestroyGameObject(mHelmetSelect.gameObject);
        Utils.DestroyGameObject(mLeftEquipmentSelect.gameObject);
        Utils.DestroyGameObject(mRightEquipmentSelect.gameObject);

        mCameraControls.Destroy();
        mAnimQueueControls.Destroy();

        sInstance = null;
    }

    /// <summary>
    /// iPhone uses touch and every other platform uses mouse. Rotation is applied after input, so
    /// this frame's drag shows at once. The axes have length 1 at the origin: Y green, X red, Z
    /// blue.
    /// </summary>
    public void DoUpdate()
    {
        if (mInitialized == false)
            return;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ProcessTouchInput();
        }
        else
        {
            ProcessKeyboardMouseInput();
        }

        mModelController.UpdateRotation();
        UpdateAnimQueue();

        const float mskLineLength = 1f;
        Singleton<DebugRenderer>.Instance.Line3d(Vector3.zero, mskLineLength * Vector3.up, Color.green);
        Singleton<DebugRenderer>.Instance.Line3d(Vector3.zero, mskLineLength * Vector3.right, Color.red);
        Singleton<DebugRenderer>.Instance.Line3d(Vector3.zero, mskLineLength * Vector3.forward, Color.blue);
    }

    /// <summary>
    /// Searches the scene only while the cache is null, and returns null if no ModelView exists.
    /// </summary>
    public static ModelView Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType(typeof(ModelView)) as ModelView;
            }
            return sInstance;
        }

    }

    private void OnAnimationSelected(UIButton button, string buttonID, string animName)
    {
        if (mAnimQueueControls.QueueMode == true)
        {
            mAnimQueueControls.AddToQueue(animName);
        }
        else
        {
            PlayAnimation(animName);
        }
    }

    /// <summary>
    /// Replaces the whole grid, so buttons from the previous model's clips are dropped. It then
    /// calls the queue controls' delete handler with a null button and an empty id.
    /// </summary>
    private void InitAnimList(string[] animNames)
    {
        if (mAnimList != null)
            Object.Destroy(mAnimList.gameObject);

        mAnimList = (Instantiate(HdResources.Load("Core/Prefabs/ModelViewer/Items")) as GameObject).GetComponent<UIGrid>();
        Utils.SetParent(mAnimList.transform, mAnimsRoot.transform.Find("AnimationsBg"));

        foreach (var animName in animNames)
        {
            UIButton button = Instantiate(mSelectBtnPrefab) as UIButton;
            button.GetComponentInChildren<UILabel>().text = animName;
            Utils.SetParent(button.transform, mAnimList.transform);
            button.SetDelegate(OnAnimationSelected, animName);
        }
        mAnimList.Reposition();

        mAnimQueueControls.OnAnimQueueDelete(null, string.Empty);
    }

    /// <summary>
    /// Restarts the countdown at the clip's full length.
    /// </summary>
    private void PlayAnimation(string clipName)
    {
        mModelController.PlayAnimation(clipName);
        mAnimTimeLeft = mModelController.GetAnimationLength(clipName);
    }

    /// <summary>
    /// The countdown is clamped at zero. With 0.02 s left and a 0.033 s frame it becomes 0 and the
    /// next clip starts. An empty name means nothing plays, and the check repeats each frame while
    /// the timer stays at 0.
    /// </summary>
    private void UpdateAnimQueue()
    {
        if (mAnimQueueControls.QueuePlaying == false)
            return;

        mAnimTimeLeft = Mathf.Max(0f, mAnimTimeLeft - Time.deltaTime);
        if (Mathf.Approximately(mAnimTimeLeft, 0f))
        {
            string animName = mAnimQueueControls.MoveToNextAnim();
            if (animName != string.Empty)
            {
                PlayAnimation(animName);
            }
        }
    }

    /// <summary>
    /// Model input runs only while the left button is held, and GetMouseButtonDown is true only on
    /// the press frame. Camera controls get keyboard and mouse input every frame regardless.
    /// </summary>
    private void ProcessKeyboardMouseInput()
    {
        if (Input.GetMouseButton(0))
            ProcessInput(Input.mousePosition, new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")), Input.GetMouseButtonDown(0));

        mCameraControls.ProcessKeyboardMouseInput(camera);
    }

    /// <summary>
    /// Only the first touch counts, with sensitivity 0.5 in place of the default 3.
    /// </summary>
    private void ProcessTouchInput()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            ProcessInput(touch.position, touch.deltaPosition, touch.phase == TouchPhase.Began, 0.5f);
        }
    }

    /// <summary>
    /// Casts from the UI camera against the "NGUI" layer only, with the mask built by shifting 1 by
    /// that layer's index. A hit goes to the camera controls and a miss rotates the model.
    /// </summary>
    private void ProcessInput(Vector3 inputPos, Vector2 inputDeltaMotion, bool inputInitiatedthisFrame, float sensitivity = 3f)
    {
        Ray ray = Singleton<HdNGui>.Instance.Camera.ScreenPointToRay(inputPos);
        RaycastHit hit;
        bool hitSomething = Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("NGUI"));

        if (hitSomething == false)
        {
            mModelController.ProcessInput(inputDeltaMotion, inputInitiatedthisFrame, sensitivity);
        }
        else
        {
            mCameraControls.ProcessInput(camera, hit);
        }
    }

    /// <summary>
    /// Lists every asset in the enemy's fight-style folder and drops names containing "@" in any
    /// case, so "idle" stays and "p_ws@idle" is dropped.
    /// </summary>
    private void OnEnemyCreated(EnemyData enemy)
    {
        //Init animation buttons
        string[] anims = HdResources.LoadAll("BundleData/Animations/Minion/Generic/" + enemy.FightStyle.ToString())
                        .Select(x => x.name)
                        .Where(x => HdUtils.Contains(x, "@", System.StringComparison.OrdinalIgnoreCase) == false)
                        .ToArray();

        InitAnimList(anims);
    }

    /// <summary>
    /// Same filter as for enemies, over the hero animation folder for this fight style.
    /// </summary>
    private void OnHeroCreated(HeroData hero)
    {
        string[] anims = HdResources.LoadAll("BundleData/Animations/Hero/Generic/" + hero.FightStyle)
                        .Select(x => x.name)
                        .Where(x => HdUtils.Contains(x, "@", System.StringComparison.OrdinalIgnoreCase) == false)
                        .ToArray();
        InitAnimList(anims);
    }

    /// <summary>
    /// Enemy is checked before hero, matching PlayAnimation. Re-selecting the current entity
    /// rebuilds its model and clears any equipment swapped in. The camera is then copied from the
    /// scene object named "DefaultCameraTransform".
    /// </summary>
    private void OnResetPressed()
    {
        mModelController.ResetRotation();

        if (mModelController.CurrentEnemy != null)
        {
            mModelController.OnEnemySelected(null, string.Empty, mModelController.CurrentEnemy.Id);
        }
        else if (mModelController.CurrentHero != null)
        {
            mModelController.OnHeroSelected(null, string.Empty, mModelController.CurrentHero.ObjectId);
        }

        Utils.SetLocal(camera.transform, GameObject.Find("DefaultCameraTransform").transform);
    }
}
