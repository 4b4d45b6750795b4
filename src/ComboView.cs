/*
 * Runs a model viewer screen that lists the attack combos of the current enemy, shows a picked
 * combo's animations as a queue, and plays that queue clip after clip. Init builds all of its UI,
 * hands enemy selection to a ModelController and camera movement to CameraControls, and switches
 * AnimQueueControls into queue mode. When an enemy is created its combo ids fill a button list
 * that the search box filters, and choosing a combo rebuilds both the combo queue and the
 * animation queue. DoUpdate, idle until Init has run, routes pointer input to camera buttons or
 * model rotation, then advances the queue when the current clip's time runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ComboView : MonoBehaviour
{
    /// <summary>
    /// Found by a scene search on first access and cached; Destroy clears it so a later access
    /// searches again.
    /// </summary>
    private static ComboView sInstance = null;
    public static ComboView Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType(typeof(ComboView)) as ComboView;
            }
            return sInstance;
        }
    }

    /////
    /// UI ELEMENTS
    /// 
    private UILabel mComboName = null;
    /// <summary>
    /// Combo ids for the current enemy's fight style; null until an enemy has been created, which
    /// keeps OnInputChanged from filtering before then.
    /// </summary>
    private List<string> mAvailableCombos = null;
    private UIGrid mCombosList = null;
    private GameObject mCombosRoot = null;
    private UIButton mSelectBtnPrefab = null;
    private UIGrid mItemsPrefab = null;
    private UIImageButton mEnemySelect = null;
    private UIImageButton mReLoadCombos = null;
    private UIInput mSearchBox = null;

    private CameraControls mCameraControls = null;

    private ModelController mModelController = null;    

    // animation
    private float mAnimTimeLeft = 0f;

    private AnimQueueControls mAnimQueueControls = null;

    // animation/combo queue
    private UIGrid mComboQueueGrid = null;
    private UILabel mComboQueueEntryPrefab = null;

    private bool mInitialized = false;

    public void Init()
    {
        mCombosRoot = HdResources.Instantiate<GameObject>("Core/Prefabs/ModelViewer/AnimList");
        Utils.SetParent(mCombosRoot.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right).transform);

        mSelectBtnPrefab = HdResources.LoadAndGetComponent<UIButton>("Core/Prefabs/ModelViewer/Button");
        mItemsPrefab = HdResources.LoadAndGetComponent<UIGrid>("Core/Prefabs/ModelViewer/Items");        

        mModelController = new ModelController();
        mModelController.Init();
        mModelController.EnemyCreatedCallback = OnEnemyCreated;

        mComboName = HdResources.InstantiateAndGetComponent<UILabel>("Core/Prefabs/ModelViewer/ComboName");
        Utils.SetParent(mComboName.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);

        mEnemySelect = HdResources.InstantiateAndGetComponent<UIImageButton>("Core/Prefabs/ModelViewer/SelectEnemy");
        Utils.SetParent(mEnemySelect.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).transform);
        mEnemySelect.SetOnPressed(mModelController.OnSelectEnemy);

        mComboQueueEntryPrefab = HdResources.LoadAndGetComponent<UILabel>("Core/Prefabs/ModelViewer/ComboQueueEntry");
        CreateComboQueueGrid();

        mCameraControls = new CameraControls();
        mCameraControls.ResetPressedCallback = OnResetPressed;
        GameObject camControls = mCameraControls.Init();
        Utils.SetParent(camControls.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);

        mAnimQueueControls = new AnimQueueControls();
        GameObject animControls = mAnimQueueControls.Init();
        // QueueMode starts false on a new AnimQueueControls, so this toggle switches it on and
        // enables the Play and Delete buttons.
        if (!mAnimQueueControls.QueueMode)
        {
            mAnimQueueControls.OnAnimQueueToggle(null, string.Empty);
        }
        Utils.SetParent(animControls.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);        

        mSearchBox = HdResources.InstantiateAndGetComponent<UIInput>("Core/Prefabs/ModelViewer/SearchBox");
        Utils.SetParent(mSearchBox.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);
        // Directs the search box's messages to this object, where OnInputChanged handles them.
        mSearchBox.eventReceiver = this.gameObject;

        mInitialized = true;
    }

    public void Destroy()
    {
        Utils.DestroyGameObject(mCombosRoot);
        Utils.DestroyGameObject(mComboName.gameObject);
        Utils.DestroyGameObject(mEnemySelect.gameObject);
        Utils.DestroyGameObject(mSearchBox.gameObject);
        Utils.DestroyGameObject(mComboQueueGrid.gameObject);

        mCameraControls.Destroy();
        mAnimQueueControls.Destroy();

        sInstance = null;
    }

    public void DoUpdate()
    {
        if (!mInitialized)
        {
            return;
        }

        // iPhone builds read the first touch; every other platform reads mouse and keyboard.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ProcessTouchInput();
        }
        else
        {
            ProcessKeyboardMouseInput();
        }

        // Input runs first so rotation applied this frame already reflects this frame's drag.
        mModelController.UpdateRotation();
        UpdateAnimQueue();
    }

    public void OnInputChanged(UIInput searchBox)
    {
        if (mAvailableCombos != null)
        {
            // Filters the full list each time rather than the last filtered one, so deleting
            // characters brings combos back; matching ignores case, e.g. "kick" keeps "LowKick".
            InitCombosList(mAvailableCombos.Where(x => HdUtils.Contains(x, searchBox.text, System.StringComparison.OrdinalIgnoreCase)).ToList());
        }
    }

    private void InitCombosList(List<string> comboNames)
    {
        if (mCombosList != null)
        {
            // The old list is destroyed before a new one is built so filtered lists never stack on
            // each other.
            UnityEngine.Object.Destroy(mCombosList.gameObject);
        }

        mCombosList = UnityEngine.Object.Instantiate(mItemsPrefab) as UIGrid;
        // Scrolls the draggable panel back to its start so a shorter filtered list is not left
        // scrolled out of view.
        mCombosRoot.transform.Find("AnimationsBg").GetComponent<UIDraggablePanel>().ResetPosition();
        Utils.SetParent(mCombosList.transform, mCombosRoot.transform.Find("AnimationsBg"));

        foreach (string comboName in comboNames)
        {
            UIButton button = UnityEngine.Object.Instantiate(mSelectBtnPrefab) as UIButton;
            button.GetComponentInChildren<UILabel>().text = comboName;

            Utils.SetParent(button.transform, mCombosList.transform);
            // The combo name is passed back as data, which OnComboSelected receives as its third
            // argument.
            button.SetDelegate(OnComboSelected, comboName);
        }
    }

    private void PlayAnimation(string clipName)
    {
        mModelController.PlayAnimation(clipName);

        // Remaining time that UpdateAnimQueue counts down before moving on to the next queued
        // clip.
        mAnimTimeLeft = mModelController.GetAnimationLength(clipName);
    }

    private void UpdateAnimQueue()
    {   // if queue play is on, then we don't advance to the next animation in the queue until the current anim has finished playing
        if (!mAnimQueueControls.QueuePlaying)
        {
            return;
        }

        // Clamping at zero lets Approximately match once the clip has run out; e.g. a 1.2 s clip
        // at 60 fps advances after about 72 frames.
        mAnimTimeLeft = Mathf.Max(0f, mAnimTimeLeft - Time.deltaTime);
        if (Mathf.Approximately(mAnimTimeLeft, 0f))
        {            
            string animName = mAnimQueueControls.MoveToNextAnim();
            // An empty name means the queue ran out without looping, and MoveToNextAnim has
            // already cleared QueuePlaying, so the next frame returns early.
            if (animName != string.Empty)
            {
                PlayAnimation(animName);
            }
        }
    }

    private void OnComboSelected(UIButton button, string buttonID, string comboName)
    {
        // The combo queue grid is destroyed and recreated, and the animation queue is cleared, so
        // only the selected combo's entries remain.
        Utils.DestroyGameObject(mComboQueueGrid.gameObject);
        CreateComboQueueGrid();
        mAnimQueueControls.OnAnimQueueDelete(null, string.Empty);

        // Looks up the combo under the current enemy's fight style; the buttons only exist after
        // OnEnemyCreated, so CurrentEnemy has been set by then.
        List<EnemyAttackInterpolatorData> comboAttacks = Singleton<HdEnemyDataManager>.Instance.GetComboDataById(mModelController.CurrentEnemy.FightStyle.ToString(), comboName).ComboAttacks.ToList();
        foreach (EnemyAttackInterpolatorData comboAttack in comboAttacks)
        {
            AddToComboQueue(comboAttack.ObjectId);

            // ignore the overshoot, because these would be displayed the same for multiple overshoots of the same attack, which would be confusing, since they are equivalent
            mAnimQueueControls.AddToQueue(comboAttack.AttackEasy.AnimPreparation);
            // AddToQueue skips names already queued, so an animation shared by several attacks
            // appears only once.
            mAnimQueueControls.AddToQueue(comboAttack.AttackEasy.AnimExecution);
            mAnimQueueControls.AddToQueue(comboAttack.AttackEasy.AnimOvershoot);
            mAnimQueueControls.AddToQueue(comboAttack.AttackEasy.AnimStanceOut);
        }

        mComboName.text = comboName;
    }

    private void ProcessKeyboardMouseInput()
    {
        if (Input.GetMouseButton(0))
        {
            // The mouse axes give this frame's motion, and GetMouseButtonDown is true only on the
            // first frame of a press.
            ProcessInput(Input.mousePosition, new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")), Input.GetMouseButtonDown(0));
        }

        // Keyboard camera movement runs whether or not the mouse button is held.
        mCameraControls.ProcessKeyboardMouseInput(camera);
    }

    private void ProcessTouchInput()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            // Touch passes a sensitivity of 0.5 instead of the default 3.
            ProcessInput(touch.position, touch.deltaPosition, touch.phase == TouchPhase.Began, 0.5f);
        }
    }

    private void ProcessInput(Vector3 inputPos, Vector2 inputDeltaMotion, bool inputInitiatedthisFrame, float sensitivity = 3f)
    {
        Ray ray = Singleton<HdNGui>.Instance.Camera.ScreenPointToRay(inputPos);
        RaycastHit hit;
        // The ray is cast from the UI camera against the NGUI layer only: a hit means the pointer
        // is over UI and goes to the camera buttons, otherwise the motion rotates the model.
        bool hitUI = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("NGUI"));

        if (!hitUI)
        {
            mModelController.ProcessInput(inputDeltaMotion, inputInitiatedthisFrame, sensitivity);
        }
        else
        {
            mCameraControls.ProcessInput(camera, hit);
        }
    }

    private void OnEnemyCreated(EnemyData enemy)
    {
        // Keeps the full id list so search filtering can always start from every combo.
        mAvailableCombos = Singleton<HdEnemyDataManager>.Instance.GetComboDataByFightStyle(enemy.FightStyle.ToString()).Select(x => x.ObjectId).ToList();
        InitCombosList(mAvailableCombos);
    }

    private void CreateComboQueueGrid()
    {
        mComboQueueGrid = HdResources.InstantiateAndGetComponent<UIGrid>("Core/Prefabs/ModelViewer/AnimQueueGrid");
        Utils.SetParent(mComboQueueGrid.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Left).transform);
    }

    private void AddToComboQueue(string comboName)
    {
        UILabel entry = (Instantiate(mComboQueueEntryPrefab.gameObject) as GameObject).GetComponent<UILabel>();
        entry.text = comboName;

        Utils.SetParent(entry.transform, mComboQueueGrid.transform);
        mComboQueueGrid.Reposition();
    }

    private void OnResetPressed()
    {
        mModelController.ResetRotation();
        if (mModelController.CurrentEnemy != null)
        {
            // Selects the current enemy again by its id.
            mModelController.OnEnemySelected(null, string.Empty, mModelController.CurrentEnemy.Id);
        }

        // Copies the pose of the scene object named DefaultCameraTransform, which must exist, and
        // clears the search text.
        Utils.SetLocal(camera.transform, GameObject.Find("DefaultCameraTransform").transform);
        mSearchBox.text = string.Empty;
    }
}
