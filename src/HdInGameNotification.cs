/*
 * Shows queued notifications one at a time in a panel that slides down from the top anchor, holds,
 * and slides back up. The first entry in mAllNotifications is the one on screen. AddNotication
 * appends entries, and Update, which must be called every frame because this class is not a
 * MonoBehaviour, drives the animation with mTime. When the cycle ends, Update removes the first
 * entry and calls SetText for the next one. A MultiplayerEvent entry sets mPauseUpdate, which
 * freezes the panel at its lowered position until onOptionButtonPressed clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HdInGameNotification : Singleton<HdInGameNotification>
{
    private const float mZDepth = -24.0f;
    private float mPauseTime = 3.0f;
    private GameObject mNotificationUI;

    private float mTime;
    private List<Notification> mAllNotifications;
    private float mInitialYPosition;
    private float mFinalYPosition;
    private float mCurrentY;
    private bool mIsMultiplayerEventMessage;
    private bool mPauseUpdate;

    public HdInGameNotification()
    {
        mAllNotifications = new List<Notification>();
        // The panel prefab is instantiated once per instance and shared by all notifications.
        // Later code only changes its text, colour, position and active state.
        mNotificationUI = (GameObject)GameObject.Instantiate(HdResources.Load("Core/Prefabs/Misc/NotificationPanel"));
        mTime = 0;
        mInitialYPosition = mCurrentY = 50.0f;
        mFinalYPosition = -46.0f;

        // The prefab's scale is saved first and restored after reparenting, because setting
        // transform.parent keeps the world transform and would otherwise change the local scale
        // under the anchor.
        Vector3 notificationScale = mNotificationUI.transform.localScale;
        mNotificationUI.transform.parent = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top).gameObject.transform;
        mNotificationUI.transform.localScale = notificationScale;
        mNotificationUI.transform.localPosition = new Vector3(0, mCurrentY, mZDepth);

        //Forward events
        UIImageButton button = mNotificationUI.GetComponentInChildren<UIImageButton>();
        button.SetOnReleased(onButtonPressed, string.Empty);
    }

    ~HdInGameNotification()
    {

    }

    public void Update()
    {
        if (mPauseUpdate)
        {
            return;
        }

        if (mAllNotifications.Count > 0)
        {
            mNotificationUI.SetActive(true);

            // With mPauseTime at 3, a full cycle lasts 4 seconds: 1 second sliding down, a hold
            // until 3, then 1 second sliding up. After that the first entry is dropped and the
            // timer restarts at the top position.
            if (mTime >= (mPauseTime + 1.0f))
            {
                mTime = 0;
                mCurrentY = mInitialYPosition;
                mAllNotifications.RemoveAt(0);

                if (mAllNotifications.Count > 0)
                {
                    SetText();
                }

            }//Slide down
            else
            {
                mTime += Time.deltaTime;
                if (mTime < 1.0f)
                {
                    // This interpolates linearly from 50 to -46 over the first second. For
                    // example, at mTime 0.5 the Y value is 50 + (-96 × 0.5) = 2.
                    mCurrentY = mInitialYPosition + ((mFinalYPosition - mInitialYPosition) * mTime);
                    mNotificationUI.transform.localPosition = new Vector3(0, mCurrentY, mZDepth);
                }

                if (mTime >= 1.0f && mTime <= mPauseTime)
                {
                    if (mIsMultiplayerEventMessage)
                    {
                        // mTime is no longer advanced, so the panel stays lowered until
                        // onOptionButtonPressed clears mPauseUpdate.
                        mPauseUpdate = true;
                    }

                    // mCurrentY keeps the last value from the slide-down step, so the hold
                    // position is the last interpolated Y, not exactly -46.
                    mNotificationUI.transform.localPosition = new Vector3(0, mCurrentY, mZDepth);
                    
                }

                if (mTime > mPauseTime)
                {
                    // This mirrors the slide-down step. At mTime 3.5 the Y value is -46 - (-96 ×
                    // 0.5) = 2, and at 4 it is back at 50.
                    mCurrentY = mFinalYPosition - ((mFinalYPosition - mInitialYPosition) * (mTime - 3));
                    mNotificationUI.transform.localPosition = new Vector3(0, mCurrentY, mZDepth);
                }
            }
        }
        else
        {
            mNotificationUI.SetActive(false);
        }

    }

    /// <summary>
    /// The message is stored unchanged and later used as a locale key in SetText.
    /// </summary>
    public void AddNotication(string message, bool isPrivate, Notification.Type type)
    {
        Notification notification = new Notification();
        notification.Message = message;
        notification.IsPrivate = isPrivate;
        notification.NotificationType = type;

        mAllNotifications.Add(notification);         

        // Text is set here only when the queue was empty. Later entries get their text in Update
        // once the entries before them are removed.
        if (mAllNotifications.Count == 1)
        {
            mNotificationUI.SetActive(true);
            SetText();
        }
    }

    private void SetText()
    {
        //Get the text that this message corresponds to and set it as the notification text.
        UISysFontLabel label = mNotificationUI.GetComponentInChildren<UISysFontLabel>();

        if (label != null)
        {
            label.Text = LocaleManager.GetString(mAllNotifications[0].Message);

            if (mAllNotifications[0].IsPrivate)
            {
                // Private messages are drawn yellow and all others white.
                label.color = new Color(1, 1, 0, 1);
            }
            else
            {
                label.color = new Color(1, 1, 1, 1);
            }

            // This flag is read by Update during the hold phase to decide whether to freeze the
            // panel.
            mIsMultiplayerEventMessage = mAllNotifications[0].NotificationType == Notification.Type.MultiplayerEvent ? true : false;

            if (mIsMultiplayerEventMessage)
            {
            }
        }
    }

    private void OnMessageReceived(string message, string fromPlayer, bool isPrivate)
    {
        // Incoming messages are queued as Chat notifications. The sender argument is not used.
        AddNotication(message, isPrivate, Notification.Type.Chat); 
    }

    #region UI Button Events

    private void onButtonPressed(UIImageButton button, string data)
    {
    }

    private void onOptionButtonPressed(UIImageButton button, string msg)
    {
        mPauseUpdate = false;
        // Setting mTime just past mPauseTime, to 3.01, makes the next Update take the slide-up
        // branch immediately.
        mTime = mPauseTime + 0.01f;
        switch (button.gameObject.name)
        {
            case "Yes":
                {
                    break;
                }
            case "No":
                {
                    break;
                }
        }
    }

    #endregion
}
