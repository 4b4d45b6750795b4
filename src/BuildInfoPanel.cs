using UnityEngine;

public class BuildInfoPanel
{
	// PRIVATE MEMBERS

	private GameObject mPanel = null;
	private GameObject mParent = null;
	private float mTime = 0;
	private float mTimeOut;

	// PUBLIC INTERFACE

	/// <summary>
	/// Initializes a new instance of the class.
	/// </summary>
	/// <param name="parent">Parent.</param>
	public BuildInfoPanel(GameObject parent)
	{
		mTime = 0f;
		mParent = parent;
		SetVisible(true, 3f); //Having a time out is usually a good idea so that the panel is not accidentally left visible for retail builds
	}

	/// <summary>
	/// Determines whether this instance is visible.
	/// </summary>
	/// <returns><c>true</c> if this instance is visible; otherwise, <c>false</c>.</returns>
	public bool IsVisible()
	{
		return mPanel != null;
	}

	/// <summary>
	/// Toggles the visibility.
	/// </summary>
	public void ToggleVisibility()
	{
		SetVisible(!IsVisible());
	}

	/// <summary>
	/// Sets the visibility.
	/// </summary>
	/// <param name="isVisible">If set to <c>true</c> is visible.</param>
	public void SetVisible(bool isVisible)
	{
		SetVisible(isVisible, -1f);
	}

	/// <summary>
	/// Sets the visibility.
	/// </summary>
	/// <param name="isVisible">If set to <c>true</c> is visible.</param>
	/// <param name="timeOut">Time out.</param>
	public void SetVisible(bool isVisible, float timeOut)
	{
		mTimeOut = timeOut;
		mTime = 0f;

		if (isVisible == false)
		{
			GameObject.Destroy(mPanel);
			mPanel = null;
		}
		else
		{
			if (mPanel != null)
			{
				GameObject.Destroy(mPanel);
			}
			mPanel = Object.Instantiate(HdResources.Load("Core/Prefabs/BuildInfoPanel", null)) as GameObject;
			HdGameObjectUtils.AddChild(mParent, mPanel);
			mPanel.transform.localPosition = new Vector3(0f, 0f, -100f);
			mPanel.transform.localScale = Vector3.one;

			GameObject textChild = HdGameObjectUtils.FindChildRecursively(mPanel, "Text");
			UILabel namesLabel = textChild.GetComponent<UILabel>();

			string buildType = "unknown";

			buildType = "Final"; //Always show final
			buildType += " Cache";

			if (namesLabel != null)
			{
				string allLines = string.Empty;
				allLines += string.Format("Project Name: {0}\n", HdBuildInfo.kProjectName);
				allLines += string.Format("Build Type: {0}\n", buildType);
				allLines += string.Format("Version: {0}\n", HdBuildInfo.kVersion);
				allLines += string.Format("Cache Stage: {0}\n", (HdConfigData.LoadDataFromServer) ? HdConfigData.StagingFolder : "N/A");
				allLines += string.Format("Download Url: {0}\n", (HdConfigData.LoadDataFromServer) ? HdConfigData.GetDownloadUrl(CacheManager.ReadS3FolderMappingFile()) : "N/A");
				allLines += string.Format("User: {0}\n", HdBuildInfo.kUser);
				allLines += string.Format("Host: {0}\n", HdBuildInfo.kHost);
				allLines += string.Format("UK Date: {0} {1}\n", HdBuildInfo.kUkTime, HdBuildInfo.kUkDate);
				allLines += string.Format("IST Date: {0} {1}\n", HdBuildInfo.kIstTime, HdBuildInfo.kIstDate);
				allLines += string.Format("PST Date: {0} {1}\n", HdBuildInfo.kPstTime, HdBuildInfo.kPstDate);
				allLines += string.Format("Unity Version: {0}\n", HdBuildInfo.kUnityVersion);
				allLines += string.Format("Changelist: {0}\n", HdBuildInfo.kChangelist);
				namesLabel.text = allLines;
			}
		}
	}

	~BuildInfoPanel()
	{
	}

	/// <summary>
	/// Update the specified deltaTime.
	/// </summary>
	/// <param name="deltaTime">Delta time.</param>
	public void Update(float deltaTime)
	{
		if (mPanel == null)
		{
			return;
		}

		if (mTimeOut >= 0)
		{
			mTime += deltaTime;
			if (mTime >= mTimeOut)
			{
				SetVisible(false);
			}
		}
	}
}
